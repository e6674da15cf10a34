/*
 * Keeps the pref sets and PINs for each facility in memory. Each facility's JSON file is read from
 * disk the first time it is requested, and the whole file is rewritten after every change. The
 * Load methods fill the caches, and Save, SavePin and Delete throw ArgumentException unless the
 * matching Load has already run for that facility. Save and LoadById clone pref sets through JSON,
 * so later edits to those objects do not touch the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets
{
    /// <summary>
    /// Loads and saves pref sets from/to disk.
    /// </summary>
    public class PrefSetRepository : IPrefSetRepository
    {
        /// <summary>
        /// LoadPin hands this out for initials with no stored PIN, and it stays in memory only
        /// until SavePin writes the file.
        /// </summary>
        private const string DEFAULT_PIN = "1234";

        /// <summary>
        /// An entry exists once LoadAll or LoadById has read that facility, even when its file was
        /// missing.
        /// </summary>
        private readonly Dictionary<string, List<PrefSet>> mPrefSets = [];
        private readonly Dictionary<string, Dictionary<string, string>> mPins = [];

        /// <inheritdoc />
        public List<PrefSet> LoadAll(string facilityId)
        {
            if(!mPrefSets.TryGetValue(facilityId, out List<PrefSet>? value))
            {
                value = LoadFromDisk(facilityId);
                mPrefSets[facilityId] = value;
            }

            // Returns the cached list itself rather than a copy, so a caller's changes show up in
            // later calls and in the next file write.
            return value;
        }

        /// <inheritdoc />
        public PrefSet LoadById(string facilityId, string id)
        {
            if(!mPrefSets.TryGetValue(facilityId, out List<PrefSet>? value))
            {
                value = LoadFromDisk(facilityId);
                mPrefSets[facilityId] = value;
            }

            PrefSet? ret = value.Find(p => p.Id == id)
                           ?? throw new ApplicationException("Pref Set not found.");

            return ret.CloneJson();
        }

        /// <inheritdoc />
        public string LoadPin(string facilityId, string operatingInitials)
        {
            // Missing initials cause the facility to be read again from disk, and the reloaded map
            // replaces the cached one.
            if(!mPins.TryGetValue(facilityId, out Dictionary<string, string>? value)
                    || !value.ContainsKey(operatingInitials))
            {
                value = LoadPinsFromDisk(facilityId);
                mPins[facilityId] = value;
            }

            if(!value.TryGetValue(operatingInitials, out string? pin))
            {
                // Storing the default makes the initials known, which SavePin requires before it
                // accepts a new PIN.
                pin = DEFAULT_PIN;
                value[operatingInitials] = pin;
            }

            return pin;
        }

        /// <inheritdoc />
        public void Save(string facilityId, PrefSet prefSet)
        {

            if(!mPrefSets.TryGetValue(facilityId, out List<PrefSet>? value))
            {
                throw new ArgumentException($"Pref sets for facility {facilityId} have not been loaded yet.");
            }

            // A new Id is appended and an existing one is replaced in place, which keeps the list
            // order.
            int index = value.FindIndex(p => p.Id == prefSet.Id);
            if(index == -1)
            {
                value.Add(prefSet.CloneJson());
            }
            else
            {
                value[index] = prefSet.CloneJson();
            }

            SaveToDisk(facilityId, value);
        }

        /// <inheritdoc />
        public void SavePin(string facilityId, string operatingInitials, string pin)
        {
            if(!mPins.TryGetValue(facilityId, out Dictionary<string, string>? value))
            {
                throw new ArgumentException($"PINs for facility {facilityId} have not been loaded yet.");
            }

            if(!value.ContainsKey(operatingInitials))
            {
                throw new ArgumentException($"PIN for {operatingInitials} has not been loaded yet.");
            }

            value[operatingInitials] = pin;
            SavePinsToDisk(facilityId);
        }

        /// <inheritdoc />
        public void Delete(string facilityId, string id)
        {
            if(!mPrefSets.TryGetValue(facilityId, out List<PrefSet>? value))
            {
                throw new ArgumentException($"Pref sets for facility {facilityId} have not been loaded yet.");
            }

            // Removes every set with this Id; no match is not an error, and the file is still
            // rewritten.
            value.RemoveAll(p => p.Id == id);
            SaveToDisk(facilityId, value);
        }

        private static List<PrefSet> LoadFromDisk(string facilityId)
        {
            string path = PathProvider.GetSaabSaidPrefSetsFilePath(facilityId);

            // No file yet means an empty list, which the caller then caches, but a file holding
            // JSON null throws instead.
            if(!File.Exists(path))
            {
                return [];
            }

            return JsonConvert.DeserializeObject<List<PrefSet>>(File.ReadAllText(path))
                   ?? throw new JsonSerializationException("Result is null.");
        }

        private static Dictionary<string, string> LoadPinsFromDisk(string facilityId)
        {
            string path = PathProvider.GetSaabSaidPinFilePath(facilityId);

            if(!File.Exists(path))
            {
                return [];
            }

            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                   ?? throw new JsonSerializationException("Result is null.");
        }

        private static void SaveToDisk(string facilityId, List<PrefSet> prefSets)
        {
            string path = PathProvider.GetSaabSaidPrefSetsFilePath(facilityId);
            // The folder is created first so that the first save for a facility works when the
            // folder does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path)
                                      ?? throw new IOException("Unexpected null directory name."));
            File.WriteAllText(path, JsonConvert.SerializeObject(prefSets));
        }

        private void SavePinsToDisk(string facilityId)
        {
            string path = PathProvider.GetSaabSaidPinFilePath(facilityId);
            Directory.CreateDirectory(Path.GetDirectoryName(path)
                                      ?? throw new IOException("Unexpected null directory name."));
            // Writes the whole cached map for the facility, including any default PINs that
            // LoadPin added.
            File.WriteAllText(path, JsonConvert.SerializeObject(mPins[facilityId]));
        }
    }
}
