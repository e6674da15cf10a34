namespace Quamerio.Nas.Crc.Utils;

public static class DictionaryExtensions {
    /// <summary>
    /// Removes all keys from a dictionary that satisfy a condition provided.
    /// </summary>
    /// <param name="dict">The dictionary to remove keys from.</param>
    /// <param name="match">The condition that must be satisfied by all keys to be removed.</param>
    /// <typeparam name="K">The type of the dictionary key.</typeparam>
    /// <typeparam name="V">The type of the dictionary value.</typeparam>
    public static void RemoveAll<K, V>(this IDictionary<K, V> dict, Func<K, V, bool> match) {
        // The keys are copied with ToList before filtering, so removing entries inside the loop
        // never modifies the collection being enumerated.
        foreach (var key in dict.Keys.ToList().Where(key => match(key, dict[key]))) {
            dict.Remove(key);
        }
    }
}
