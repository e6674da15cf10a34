/*
 * Builds every path either from a settable install root, which defaults to the executable's
 * folder, or from the executable's folder directly for bundled assets. Every property is computed
 * on each read. A SetInstallPath call therefore changes every later path but not the strings
 * already taken.
 */
namespace Quamerio.Nas.Crc.Io;

/// <summary>
/// Every file and folder the client reads or writes. User data and downloaded NAS data live under
/// the install path; files shipped with the program sit beside the executable.
/// </summary>
public static class PathProvider
{
    /// <summary>
    /// Until SetInstallPath runs, user data and bundled files share the executable's folder.
    /// </summary>
    private static string sInstallPath = AppContext.BaseDirectory;

    /// <summary>
    /// Call this before any settings or data path is read; paths read earlier keep the old root.
    /// </summary>
    public static void SetInstallPath(string installPath)
    {
        sInstallPath = installPath;
    }

    public static string GeneralSettingsFilePath => Path.Combine(sInstallPath, "GeneralSettings.json");
    public static string DevEnvironmentsFilePath => Path.Combine(sInstallPath, "DevEnvironments.json");
    public static string ProfilesFolderPath => Path.Combine(sInstallPath, "Profiles");
    public static string LogsFolderPath => Path.Combine(sInstallPath, "Logs");
    /// <summary>
    /// Built from the logs folder, so it moves with the install root.
    /// </summary>
    public static string AFVLogFilePath => Path.Combine(LogsFolderPath, "afv.log");
    public static string PrefSetsFolderPath => Path.Combine(sInstallPath, "PrefSets");

    /// <summary>
    /// The root for downloaded NAS data. The ARTCC, alias, video map and tower cab folders all sit
    /// under it, as do the nav data and aircraft files.
    /// </summary>
    public static string DataFolderPath => Path.Combine(sInstallPath, "Data");
    public static string ArtccsFolderPath => Path.Combine(DataFolderPath, "ARTCCs");
    public static string AliasesFolderPath => Path.Combine(DataFolderPath, "Aliases");
    public static string VideoMapsFolderPath => Path.Combine(DataFolderPath, "VideoMaps");
    public static string TowerCabImagesFolderPath => Path.Combine(DataFolderPath, "TowerCabImages");
    public static string NavDataFilePath => Path.Combine(DataFolderPath, "NavData.dat");
    public static string NavDataSerialFilePath => Path.Combine(DataFolderPath, "NavDataSerial.json");
    public static string AircraftSpecsFilePath => Path.Combine(DataFolderPath, "AircraftSpecs.json");
    public static string AircraftSpecsSerialFilePath => Path.Combine(DataFolderPath, "AircraftSpecsSerial.json");
    public static string AircraftCwtFilePath => Path.Combine(DataFolderPath, "AircraftCwt.json");
    public static string AircraftCwtSerialFilePath => Path.Combine(DataFolderPath, "AircraftCwtSerial.json");

    /// <summary>
    /// Bundled assets ignore the install root and always resolve beside the executable.
    /// </summary>
    public static string SoundsFolderPath => Path.Combine(AppContext.BaseDirectory, "Sounds");
    public static string CursorsFolderPath => Path.Combine(AppContext.BaseDirectory, "Cursors");
    public static string ImagesFolderPath => Path.Combine(AppContext.BaseDirectory, "Images");
    public static string AudioSamplesFolderPath => Path.Combine(AppContext.BaseDirectory, "AudioSamples");

    /// <summary>
    /// Ids are appended as file names unchanged. For example, profile id ABC gives
    /// Profiles/ABC.json under the install root.
    /// </summary>
    public static string GetProfilePath(string profileId) => Path.Combine(ProfilesFolderPath, profileId + ".json");
    public static string GetArtccDataFilePath(string artccId) => Path.Combine(ArtccsFolderPath, artccId + ".json");
    public static string GetAliasesPath(string artccId) => Path.Combine(AliasesFolderPath, artccId + ".txt");

    /// <summary>
    /// Video maps are grouped per ARTCC. For example, ARTCC ZXX with map 12 resolves to
    /// Data/VideoMaps/ZXX/12.geojson.
    /// </summary>
    public static string GetVideoMapPath(string artccId, string videoMapId) =>
        Path.Combine(VideoMapsFolderPath, artccId, videoMapId + ".geojson");

    /// <summary>
    /// Preference sets are split by display type into the Stars, Asdex and SaabSaid folders, with
    /// one file per facility. Pin files share the Asdex and SaabSaid folders and add a -pins
    /// suffix.
    /// </summary>
    public static string GetStarsPrefSetsFilePath(string facilityId) => Path.Combine(PrefSetsFolderPath, "Stars", facilityId + ".json");
    public static string GetAsdexPrefSetsFilePath(string facilityId) => Path.Combine(PrefSetsFolderPath, "Asdex", facilityId + ".json");
    public static string GetAsdexPinFilePath(string facilityId) => Path.Combine(PrefSetsFolderPath, "Asdex", facilityId + "-pins.json");
    public static string GetSaabSaidPrefSetsFilePath(string facilityId) => Path.Combine(PrefSetsFolderPath, "SaabSaid", facilityId + ".json");
    public static string GetSaabSaidPinFilePath(string facilityId) => Path.Combine(PrefSetsFolderPath, "SaabSaid", facilityId + "-pins.json");
}
