/*
 * Checks the update feed through Velopack's UpdateManager, downloads any newer release and applies
 * it with a restart. Run returns false when the app was not installed by the updater or no update
 * is offered, and true after the update is applied. Download progress is published on the EventBus
 * as StartupStatusChanged messages. OverrideServerUrl changes the field that Run reads, so it must
 * be called before Run.
 */
using System.Reflection;
using NuGet.Versioning;
using Serilog;
using Velopack;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.Updates;

public class ClientUpdater : IClientUpdater {
    private const string VERSION_INFO_URL = "https://updates.example/";
    private readonly IDownloader mDownloader;
    private string mVersionInfoUrl = VERSION_INFO_URL;

    public ClientUpdater(IDownloader downloader) {
        mDownloader = downloader;
    }

    public async Task<bool> Run() {
        var mgr = new UpdateManager(mVersionInfoUrl);

        // A build run in place was not installed by the updater, so there is nothing to update.
        if (!mgr.IsInstalled) {
            Log.Information("Not installed through the updater, skipping the client update check");
            return false;
        }

        Log.Information("Downloading latest version information");
        var newVersion = await mgr.CheckForUpdatesAsync();
        if (newVersion == null) return false;

        // The executing version is only logged. Whether to update depends solely on
        // CheckForUpdatesAsync returning a non-null result.
        var executingVersion = Assembly.GetExecutingAssembly().GetName().Version!;
        var availableVersion = newVersion.TargetFullRelease.Version;
        Log.Information("Available version is {AvailableVersion}, executing version is {ExecutingVersion}", availableVersion, executingVersion);

        // Download and apply the update
        await mgr.DownloadUpdatesAsync(newVersion, pct => {
            EventBus.Publish(this, new StartupStatusChanged($"Downloading new version: {pct}%"));
        });
        mgr.ApplyUpdatesAndRestart(newVersion, null);
        return true;
    }

    public void OverrideServerUrl(string url) {
        // Any trailing slashes are trimmed from the given base, and the path part of the default
        // feed address is appended to it. Because that path is "/", the result is the new base
        // with exactly one trailing slash.
        mVersionInfoUrl = url.TrimEnd('/') + new Uri(VERSION_INFO_URL).AbsolutePath;
    }
}
