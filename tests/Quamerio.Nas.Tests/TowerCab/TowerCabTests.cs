/*
 * Exercises the tower cab display on a TowerSession. Aircraft are fed through ClientSpoke, data
 * block text follows the settings edited in the settings dialog, and those settings reach the
 * saved profile. Background image statuses are checked against a hub server, and
 * BackgroundImageDownloader's static rules that turn a failure or a downloaded copy into a final
 * status are checked too.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Tests.Network;

namespace Quamerio.Nas.Tests.TowerCab;

[Collection("App")]
public class TowerCabTests
{
    /// <summary>
    /// Position is fixed, and altitude is 3120 plus the given agl. With agl 9000, N123AB is left
    /// out by GetAllBelow at the configured ceiling.
    /// </summary>
    private static TowerCabAircraftDto Aircraft(string id, double agl) =>
        new(id, VoiceType.Full, "B738", false, new GeoPoint(40.5, -101.0), 137, 137, 3120 + agl, agl);

    [AvaloniaFact]
    public async Task FeedAircraft_ShowWithTheCallsignDisplayChosenInSettings_WhichTheProfileSaves()
    {
        var window = await TowerSession.Start();
        var display = (TowerCabDisplayViewModel)window.Displays[0];
        var settings = display.DisplayContext.Settings;
        // Aircraft are fed only after DisplayLoaded is published on the display's event scope and
        // the dispatcher is drained.
        EventBus.Publish(this, DisplayLoaded.Instance, settings.EventScope);
        Dispatcher.UIThread.RunJobs();
        var topic = Topic.TowerCabAircraft("QMR");
        // Entities go straight into ClientSpoke, with no server involved.
        TowerSession.Kernel.Get<ClientSpoke>().ReceiveEntities(topic, [Aircraft("AAL123", 0), Aircraft("N123AB", 9000)]);

        var aircraft = display.AircraftRepository.Get("AAL123")!;
        // By default the data block shows only the callsign.
        Assert.Equal(["AAL123"], DisplayElementAircraft.GetDataBlockText(aircraft, settings));
        Assert.Equal(["AAL123"], display.AircraftRepository.GetAllBelow(display.DisplayContext.Configuration.AircraftVisibilityCeiling).Select(a => a.AircraftId));

        var dialog = TowerSession.Kernel.Get<IDialogFactory>().CreateTowerCabDisplaySettingsDialog(settings);
        var edits = (TowerCabDisplaySettingsViewModel)dialog.DataContext!;
        // The edits sit on the dialog's view model until ClickSave applies them. After that the
        // block reads "AAL" and "B738 031".
        edits.CallsignDisplay = CallsignDisplay.AirlineCode;
        edits.ShowTypeCodeAndAltitude = true;
        TowerSession.ClickSave(dialog);
        Assert.Equal(["AAL", "B738 031"], DisplayElementAircraft.GetDataBlockText(aircraft, settings));

        // Deleting by id removes the aircraft from the repository right away.
        TowerSession.Kernel.Get<ClientSpoke>().DeleteEntities(topic, ["AAL123"]);
        Assert.Null(display.AircraftRepository.Get("AAL123"));
        var saved = (TowerCabDisplaySettings)(await TowerSession.EndAndLoad()).DisplayWindowSettings[0].DisplaySettings[0];
        Assert.Equal(CallsignDisplay.AirlineCode, saved.CallsignDisplay);
        Assert.Equal(new GeoPoint(40.50281, -100.99604), saved.Center);
    }

    [AvaloniaFact]
    public async Task BackgroundImage_DownloadedFromServer_ThenCurrent_UnknownAirportNotFound()
    {
        using var server = new NasServerFixture();
        var configuration = TowerSession.Kernel.Get<INasConfigurationProvider>();
        // The configuration is pointed at the fixture's URL and initialized before the session
        // starts, so downloads reach that server.
        configuration.OverrideServerUrl(server.Url);
        await configuration.Initialize();
        await TowerSession.Start();

        // The first status read must be CheckingForUpdate. Polling then lasts at most 100 times 50
        // ms until a final status, and the last status is returned even if it is not final.
        async Task<ImageDownloadStatus> Download(IBackgroundImageDownloader downloader, string airportId)
        {
            Assert.Equal(ImageDownloadStatus.CheckingForUpdate, downloader.GetStatus(airportId, false));
            for (var i = 0; i < 100 && !downloader.GetStatus(airportId, false).IsFinal(); i++)
            {
                await Task.Delay(50);
            }

            return downloader.GetStatus(airportId, false);
        }

        // The first download gives Available, with bytes equal to the server's low-res QMR image.
        // Asking again through the concrete type gives CurrentVersion, and the unknown QMX gives
        // NotFound.
        Assert.Equal(ImageDownloadStatus.Available, await Download(TowerSession.Kernel.Get<IBackgroundImageDownloader>(), "QMR"));
        var path = BackgroundImageDownloader.GetImagePath("ZQM", "QMR", false);
        Assert.Equal(File.ReadAllBytes(Path.Combine(TowerSession.DataFolder, "tower-cab-images", "ZQM", "QMR-LowRes.png")), File.ReadAllBytes(path));
        Assert.Equal(ImageDownloadStatus.CurrentVersion, await Download(TowerSession.Kernel.Get<BackgroundImageDownloader>(), "QMR"));
        Assert.Equal(ImageDownloadStatus.NotFound, await Download(TowerSession.Kernel.Get<BackgroundImageDownloader>(), "QMX"));
        TowerSession.Sessions.CurrentSession.Profile.HasUnsavedChanges = false;
        await TowerSession.Sessions.EndSession(false);
    }

    [Theory]
    [InlineData(true, false, ImageDownloadStatus.CurrentVersion)]
    [InlineData(true, true, ImageDownloadStatus.CurrentVersion)]
    [InlineData(false, true, ImageDownloadStatus.NotFound)]
    [InlineData(false, false, ImageDownloadStatus.Failed)]
    public void DownloadFailure_KeepsStoredCopy_ElseNotFoundOrFailed(bool stored, bool notFound, ImageDownloadStatus expected)
    {
        // A stored copy gives CurrentVersion whatever notFound is. Without one, notFound chooses
        // NotFound over Failed. Every result must be final.
        Assert.Equal(expected, BackgroundImageDownloader.GetStatusAfterFailure(stored, notFound));
        Assert.True(expected.IsFinal());
    }

    [Fact]
    public void Download_SameBytesAsStoredIsCurrent_OtherwiseAvailable()
    {
        // Equal bytes give CurrentVersion. Different bytes, or null as the first argument, give
        // Available. Downloading is not final.
        Assert.Equal(ImageDownloadStatus.CurrentVersion, BackgroundImageDownloader.GetStatusAfterDownload([1, 2], [1, 2]));
        Assert.Equal(ImageDownloadStatus.Available, BackgroundImageDownloader.GetStatusAfterDownload([1, 2], [1, 3]));
        Assert.Equal(ImageDownloadStatus.Available, BackgroundImageDownloader.GetStatusAfterDownload(null, [1]));
        Assert.False(ImageDownloadStatus.Downloading.IsFinal());
    }
}
