using System.Collections.Concurrent;
using System.Net;
using Serilog;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

/// <summary>
/// Fetches each airport's background image once per run into the tower cab image folder. A stored
/// copy is kept when the server has no newer one or cannot be reached.
/// </summary>
public class BackgroundImageDownloader : IBackgroundImageDownloader
{
    private readonly IDownloader mDownloader;
    private readonly INasConfigurationProvider mNasConfigurationProvider;
    private readonly ISessionManager mSessionManager;
    private readonly ConcurrentDictionary<(string, bool), ImageDownloadStatus> mStatuses = new();

    public BackgroundImageDownloader(IDownloader downloader, INasConfigurationProvider nasConfigurationProvider,
        ISessionManager sessionManager)
    {
        mDownloader = downloader;
        mNasConfigurationProvider = nasConfigurationProvider;
        mSessionManager = sessionManager;
    }

    public static string GetImagePath(string artccId, string airportId, bool highRes) =>
        Path.Combine(PathProvider.TowerCabImagesFolderPath, artccId, $"{airportId}-{(highRes ? "High" : "Low")}Res.jpg");

    /// <summary>
    /// The first call for an image starts its download and reports CheckingForUpdate.
    /// </summary>
    public ImageDownloadStatus GetStatus(string airportId, bool highRes)
    {
        if (mStatuses.TryAdd((airportId, highRes), ImageDownloadStatus.CheckingForUpdate))
        {
            var artccId = mSessionManager.CurrentSession!.Artcc.Id;
            _ = Download(artccId, airportId, highRes);
        }

        return mStatuses[(airportId, highRes)];
    }

    private async Task Download(string artccId, string airportId, bool highRes)
    {
        var path = GetImagePath(artccId, airportId, highRes);
        ImageDownloadStatus status;
        try
        {
            var bytes = await mDownloader.DownloadBytesAsync(
                mNasConfigurationProvider.GetTowerCabImageUrl(artccId, airportId, highRes), new Progress<int>());
            status = GetStatusAfterDownload(File.Exists(path) ? await File.ReadAllBytesAsync(path) : null, bytes);
            if (status == ImageDownloadStatus.Available)
            {
                mStatuses[(airportId, highRes)] = ImageDownloadStatus.Downloading;
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                await File.WriteAllBytesAsync(path, bytes);
            }
        }
        catch (Exception e)
        {
            var notFound = e is HttpRequestException { StatusCode: HttpStatusCode.NotFound };
            Log.Warning(e, "Could not download tower cab image for {AirportId}", airportId);
            status = GetStatusAfterFailure(File.Exists(path), notFound);
        }

        mStatuses[(airportId, highRes)] = status;
    }

    /// <summary>
    /// An image equal to the stored copy is current; anything else replaces it.
    /// </summary>
    public static ImageDownloadStatus GetStatusAfterDownload(byte[]? stored, byte[] downloaded) =>
        stored != null && stored.AsSpan().SequenceEqual(downloaded)
            ? ImageDownloadStatus.CurrentVersion
            : ImageDownloadStatus.Available;

    /// <summary>
    /// A stored copy stays in use when the server cannot give a new one.
    /// </summary>
    public static ImageDownloadStatus GetStatusAfterFailure(bool hasStoredCopy, bool notFound) =>
        hasStoredCopy ? ImageDownloadStatus.CurrentVersion
        : notFound ? ImageDownloadStatus.NotFound
        : ImageDownloadStatus.Failed;
}
