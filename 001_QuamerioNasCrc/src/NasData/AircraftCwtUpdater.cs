/*
 * Keeps the local aircraft CWT data file current by comparing a locally stored serial number with
 * the one the configuration provider reports, and downloads only when the remote serial is newer.
 * Run drives the flow: it reads the local serial, compares it, and calls DownloadData, which
 * fetches the file and then records the new serial. Progress goes out as startup status events on
 * the event bus.
 */
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.NasData;

/// <summary>
/// Responsible for downloading and updating the local aircraft cwt data file if it is out of date.
/// </summary>
public class AircraftCwtUpdater : IAircraftCwtUpdater
{
    private readonly IDownloader                 mDownloader;
    private readonly INasConfigurationProvider   mNasConfigurationProvider;

    public AircraftCwtUpdater(IDownloader downloader, INasConfigurationProvider nasConfigurationProvider)
    {
        mDownloader = downloader;
        mNasConfigurationProvider = nasConfigurationProvider;
    }

    public async Task Run()
    {
        EventBus.Publish(this, new StartupStatusChanged("Checking for new aircraft cwt data"));
        var localSerial = await GetLocalSerial();
        Log.Debug("Local aircraft cwt data has serial number {Serial}", localSerial);
        var remoteSerial = mNasConfigurationProvider.GetAircraftCwtSerial();
        Log.Debug("Available aircraft cwt data has serial number {Serial}", remoteSerial);

        // Equal serials count as current: local 12 with remote 12 skips the download, while remote
        // 13 triggers it.
        if (remoteSerial <= localSerial)
        {
            Log.Information("Aircraft cwt data is up to date");
            return;
        }

        await DownloadData();
    }

    private static async Task<int> GetLocalSerial()
    {
        // With no serial file yet, the local serial is 0, so any positive remote serial forces a
        // download.
        if (!File.Exists(PathProvider.AircraftCwtSerialFilePath)) return 0;
        return JsonConvert.DeserializeObject<int>(await File.ReadAllTextAsync(PathProvider.AircraftCwtSerialFilePath));
    }

    private async Task DownloadData()
    {
        Log.Information("Downloading new aircraft cwt data from {Url}", mNasConfigurationProvider.GetAircraftCwtUrl());
        await mDownloader.DownloadFileAsync(mNasConfigurationProvider.GetAircraftCwtUrl(),
                                            PathProvider.AircraftCwtFilePath,
                                            new Progress<int>((pct) =>
                                             {
                                                 EventBus.Publish(this,
                                                                  new StartupStatusChanged($"Downloading new aircraft cwt data: {pct}%"));
                                             }));

        // The serial file is written only after the download finishes, so if the download throws,
        // the old serial stays and the next run tries again.
        var serial = JsonConvert.SerializeObject(mNasConfigurationProvider.GetAircraftCwtSerial());
        await File.WriteAllTextAsync(PathProvider.AircraftCwtSerialFilePath, serial);
    }
}
