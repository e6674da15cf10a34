/*
 * Brings an ARTCC's video maps on disk up to date one at a time, in list order. It skips any map
 * whose file is at least as new as its LastUpdatedAt. Each download reports its progress as text
 * through the status callback.
 */
using Serilog;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

/// <summary>
/// Downloads each of an ARTCC's video maps that is missing locally or older than the map's
/// LastUpdatedAt.
/// </summary>
public class VideoMapUpdater : IVideoMapUpdater
{
    private readonly INasConfigurationProvider mNasConfigurationProvider;
    private readonly IDownloader mDownloader;

    public VideoMapUpdater(INasConfigurationProvider nasConfigurationProvider, IDownloader downloader)
    {
        mNasConfigurationProvider = nasConfigurationProvider;
        mDownloader = downloader;
    }

    public Task Update(Artcc artcc, Action<string> statusAction)
    {
        return Update(artcc, statusAction, CancellationToken.None);
    }

    public async Task Update(Artcc artcc, Action<string> statusAction, CancellationToken cancellationToken)
    {
        var count = artcc.VideoMaps.Count;
        // Cancellation is checked only between maps, so a download that has started runs to
        // completion.
        for (var i = 0; i < count && !cancellationToken.IsCancellationRequested; i++)
        {
            var videoMap = artcc.VideoMaps[i];
            var path = PathProvider.GetVideoMapPath(artcc.Id, videoMap.Id);
            var file = new FileInfo(path);
            // Compares in UTC, so a file written exactly at LastUpdatedAt counts as current.
            if (file.Exists && file.LastWriteTimeUtc >= videoMap.LastUpdatedAt)
            {
                continue;
            }

            var url = mNasConfigurationProvider.GetVideoMapUrl(artcc.Id, videoMap.Id);
            Log.Information("Downloading video map {Name} from {Url}", videoMap.Name, url);
            // Copied into a local so the progress callback, which may run later, never sees a
            // later value of the loop counter. The third of ten maps reads "3 of 10".
            var number = i + 1;
            await mDownloader.DownloadFileAsync(url, path,
                new Progress<int>(pct => statusAction($"Downloading video map {number} of {count}: {pct}%")));
        }
    }
}
