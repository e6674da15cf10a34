/*
 * Checks each installed ARTCC and re-downloads it when the local copy fails to load, has no
 * transceivers, or is older than the repository summary. A refresh fetches JSON from the data API,
 * saves it through the repository, refreshes the alias file when the ARTCC carries an alias
 * timestamp, and then passes the ARTCC to the video map updater. Progress goes out as startup
 * status events on the event bus.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

public class ArtccUpdater : IArtccUpdater
{
    /// <summary>
    /// Deserializes with camel-case property names and enum values written as strings.
    /// </summary>
    private readonly JsonSerializerOptions mSerializerOptions;
    private readonly IArtccRepository mArtccRepository;
    private readonly IVideoMapUpdater mVideoMapUpdater;
    private readonly INasConfigurationProvider mNasConfigurationProvider;
    private readonly IDownloader mDownloader;

    public ArtccUpdater(IArtccRepository artccRepository,
        IVideoMapUpdater videoMapUpdater,
        INasConfigurationProvider nasConfigurationProvider,
        IDownloader downloader)
    {
        mArtccRepository = artccRepository;
        mVideoMapUpdater = videoMapUpdater;
        mNasConfigurationProvider = nasConfigurationProvider;
        mDownloader = downloader;

        mSerializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter() },
            IgnoreReadOnlyProperties = true
        };
    }

    public async Task Run()
    {
        var installedArtccIds = mArtccRepository.GetInstalledArtccIds();

        foreach (var id in installedArtccIds)
        {
            // Each ARTCC has its own try, so a failure on one is logged and the loop moves on to
            // the next.
            try
            {
                var summary = mArtccRepository.GetArtccSummary(id);

                Artcc? installedArtcc = null;
                try
                {
                    // Will throw if the ARTCC file is invalid/outdated
                    installedArtcc = await mArtccRepository.Load(id);
                }
                catch (Exception e)
                {
                    // A load failure leaves installedArtcc null, which forces a fresh download
                    // below.
                    Log.Error(e, e.Message);
                }

                // For example, a summary time later than the loaded file's time triggers an update
                // even when the file loads and has transceivers.
                if (installedArtcc == null ||
                    installedArtcc.Transceivers.Count == 0 ||
                    summary.LastUpdatedAt > installedArtcc.LastUpdatedAt)
                {
                    // Download and update the ARTCC
                    await UpdateArtcc(id);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error updating ARTCC {Id}", id);
            }
        }
    }

    private async Task UpdateArtcc(string id)
    {
        var artccDataUrl = $"{mNasConfigurationProvider.GetDataApiBaseUrl()}/artccs/{id}";
        Log.Information("Updating ARTCC {Id} from {Url}", id, artccDataUrl);

        EventBus.Publish(this, new StartupStatusChanged($"Updating ARTCC {id}"));
        var json = await mDownloader.DownloadStringAsync(artccDataUrl);

        // A JSON body of null deserializes to null and becomes an exception, which Run logs.
        var artcc = JsonSerializer.Deserialize<Artcc>(json, mSerializerOptions)
                    ?? throw new JsonException($"Could not deserialize ARTCC data from {artccDataUrl}.");

        // The raw downloaded text is saved, not a re-serialized object; if the alias or video map
        // steps then throw, this save is kept and Run logs the error.
        await mArtccRepository.Save(id, json);

        if (artcc.AliasesLastUpdatedAt is not null)
        {
            await UpdateAliases(artcc);
        }

        await mVideoMapUpdater.Update(artcc, status => EventBus.Publish(this, new StartupStatusChanged(status)));
    }

    private async Task UpdateAliases(Artcc artcc)
    {
        var aliasesPath = PathProvider.GetAliasesPath(artcc.Id);

        var aliasesFile = new FileInfo(aliasesPath);
        // The download is skipped only when the file exists and was written no earlier than
        // AliasesLastUpdatedAt.
        if (aliasesFile.Exists && !(aliasesFile.LastWriteTimeUtc < artcc.AliasesLastUpdatedAt))
        {
            return;
        }

        var aliasesUrl = mNasConfigurationProvider.GetAliasesUrl(artcc.Id);
        Log.Information("Updating {Id} aliases from {Url}", artcc.Id, aliasesUrl);
        try
        {
            await mDownloader.DownloadFileAsync(aliasesUrl, aliasesPath,
                new Progress<int>(pct => { EventBus.Publish(this, new StartupStatusChanged($"Downloading {artcc.Id} aliases: {pct}%")); }));
        }
        catch (Exception e)
        {
            Log.Error(e, "Error downloading aliases from {Url}", aliasesUrl);
            try
            {
                // Removing a partial file means the next check finds no file and downloads again.
                File.Delete(aliasesPath);
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }
    }
}
