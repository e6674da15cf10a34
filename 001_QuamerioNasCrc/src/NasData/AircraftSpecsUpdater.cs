/*
 * Keeps the local aircraft spec data file current. Run compares the serial number saved beside the
 * file with the one from the configuration provider, and only when the remote serial is greater
 * does DownloadData fetch the file and then save that serial. Status text, including download
 * percentages, goes out as StartupStatusChanged events.
 */
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.NasData;

/// <summary>
/// Responsible for downloading and updating the local aircraft spec data file if it is out of date.
/// </summary>
public class AircraftSpecsUpdater : IAircraftSpecsUpdater
{
    private readonly IDownloader                 mDownloader;
    private readonly INasConfigurationProvider   mNasConfigurationProvider;

    public AircraftSpecsUpdater(IDownloader downloader, INasConfigurationProvider nasConfigurationProvider)
    {
        mDownloader = downloader;
        mNasConfigurationProvider = nasConfigurationProvider;
    }

    public async Task Run()
    {
        EventBus.Publish(this, new StartupStatusChanged("Checking for new aircraft spec data"));
        var localSerial = await GetLocalSerial();
        Log.Debug("Local aircraft spec data has serial number {Serial}", localSerial);
        var remoteSerial = mNasConfigurationProvider.GetAircraftSpecsSerial();
        Log.Debug("Available aircraft spec data has serial number {Serial}", remoteSerial);

        // A remote serial equal to or below the local one means no download: local 7 with remote 8
        // downloads, and local 8 with remote 8 does not.
        if (remoteSerial <= localSerial)
        {
            Log.Information("Aircraft spec data is up to date");
            return;
        }

        await DownloadData();
    }

    private static async Task<int> GetLocalSerial()
    {
        // A missing serial file reads as 0, so the first run downloads whenever the provider
        // reports a positive serial.
        if (!File.Exists(PathProvider.AircraftSpecsSerialFilePath)) return 0;
        return JsonConvert.DeserializeObject<int>(await File.ReadAllTextAsync(PathProvider.AircraftSpecsSerialFilePath));
    }

    private async Task DownloadData()
    {
        Log.Information("Downloading new aircraft spec data from {Url}", mNasConfigurationProvider.GetAircraftSpecsUrl());
        await mDownloader.DownloadFileAsync(mNasConfigurationProvider.GetAircraftSpecsUrl(),
                                            PathProvider.AircraftSpecsFilePath,
                                            new Progress<int>((pct) =>
                                             {
                                                 EventBus.Publish(this,
                                                                  new StartupStatusChanged($"Downloading new aircraft spec data: {pct}%"));
                                             }));

        // Writing the serial last means a failed download leaves the old value in place, and the
        // next Run retries. The serial is read again from the provider here rather than reused
        // from Run.
        var serial = JsonConvert.SerializeObject(mNasConfigurationProvider.GetAircraftSpecsSerial());
        await File.WriteAllTextAsync(PathProvider.AircraftSpecsSerialFilePath, serial);
    }
}
