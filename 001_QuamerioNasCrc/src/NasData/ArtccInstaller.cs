/*
 * Installs and removes the data for one ARTCC. Install downloads the ARTCC's JSON from the data
 * API, updates its video maps and downloads its aliases file. It then saves the JSON through the
 * repository and publishes ArtccInstalled. The cancellation token is checked between these stages;
 * when it is set, the method reports "Cancelling" and returns without saving. Uninstall deletes
 * the saved data, the aliases file, the video map folder and the tower cab image folder, then
 * publishes ArtccUninstalled.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

public class ArtccInstaller : IArtccInstaller
{
    private readonly JsonSerializerOptions       mSerializerOptions;
    private readonly INasConfigurationProvider   mNasConfigurationProvider;
    private readonly IVideoMapUpdater            mVideoMapUpdater;
    private readonly IArtccRepository            mArtccRepository;
    private readonly IDownloader                 mDownloader;
    
    public ArtccInstaller(INasConfigurationProvider nasConfigurationProvider, IVideoMapUpdater videoMapUpdater,
                          IDownloader downloader, IArtccRepository artccRepository)
    {
        mNasConfigurationProvider = nasConfigurationProvider;
        mVideoMapUpdater = videoMapUpdater;
        mDownloader = downloader;
        mArtccRepository = artccRepository;
        mSerializerOptions = new()
        {
            IgnoreReadOnlyProperties = true,
            PropertyNamingPolicy     = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter() }
        };
    }

    public async Task Install(string id, Action<string> statusAction, CancellationToken cancellationToken)
    {
        var artccDataUrl = mNasConfigurationProvider.GetDataApiBaseUrl() + $"/artccs/{id}";
        Log.Information("Installing ARTCC {Id} from {Url}", id, artccDataUrl);
        
        statusAction("Downloading ARTCC data for " + id);
        var json = await mDownloader.DownloadStringAsync(artccDataUrl);
        // The JSON is parsed here so the video map and alias steps can use the ARTCC object, but
        // the original downloaded string, not a re-serialized copy, is what gets saved later.
        var artcc = JsonSerializer.Deserialize<Artcc>(json, mSerializerOptions) ??
            throw new JsonException("Could not deserialize ARTCC data from " + artccDataUrl + ".");

        // Cancellation is noticed only at these checkpoints, after the current stage ends.
        // Returning early skips the save, so the ARTCC is not left looking installed.
        if (cancellationToken.IsCancellationRequested)
        {
            statusAction("Cancelling");
            return;
        }
        await mVideoMapUpdater.Update(artcc, statusAction, cancellationToken);
        
        if (cancellationToken.IsCancellationRequested)
        {
            statusAction("Cancelling");
            return;
        }
        
        var aliasesPath = PathProvider.GetAliasesPath(artcc.Id);
        var aliasesUrl  = mNasConfigurationProvider.GetAliasesUrl(artcc.Id);
        Log.Information("Downloading {Id} aliases from {Url}", artcc.Id, aliasesUrl);

        // A failed alias download does not stop the install: the error is logged and any partial
        // file is deleted, so the ARTCC is saved without aliases.
        try
        {
            await mDownloader.DownloadFileAsync(aliasesUrl, aliasesPath, new Progress<int>((pct) =>
            {
                statusAction.Invoke($"Downloading aliases: {pct}%");
            }));
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error downloading aliases from {Url}", aliasesUrl);
            try
            {
                File.Delete(aliasesPath);
            }
            catch (Exception deleteException)
            {
                Log.Error(deleteException, deleteException.Message);
            }
        }
        
        if (cancellationToken.IsCancellationRequested)
        {
            statusAction("Cancelling");
            return;
        }

        // Saving comes last because the repository treats an ARTCC as installed exactly when its
        // data file exists.
        await mArtccRepository.Save(artcc.Id, json);
        
        EventBus.Publish(this, new ArtccInstalled(artcc.Id));
    }

    public void Uninstall(string id)
    {
        // Each removal step has its own try block, so a failure in one, such as a locked file,
        // still lets the rest run, and the uninstalled event is still published.
        try
        {
            mArtccRepository.Delete(id);
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error deleting data file while uninstalling ARTCC {ArtccId}", id);
        }

        try
        {
            File.Delete(PathProvider.GetAliasesPath(id));
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error deleting aliases file while uninstalling ARTCC {ArtccId}", id);
        }

        try
        {
            var folder = Path.Combine(PathProvider.VideoMapsFolderPath, id);
            if (Directory.Exists(folder))
            {
                // The recursive delete removes the folder with all its files and subfolders.
                Directory.Delete(folder, true);
            }
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error deleting video maps while uninstalling ARTCC {ArtccId}", id);
        }

        try
        {
            var folder = Path.Combine(PathProvider.TowerCabImagesFolderPath, id);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error deleting tower cab images while uninstalling ARTCC {ArtccId}", id);
        }
        
        EventBus.Publish(this, new ArtccUninstalled(id));
    }
}
