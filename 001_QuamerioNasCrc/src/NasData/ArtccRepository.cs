/*
 * Keeps the list of ARTCC summaries fetched from the data API, and stores, loads and deletes each
 * ARTCC's JSON data file on disk. Installed status is never stored: every installed query checks
 * for the data file, so the installer's save and delete decide it. The constructor creates the
 * ARTCCs and aliases folders, and Initialize must run before any summary query returns results.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

public class ArtccRepository : IArtccRepository
{
    /// <summary>
    /// Filled only by Initialize through AddRange, so calling Initialize twice lists every summary
    /// twice.
    /// </summary>
    private readonly List<ArtccSummary>          mSummaries = [];
    private readonly JsonSerializerOptions       mSerializerOptions;
    private readonly INasConfigurationProvider   mNasConfigurationProvider;
    private readonly IDownloader                 mDownloader;

    public ArtccRepository(INasConfigurationProvider nasConfigurationProvider, IDownloader downloader)
    {
        mNasConfigurationProvider = nasConfigurationProvider;
        mDownloader = downloader;
        mSerializerOptions = new()
        {
            IgnoreReadOnlyProperties = true,
            PropertyNamingPolicy     = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter() }
        };
        
        EnsureArtccFoldersExists();
    }

    public async Task Initialize()
    {
        Log.Information("Initializing ARTCC repository");
        EventBus.Publish(this, new StartupStatusChanged("Initializing ARTCC repository"));

        var url = mNasConfigurationProvider.GetDataApiBaseUrl() + "/artcc-summaries";
        var text = await mDownloader.DownloadStringAsync(url);
        mSummaries.AddRange(JsonSerializer.Deserialize<List<ArtccSummary>>(text, mSerializerOptions) ??
            throw new JsonException("Could not deserialize ARTCC summaries."));
    }

    private static void EnsureArtccFoldersExists()
    {
        if (!Directory.Exists(PathProvider.ArtccsFolderPath))
        {
            Log.Information("Creating ARTCCs folder {FolderPath}", PathProvider.ArtccsFolderPath);
            Directory.CreateDirectory(PathProvider.ArtccsFolderPath);
        }

        if (!Directory.Exists(PathProvider.AliasesFolderPath))
        {
            Log.Information("Creating aliases folder {FolderPath}", PathProvider.AliasesFolderPath);
            Directory.CreateDirectory(PathProvider.AliasesFolderPath);
        }
    }

    /// <summary>
    /// Load and LoadSync read and parse the same file. Both throw if the file is missing or holds
    /// the JSON literal null.
    /// </summary>
    public async Task<Artcc> Load(string id)
    {
        var path = PathProvider.GetArtccDataFilePath(id);
        return JsonSerializer.Deserialize<Artcc>(await File.ReadAllTextAsync(path), mSerializerOptions) ??
            throw new JsonException("Could not deserialize ARTCC data from " + path + ".");
    }
    
    public Artcc LoadSync(string id)
    {
        var path = PathProvider.GetArtccDataFilePath(id);
        return JsonSerializer.Deserialize<Artcc>(File.ReadAllText(path), mSerializerOptions) ??
            throw new JsonException("Could not deserialize ARTCC data from " + path + ".");
    }

    /// <summary>
    /// Writes the JSON text as given, overwriting any earlier file for the same ID.
    /// </summary>
    public async Task Save(string id, string json)
    {
        Log.Information("Saving ARTCC {Id}", id);
        await File.WriteAllTextAsync(PathProvider.GetArtccDataFilePath(id), json);
    }

    public void Delete(string id)
    {
        // File.Delete does not throw when the file does not exist, so deleting an ARTCC with no
        // data file raises no error here.
        File.Delete(PathProvider.GetArtccDataFilePath(id));
    }

    public IReadOnlyCollection<ArtccSummary> GetAllArtccSummaries()
    {
        return mSummaries;
    }

    /// <summary>
    /// Each call checks the disk for every summary, so results follow installs and uninstalls
    /// without a refresh.
    /// </summary>
    public List<ArtccSummary> GetInstalledArtccSummaries()
    {
        return mSummaries.Where(s => File.Exists(PathProvider.GetArtccDataFilePath(s.Id))).ToList();
    }
    
    public List<ArtccSummary> GetNotInstalledArtccSummaries()
    {
        return mSummaries.Where(s => !File.Exists(PathProvider.GetArtccDataFilePath(s.Id))).ToList();
    }
    
    public List<string> GetInstalledArtccIds()
    {
        return GetInstalledArtccSummaries().Select(s => s.Id).ToList();
    }
    
    public ArtccSummary GetArtccSummary(string id)
    {
        // First throws InvalidOperationException when no summary has this ID, including before
        // Initialize has run, and GetNasId inherits that behaviour.
        return mSummaries.First(s => s.Id == id);
    }
    
    public string GetNasId(string id)
    {
        return GetArtccSummary(id).NasId;
    }

    public bool IsInstalled(string id)
    {
        return File.Exists(PathProvider.GetArtccDataFilePath(id));
    }
}
