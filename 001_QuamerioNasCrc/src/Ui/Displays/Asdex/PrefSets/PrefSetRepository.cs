/*
 * Keeps per-facility caches of pref sets and PINs, each filled from a JSON file on first read.
 * Save, Delete and SavePin rewrite the whole file after each change. Reads fill the caches, and
 * Save, Delete and SavePin throw ArgumentException unless a read has already cached that facility.
 * SavePin also needs the operating initials to be present in the cache. Pref sets are held as one
 * list per facility, and PINs as a map from operating initials to PIN per facility.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;

public class PrefSetRepository : IPrefSetRepository
{
    /// <summary>
    /// A default PIN is stored in memory by LoadPin and reaches disk only when SavePinsToDisk
    /// writes the whole map.
    /// </summary>
    private const string DEFAULT_PIN = "1234";
    
    private readonly Dictionary<string, List<PrefSet>> mPrefSets = new();
    private readonly Dictionary<string, Dictionary<string, string>> mPins = new();

    /// <summary>
    /// Returns the list of pref sets for the given facility, loaded from disk on first use.
    /// </summary>
    public List<PrefSet> LoadAll(string facilityId)
    {
        // The cached list itself is returned, so a caller's changes to it reach the cache and any
        // later save.
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        return prefSets;
    }

    public PrefSet LoadById(string facilityId, string id)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        // A missing id throws ApplicationException. A found entry goes through CloneJson before it
        // is returned.
        var prefSet = prefSets.Find(p => p.Id == id);
        if (prefSet is null)
        {
            throw new ApplicationException("Pref Set not found.");
        }

        return prefSet.CloneJson();
    }

    public string LoadPin(string facilityId, string operatingInitials)
    {
        // The file is re-read when the facility is uncached or the initials are absent, and the
        // result replaces the cached map for that facility. Initials that are already cached skip
        // the disk.
        if (!mPins.TryGetValue(facilityId, out var pins) || !pins.ContainsKey(operatingInitials))
        {
            pins = LoadPinsFromDisk(facilityId);
            mPins[facilityId] = pins;
        }

        if (!pins.TryGetValue(operatingInitials, out var pin))
        {
            pin = DEFAULT_PIN;
            pins[operatingInitials] = pin;
        }
        
        return pin;
    }

    /// <summary>
    ///     Save a single pref set, updating the pref sets list accordingly. If the pref set does not exist, it is added to
    ///     the existing set.
    /// </summary>
    public void Save(string facilityId, PrefSet prefSet)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            throw new ArgumentException("Pref sets for facility " + facilityId + " have not been loaded yet.");
        }
        
        // A new id is appended at the end of the list, while an existing id keeps its position.
        var index = prefSets.FindIndex(p => p.Id == prefSet.Id);
        if (index == -1)
        {
            prefSets.Add(prefSet.CloneJson());
        }
        else
        {
            prefSets[index] = prefSet.CloneJson();
        }

        SaveToDisk(facilityId, prefSets);
    }

    public void SavePin(string facilityId, string operatingInitials, string pin)
    {
        if (!mPins.TryGetValue(facilityId, out var pins))
        {
            throw new ArgumentException("PINs for facility " + facilityId + " have not been loaded yet.");
        }

        // Initials get an entry only through LoadPin, so SavePin fails for any initials that have
        // never been read.
        if (!pins.ContainsKey(operatingInitials))
        {
            throw new ArgumentException("PIN for " + operatingInitials + " has not been loaded yet.");
        }

        pins[operatingInitials] = pin;
        SavePinsToDisk(facilityId);
    }

    public void Delete(string facilityId, string id)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            throw new ArgumentException("Pref sets for facility " + facilityId + " have not been loaded yet.");
        }
        
        // Every entry with the id is removed. An unknown id removes nothing, yet the file is still
        // rewritten.
        prefSets.RemoveAll(p => p.Id == id);
        SaveToDisk(facilityId, prefSets);
    }

    private static List<PrefSet> LoadFromDisk(string facilityId)
    {
        var path = PathProvider.GetAsdexPrefSetsFilePath(facilityId);
        // A missing file yields an empty list, which the callers cache, so the file is not checked
        // again for that facility.
        if (!System.IO.File.Exists(path))
        {
            return [];
        }
        
        var content = System.IO.File.ReadAllText(path);
        // A file containing the JSON literal null throws instead of returning null.
        return JsonConvert.DeserializeObject<List<PrefSet>>(content) ?? throw new JsonSerializationException("Result is null.");
    }

    private static Dictionary<string, string> LoadPinsFromDisk(string facilityId)
    {
        var path = PathProvider.GetAsdexPinFilePath(facilityId);
        if (!System.IO.File.Exists(path))
        {
            return [];
        }
        
        var content = System.IO.File.ReadAllText(path);
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(content) ?? throw new JsonSerializationException("Result is null.");
    }

    private static void SaveToDisk(string facilityId, List<PrefSet> prefSets)
    {
        var path = PathProvider.GetAsdexPrefSetsFilePath(facilityId);
        // The folder is created first, so the first save works even when it does not exist yet.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path) ?? throw new System.IO.IOException("Unexpected null directory name."));
        System.IO.File.WriteAllText(path, JsonConvert.SerializeObject(prefSets));
    }

    private void SavePinsToDisk(string facilityId)
    {
        var path = PathProvider.GetAsdexPinFilePath(facilityId);
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path) ?? throw new System.IO.IOException("Unexpected null directory name."));
        // Every PIN cached for the facility is written, including defaults that LoadPin added.
        System.IO.File.WriteAllText(path, JsonConvert.SerializeObject(mPins[facilityId]));
    }
}
