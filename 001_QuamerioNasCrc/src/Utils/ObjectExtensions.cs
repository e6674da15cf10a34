using Newtonsoft.Json;

namespace Quamerio.Nas.Crc.Utils;

/// <summary>
/// <para>
/// A set of extension methods for objects.
/// </para>
/// </summary>
public static class ObjectExtensions {
    /// <summary>
    /// Clones an object implementing a deep copy for JSON-serializable objects.
    /// </summary>
    /// <param name="source">The object to clone.</param>
    /// <typeparam name="T">The type of the object to clone.</typeparam>
    /// <returns>A clone of the object being cloned.</returns>
    public static T CloneJson<T>(this T source) {
        // The clone is a JSON round trip, so only members Newtonsoft serializes are copied, and a
        // null result throws instead of being returned.
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source)) ?? throw new ApplicationException("Object clone resulted in null.");
    }
}
