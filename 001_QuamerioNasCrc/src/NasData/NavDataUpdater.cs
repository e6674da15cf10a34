/*
 * Brings the local navigation data file up to date at startup. Run compares the serial stored
 * beside the data file with the serial the configuration provider reports, and downloads only when
 * the provider's is higher, publishing status and download progress on the event bus.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.NasData;

public class NavDataUpdater : INavDataUpdater
{
  public NavDataUpdater(
    IDownloader downloader,
    INasConfigurationProvider nasConfigurationProvider
  )
  {
    mDownloader = downloader;
    mNasConfigurationProvider = nasConfigurationProvider;
  }

  public async Task Run()
  {
    EventBus.Publish(this, new StartupStatusChanged("Checking for new navigation data"));
    var localSerial = await GetLocalNavDataSerial();
    Log.Debug("Local NavData has serial number {Serial}", localSerial);
    var availableSerial = mNasConfigurationProvider.GetNavDataSerial();
    Log.Debug("Available NavData has serial number {Serial}", availableSerial);
    if (availableSerial > localSerial) {
      await DownloadNavData();
    }
    else {
      Log.Information("Navigation data is up to date");
    }
  }

  private static async Task<int> GetLocalNavDataSerial()
  {
    // A missing serial file counts as 0, so any positive available serial triggers a first
    // download.
    if (!File.Exists(PathProvider.NavDataSerialFilePath)) {
      return 0;
    }

    return JsonConvert.DeserializeObject<int>(await File.ReadAllTextAsync(PathProvider.NavDataSerialFilePath));
  }

  private async Task DownloadNavData()
  {
    Log.Information("Downloading new navigation data from {Url}", mNasConfigurationProvider.GetNavDataUrl());
    await mDownloader.DownloadFileAsync(
      mNasConfigurationProvider.GetNavDataUrl(),
      PathProvider.NavDataFilePath,
      new Progress<int>((pct) => {
        EventBus.Publish(this, new StartupStatusChanged($"Downloading new navigation data: {pct}%"));
      })
    );

    // The serial is written only after the download completes, so a failed download leaves the old
    // serial in place and the next run tries again.
    var serialJson = JsonConvert.SerializeObject(mNasConfigurationProvider.GetNavDataSerial());
    await File.WriteAllTextAsync(PathProvider.NavDataSerialFilePath, serialJson);
  }

  private readonly IDownloader mDownloader;
  private readonly INasConfigurationProvider mNasConfigurationProvider;
}
