/*
 * Keeps STARS preference sets in memory per facility, reading each facility's JSON file on first
 * use and writing the whole list back after every save or delete. All read methods fill the cache
 * through LoadFromDisk the first time a facility is requested. Save and Delete instead require
 * that an earlier call has loaded that facility, and throw ArgumentException otherwise. Reads by
 * id, index or name hand out JSON clones, and Save stores a clone, so callers never hold the
 * cached object. While loading, each set is migrated step by step up to PrefSet.CURRENT_VERSION,
 * and if any set changed the upgraded list is written straight back to the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;

public class PrefSetRepository : IPrefSetRepository
{
    /// <summary>
    /// Keyed by facility id alone; artccId is not part of the key, so only the artccId of the first
    /// load for a facility reaches the migration.
    /// </summary>
    private readonly Dictionary<string, List<PrefSet>>
        mPrefSets;

    private readonly IArtccRepository
        mArtccRepository;

    public PrefSetRepository(IArtccRepository artccRepository)
    {
        mPrefSets = new Dictionary<string, List<PrefSet>>();
        mArtccRepository = artccRepository;
    }

    /// <summary>
    /// Returns the cached list itself, not a copy, so changes a caller makes to it end up in the
    /// file on the next Save or Delete for that facility.
    /// </summary>
    public List<PrefSet> LoadAll(string artccId, string facilityId)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(artccId, facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        return prefSets;
    }

    public PrefSet LoadById(string artccId, string facilityId, string id)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(artccId, facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        // An unknown id throws instead of returning null; if ids repeat, the first match in list
        // order is cloned.
        if (prefSets.Exists(p => p.Id == id) == false)
        {
            throw new StarsIllegalPrefSetException();
        }

        return prefSets.First(p => p.Id == id).CloneJson();
    }

    public PrefSet LoadByIndex(
        string artccId,
        string facilityId,
        int index
    )
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(artccId, facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        // Zero-based position in file order; an empty list makes every index throw.
        if (index < 0 || index >= prefSets.Count)
        {
            throw new StarsIllegalPrefSetException();
        }

        return prefSets[index].CloneJson();
    }

    public PrefSet LoadByName(
        string artccId,
        string facilityId,
        string name
    )
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(artccId, facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        // Uses string ==, an ordinal, case-sensitive comparison; the first match wins and no match
        // throws.
        return (prefSets.Find(p => p.Name == name)
                ?? throw new StarsIllegalPrefSetException())
            .CloneJson();
    }

    public bool PrefSetExistsByName(
        string artccId,
        string facilityId,
        string name
    )
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            prefSets = LoadFromDisk(artccId, facilityId);
            mPrefSets[facilityId] = prefSets;
        }

        return prefSets.Find(p => p.Name == name) != null;
    }

    /// <summary>
    /// Matches by Id: an existing entry is replaced at its own position, otherwise the clone is
    /// appended at the end. Other sets therefore keep their LoadByIndex positions. The full list is
    /// rewritten to disk on every call.
    /// </summary>
    public void Save(string facilityId, PrefSet prefSet)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            // A load call for the same facility must come first, because only that puts a list in
            // the cache.
            throw new ArgumentException($"Pref sets for facility {facilityId} have not been loaded yet.");
        }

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

    public void Delete(string facilityId, string id)
    {
        if (!mPrefSets.TryGetValue(facilityId, out var prefSets))
        {
            throw new ArgumentException($"Pref sets for facility {facilityId} have not been loaded yet.");
        }

        // Removes every entry with that id; an unknown id leaves the list as it was, but the file
        // is still rewritten.
        prefSets.RemoveAll(p => p.Id == id);
        SaveToDisk(facilityId, prefSets);
    }

    private List<PrefSet> LoadFromDisk(string artccId, string facilityId)
    {
        var path = PathProvider.GetStarsPrefSetsFilePath(facilityId);

        // With no file, an empty list is returned and cached; no file is created until the first
        // Save.
        if (!File.Exists(path))
        {
            return [];
        }

        // A file containing JSON null deserializes to null and becomes this exception; it reaches
        // the caller and nothing is cached for the facility.
        var prefSets = JsonConvert.DeserializeObject<List<PrefSet>>(File.ReadAllText(path))
                       ?? throw new JsonSerializationException("Result is null.");
        var anyWereUpdated = false;

        foreach (var prefSet in prefSets)
        {
            EnsureLatestVersion(prefSet, out var wasUpdated, artccId, facilityId);

            if (wasUpdated)
            {
                anyWereUpdated = true;
            }
        }

        // Writing back only when a set changed means each migration runs once per file rather than
        // on every start.
        if (anyWereUpdated)
        {
            SaveToDisk(facilityId, prefSets);
        }

        return prefSets;
    }

    private static void SaveToDisk(string facilityId, List<PrefSet> prefSets)
    {
        var path = PathProvider.GetStarsPrefSetsFilePath(facilityId);

        // Creates the parent folder if it does not exist, so the first save for a facility can
        // succeed.
        Directory.CreateDirectory(
            Path.GetDirectoryName(path) ?? throw new IOException("Unexpected null directory name."));
        File.WriteAllText(path, JsonConvert.SerializeObject(prefSets));
    }

    /// <summary>
    /// Each case raises Version by exactly one and the loop repeats until the current version is
    /// reached. For example, a version 0 set runs Update0To1 and then Update1To2 and ends at 2.
    /// wasUpdated stays false when no step runs.
    /// </summary>
    public void EnsureLatestVersion(
        PrefSet prefSet,
        out bool wasUpdated,
        string artccId,
        string facilityId
    )
    {
        wasUpdated = false;

        while (prefSet.Version < PrefSet.CURRENT_VERSION)
        {
            switch (prefSet.Version)
            {
                case 0:
                    Update0To1(prefSet);
                    wasUpdated = true;
                    break;
                case 1:
                    Update1To2(prefSet, artccId, facilityId);
                    wasUpdated = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the twelve stored list and area positions through MakePointAbsolute using the set's
    /// DCB side; DcbLocation itself is not changed.
    /// </summary>
    private static void Update0To1(PrefSet prefSet)
    {
        Log.Information("Updating STARS pref set {Name} to version 1", prefSet.Name);

        prefSet.PreviewAreaLocation = MakePointAbsolute(
            prefSet.PreviewAreaLocation,
            prefSet.DcbLocation);
        prefSet.SsaLocation = MakePointAbsolute(
            prefSet.SsaLocation,
            prefSet.DcbLocation);
        prefSet.TabListLocation = MakePointAbsolute(
            prefSet.TabListLocation,
            prefSet.DcbLocation);
        prefSet.VfrListLocation = MakePointAbsolute(
            prefSet.VfrListLocation,
            prefSet.DcbLocation);
        prefSet.LaCaMciListLocation = MakePointAbsolute(
            prefSet.LaCaMciListLocation,
            prefSet.DcbLocation);
        prefSet.CoastSuspendListLocation = MakePointAbsolute(
            prefSet.CoastSuspendListLocation,
            prefSet.DcbLocation);
        prefSet.SignOnListLocation = MakePointAbsolute(
            prefSet.SignOnListLocation,
            prefSet.DcbLocation);
        prefSet.VideoMapListLocation = MakePointAbsolute(
            prefSet.VideoMapListLocation,
            prefSet.DcbLocation);
        prefSet.CrdaListLocation = MakePointAbsolute(
            prefSet.CrdaListLocation,
            prefSet.DcbLocation);
        prefSet.TowerList1Location = MakePointAbsolute(
            prefSet.TowerList1Location,
            prefSet.DcbLocation);
        prefSet.TowerList2Location = MakePointAbsolute(
            prefSet.TowerList2Location,
            prefSet.DcbLocation);
        prefSet.TowerList3Location = MakePointAbsolute(
            prefSet.TowerList3Location,
            prefSet.DcbLocation);
        prefSet.Version = 1;
    }

    private void Update1To2(PrefSet prefSet, string artccId, string facilityId)
    {
        Log.Information("Updating STARS pref set {Name} to version 2", prefSet.Name);

        // Only sets with quick-looked TCPs need ARTCC data; all others just get the new version
        // number, so null ids are accepted for them.
        if (prefSet.QuickLookedTcps.Count > 0 || prefSet.QuickLookedTcpsPlus.Count > 0)
        {
            if (artccId == null || facilityId == null)
            {
                throw new ArgumentException(
                    "artccId and facilityId must be provided to update pref set to version 2.");
            }

            if (!mArtccRepository.IsInstalled(artccId))
            {
                throw new ArgumentException(
                    $"ARTCC data for {artccId} must be installed to update pref set to version 2.");
            }

            var artcc = mArtccRepository.LoadSync(artccId);
            var facility = artcc.FindFacility(facilityId) ??
                           throw new ArgumentException(
                               $"Facility {facilityId} not found in ARTCC {artccId}.");

            // The facility found by id is replaced by its STARS facility, whose StarsConfiguration
            // supplies the TCP list that is matched against.
            facility = artcc.GetStarsFacility(facility) ??
                       throw new ArgumentException(
                           $"Facility {facilityId} has no stars facility in ARTCC {artccId}.");

            var deletedTcps = new List<Tcp>();

            // Each entry is matched by Subset and SectorId and gets the local TCP's Id through a
            // with-copy. Entries without a match are collected and removed after the loop, so
            // indices stay valid while iterating. A null StarsConfiguration leaves every entry
            // unmatched.
            for (int i = 0; i < prefSet.QuickLookedTcps.Count; i++)
            {
                var tcp = prefSet.QuickLookedTcps[i];
                var localTcp = facility.StarsConfiguration?.Tcps.Find(t =>
                    t.Subset == tcp.Subset &&
                    t.SectorId == tcp.SectorId);

                if (localTcp != null)
                {
                    prefSet.QuickLookedTcps[i] = tcp with { Id = localTcp.Id };
                }
                else
                {
                    deletedTcps.Add(tcp);
                }
            }

            // Removes entries equal to a collected one; Tcp is a record, so this compares values,
            // not references.
            prefSet.QuickLookedTcps.RemoveAll(t => deletedTcps.Contains(t));

            // The list is reused for the Plus entries, so it must be emptied first or matched Plus
            // entries could be removed.
            deletedTcps.Clear();

            for (int i = 0; i < prefSet.QuickLookedTcpsPlus.Count; i++)
            {
                var tcp = prefSet.QuickLookedTcpsPlus[i];
                // Plus entries that already carry an Id are kept unchanged; only those without one
                // are looked up.
                if (tcp.Id != null)
                {
                    continue;
                }

                var localTcp = facility.StarsConfiguration?.Tcps.Find(t =>
                    t.Subset == tcp.Subset &&
                    t.SectorId == tcp.SectorId);

                if (localTcp != null)
                {
                    prefSet.QuickLookedTcpsPlus[i] = tcp with { Id = localTcp.Id };
                }
                else
                {
                    deletedTcps.Add(tcp);
                }
            }

            prefSet.QuickLookedTcpsPlus.RemoveAll(t => deletedTcps.Contains(t));
        }

        prefSet.Version = 2;
    }

    /// <summary>
    /// Adds a fixed gap on the DCB's side: 80 vertically for Top or Bottom, 76 horizontally for
    /// Left or Right. With Top, Y=10 becomes 90 while Y=-5 stays. With Bottom, Y=-5 becomes -85.
    /// With Left, X=0 becomes 76. With Right, X=-1 becomes -77.
    /// </summary>
    private static Point MakePointAbsolute(
        Point point,
        DcbLocation dcbLocation
    )
    {
        const int radarCentGapV = 80;
        const int centRadarGapH = 76;

        switch (dcbLocation)
        {
            case DcbLocation.Top:
                return new Point(point.X, point.Y >= 0 ? point.Y + radarCentGapV : point.Y);
            case DcbLocation.Bottom:
                return new Point(point.X, point.Y < 0 ? point.Y - radarCentGapV : point.Y);
            case DcbLocation.Left:
                return new Point(point.X >= 0 ? point.X + centRadarGapH : point.X, point.Y);
            case DcbLocation.Right:
                return new Point(point.X < 0 ? point.X - centRadarGapH : point.X, point.Y);
            default:
                // Any other enum value throws, which aborts the whole LoadFromDisk for that
                // facility.
                throw new ArgumentException($"Unsupported {nameof(DcbLocation)} value: {dcbLocation}");
        }
    }
}
