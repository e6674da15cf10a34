/*
 * Runs an ASDE-X display inside a full session, headless. Open saves a tower cab profile, starts a
 * session, and adds an ASDE-X display through the add-display view model. It shows that display's
 * view in its own 1300 x 900 window and returns the view model. Tests build target, track, alert
 * and temp data repositories on the display's context and publish DisplayLoaded in its event
 * scope. They then feed entities through the shared subscription manager, just as received or
 * deleted entities would arrive, and inspect repositories, the window manager and the input
 * manager. Close marks the profile saved and ends the session.
 */
using System.Diagnostics;
using System.Drawing;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Asdex;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Tests.App;

namespace Quamerio.Nas.Tests.Asdex;

/// <summary>
/// A session on the stand-in ZQM data (tower QMR) with an ASDE-X display added as a user adds it.
/// Headless, so no window has a GL engine.
/// </summary>
[Collection("App")]
public class AsdexDisplayTests
{
    private static readonly string sFolder = AppKernel.Folder;
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    private static readonly ISessionManager sSessions = AppKernel.Sessions;
    /// <summary>
    /// This point lies inside the trait area polygon used below, which spans latitudes 40.4 to 40.6
    /// and longitudes -101.1 to -100.9.
    /// </summary>
    private static readonly GeoPoint sOnRunway = new(40.5, -101.0);

    public AsdexDisplayTests()
    {
        PathProvider.SetInstallPath(sFolder);
    }

    /// <summary>
    /// The subscription manager is resolved from the kernel on every access.
    /// </summary>
    private static IEntitySubscriptionManager Entities => sKernel.Get<IEntitySubscriptionManager>();

    private static async Task<AsdexDisplayViewModel> Open()
    {
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        var profile = new Profile { Name = "ASDEX", ArtccId = "ZQM" };
        profile.DisplayWindowSettings.Add(window);
        sKernel.Get<IProfileRepository>().Save(profile);
        await sSessions.StartSession(profile);
        Dispatcher.UIThread.RunJobs();

        // No window view model is given. The query below finds the display by taking the first
        // display of each window and keeping the one that is an ASDE-X view model. Single
        // therefore requires exactly one window to lead with it.
        var add = new AddDisplayViewModel(null, sSessions) { SelectedDisplayType = DisplayType.Asdex };
        add.DisplayTypeChangedCommand.Execute(null);
        add.AddDisplayCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        var vm = sSessions.CurrentSession.DisplayWindows.Select(w => w.ViewModel.Displays.FirstOrDefault())
            .OfType<AsdexDisplayViewModel>().Single();

        // The headless display window does not lay out its tab, so the display's own view is shown
        // in a window of its own.
        new Window { Content = new AsdexDisplay { DataContext = vm }, Width = 1300, Height = 900 }.Show();
        Dispatcher.UIThread.RunJobs();
        // The resize is passed on with the same size as the host window, so the window manager's
        // display size matches the view.
        vm.WindowManager.HandleDisplayResize(new Size(1300, 900));
        return vm;
    }

    private static async Task Close()
    {
        // The profile is marked saved before EndSession, as the session tests do.
        sSessions.CurrentSession.Profile.HasUnsavedChanges = false;
        await sSessions.EndSession(false);
    }

    /// <summary>
    /// Publishes an entity as a received event, the same path a delivered entity takes.
    /// </summary>
    private static void Receive(Topic topic, IEntity entity) =>
        Entities.PublishEntityReceivedEvent(new EntityReceivedEvent(topic, entity));

    /// <summary>
    /// The aircraft id is passed twice, as the correlated aircraft and again in a later field. All
    /// other values are fixed for every track built here.
    /// </summary>
    private static AsdexTrackDto Track(string id, string aircraftId, AsdexTrackStatus status, GeoPoint location) =>
        new(id, aircraftId, VoiceType.Full, status, location, 137, null, 20, 4602, false, aircraftId, "L", "A320", null, null, null, null, null);

    /// <summary>
    /// Every alert involves AAL123 and carries the same two text lines and two aural alerts. Only
    /// the id and the runway list vary, and an empty runway list is allowed.
    /// </summary>
    private static AsdexAlertDto Alert(string id, params string[] runwayIds) =>
        new(id, [.. runwayIds], ["AAL123"], ["WARNING", "RWY 13 OCCUPIED"], [AsdexAuralAlert.Warning, AsdexAuralAlert.Occupied], true);

    [AvaloniaFact]
    public async Task AddDisplay_OpensForTowerAirportWithItsMapRangeAndDefaultPosition()
    {
        var vm = await Open();

        Assert.Equal("QMR", vm.DisplayContext.Facility.Id);
        Assert.Equal("qmr-asdex", vm.DisplayContext.Configuration.VideoMapId);
        Assert.Equal(vm.DisplayContext.Airport.Location, vm.WindowManager.MainWindow.Settings.Center);
        Assert.Equal(120, vm.WindowManager.ActiveWindow.Settings.Range);
        // The only active position by default is the tower position of the airport.
        Assert.Equal(["qmr-twr"], vm.DisplayContext.Settings.ActivePositionIds);
        Assert.Equal("LIMITED", vm.DisplayContext.Configuration.RunwayConfigurations.Last().Name);
        await Close();
    }

    [AvaloniaFact]
    public async Task EntityFeed_TargetOfTheTowerJoinsAndLeaves_TrackCorrelatesOnlyWhileSeen()
    {
        var vm = await Open();
        using var targets = new AsdexTargetRepository(vm.DisplayContext, Entities);
        using var tracks = new AsdexTrackRepository(vm.DisplayContext, Entities);
        // DisplayLoaded is published in the display's own event scope after both repositories
        // exist, and the dispatcher is drained before any entity is received.
        EventBus.Publish(this, DisplayLoaded.Instance, vm.DisplayContext.EventScope);
        Dispatcher.UIThread.RunJobs();
        Receive(Topic.AsdexTargets("QMR"), new AsdexTargetDto("AAL123", sOnRunway, [], 137, 137, 20, false));
        // A target for another facility, QMS, must not reach this display; the known ids below
        // contain only the QMR target.
        Receive(Topic.AsdexTargets("QMS"), new AsdexTargetDto("UAL9", sOnRunway, [], 0, null, 0, false));
        var known = new KnownAircraftIdsRequested([]);
        // The event starts with an empty list, and handlers fill it with the aircraft ids they
        // know.
        EventBus.Publish(this, known);
        Assert.Equal(["AAL123"], known.AircraftIds);

        var area = new DataBlockTraitArea { Area = new GeoRegion { Points = [new(40.4, -101.1), new(40.6, -101.1), new(40.6, -100.9), new(40.4, -100.9)] } };
        var window = vm.WindowManager.MainWindow.Settings;
        window.DataBlockTraitAreas.Add(area);
        Receive(Topic.AsdexTracks("QMR"), Track("T1", "AAL123", AsdexTrackStatus.Associated, sOnRunway));
        // An associated track inside the area gets the area's traits object itself for this
        // window, not a copy.
        Assert.Same(area.Traits, tracks.GetByCorrelatedAircraftId("AAL123")!.GetDbTraits(window.Id));

        Receive(Topic.AsdexTracks("QMR"), Track("T1", "AAL123", AsdexTrackStatus.Coasting, sOnRunway));
        // Once coasting, the track is no longer found by its correlated aircraft, but it is still
        // found by its id.
        Assert.Null(tracks.GetByCorrelatedAircraftId("AAL123"));
        Assert.NotNull(tracks.GetById("T1"));

        Entities.PublishEntityDeletedEvent(new EntityDeletedEvent(Topic.AsdexTargets("QMR"), "AAL123"));
        known = new KnownAircraftIdsRequested([]);
        EventBus.Publish(this, known);
        // Deleting the target removes its aircraft from the known ids.
        Assert.Empty(known.AircraftIds);
        await Close();
    }

    [AvaloniaFact]
    public async Task SafetyLogic_AlertOnAnActiveRunwayShowsAndSoundsOnce_OtherRunwaysStaySilent()
    {
        var vm = await Open();
        var aural = new RecordingAuralAlerts();
        using var alerts = new AsdexAlertRepository(vm.DisplayContext, Entities, aural);
        EventBus.Publish(this, DisplayLoaded.Instance, vm.DisplayContext.EventScope);
        Dispatcher.UIThread.RunJobs();

        Receive(Topic.AsdexAlerts("QMR"), Alert("RI1", "13"));
        // The same alert id arriving twice is kept and sounded once. RI2 names runway 18 and is
        // neither stored nor sounded, while RI1 on runway 13 is.
        Receive(Topic.AsdexAlerts("QMR"), Alert("RI1", "13"));
        Receive(Topic.AsdexAlerts("QMR"), Alert("RI2", "18"));
        Assert.Equal(["RI1"], alerts.GetAll().Select(a => a.Id));
        Assert.True(alerts.AircraftIsInAlert("AAL123"));
        Assert.Single(aural.Played);
        Assert.Equal([AsdexAuralAlert.Warning, AsdexAuralAlert.Occupied], aural.Played[0]);

        // An alert with no runway ids sounds, raising the count of played alerts to two.
        Receive(Topic.AsdexAlerts("QMR"), Alert("ALL"));
        Assert.Equal(2, aural.Played.Count);
        Entities.PublishEntityDeletedEvent(new EntityDeletedEvent(Topic.AsdexAlerts("QMR"), "RI1"));
        Entities.PublishEntityDeletedEvent(new EntityDeletedEvent(Topic.AsdexAlerts("QMR"), "ALL"));
        // After both alerts are deleted, none is in progress.
        Assert.False(alerts.AlertInProgress());
        await Close();
    }

    [AvaloniaFact]
    public async Task AuralAlerts_ASecondAlertWhileOnePlaysIsHeardToItsEnd()
    {
        var vm = await Open();
        using var sounds = new AsdexAuralAlertManager(vm.DisplayContext);

        sounds.Play([AsdexAuralAlert.Warning, AsdexAuralAlert.Runway]);
        // The second Play comes while the first is still sounding; IsPlaying stays true until both
        // have finished.
        sounds.Play([AsdexAuralAlert.One, AsdexAuralAlert.Three, AsdexAuralAlert.Occupied]);
        Assert.True(sounds.IsPlaying);

        // Each sound of the stand-in player lasts 200 ms.
        for (var i = 0; i < 50 && sounds.IsPlaying; i++)
        {
            await Task.Delay(100);
        }

        Assert.False(sounds.IsPlaying);

        // An alert cut off by Stop leaves no handler behind to end a later alert early.
        sounds.Play([AsdexAuralAlert.Warning]);
        sounds.Stop();
        var heard = Stopwatch.StartNew();
        sounds.Play([AsdexAuralAlert.Warning, AsdexAuralAlert.Runway]);
        for (var i = 0; i < 50 && sounds.IsPlaying; i++)
        {
            await Task.Delay(50);
        }

        // Two sounds at 200 ms each take about 400 ms. If a handler left by the stopped alert
        // ended this one after its first sound, the time would be about 200 ms. The 350 ms floor
        // tells the two cases apart with some timing slack.
        Assert.True(heard.ElapsedMilliseconds >= 350, $"two alerts ended after {heard.ElapsedMilliseconds} ms");
        await Close();
    }

    [AvaloniaFact]
    public async Task TempData_DataInASetShowsOnlyWhileTheSetIsActive_AndStaysHiddenOnEcho()
    {
        var vm = await Open();
        using var data = new AsdexTempDataRepository(vm.DisplayContext, Entities);
        using var sets = new AsdexTempDataPresetRepository(vm.DisplayContext, Entities);
        EventBus.Publish(this, DisplayLoaded.Instance, vm.DisplayContext.EventScope);
        Dispatcher.UIThread.RunJobs();

        var text = new AsdexTempDataDto("D1", 5, TempDataType.Text, sOnRunway, "WORK", "CREW", new GeoRegion());
        Receive(Topic.AsdexTempData("QMR"), text);
        // The locally added text belongs to no set, so it shows whatever set state is.
        data.AddTempData(new TempText(sOnRunway, "OPS", "").ToDto());
        // While set 5 is inactive, D1, which belongs to it, is hidden, so only OPS is visible.
        Receive(Topic.AsdexTempDataPresets("QMR"), new AsdexTempDataPresetDto(5, "D1", "WORK", false));
        Assert.Equal(["OPS"], data.GetAllVisible(sets).OfType<TempText>().Select(t => t.Line1));

        Receive(Topic.AsdexTempDataPresets("QMR"), new AsdexTempDataPresetDto(5, "D1", "WORK", true));
        // Activating set 5 makes both texts visible.
        Assert.Equal(2, data.GetAllVisible(sets).Count());

        data.GetById("D1")!.IsHidden = true;
        // Receiving the same DTO again keeps the local hidden flag rather than resetting it.
        Receive(Topic.AsdexTempData("QMR"), text);
        Assert.True(data.GetById("D1")!.IsHidden);
        Entities.PublishEntityDeletedEvent(new EntityDeletedEvent(Topic.AsdexTempData("QMR"), "D1"));
        // Deleting D1 leaves only the locally added text.
        Assert.Single(data.GetAllText());
        await Close();
    }

    [AvaloniaFact]
    public async Task PrefSets_SavedUnderOperatingInitialsWithTheNextFreeSlot_DefaultPinHolds()
    {
        var vm = await Open();
        vm.DisplayContext.Settings.OperatingInitials = "AB";
        using var prefSets = new PrefSetManager(vm.DisplayContext, new PrefSetRepository(), vm.WindowManager);

        // The default PIN 1234 is accepted and any other, such as 9999, is refused.
        Assert.True(prefSets.PinIsValid("1234"));
        Assert.False(prefSets.PinIsValid("9999"));
        var first = prefSets.GetNextAvailableId();
        prefSets.SaveCurrentAs(first, "TEST");

        // Ids are the operating initials plus a two-digit slot, filled from 01; saving AB01 makes
        // AB02 the next free slot.
        Assert.Equal("AB01", first);
        Assert.Equal("AB02", prefSets.GetNextAvailableId());
        Assert.Equal("TEST", prefSets.GetTitle("AB01"));
        // A fresh repository reads the saved set from storage and finds the main window's range of
        // 120.
        Assert.Equal(120, new PrefSetRepository().LoadById("QMR", "AB01").Windows[0].Range);
        await Close();
    }

    [AvaloniaFact]
    public async Task RunwayConfiguration_IsRefusedWithoutAnActiveSession()
    {
        var vm = await Open();

        // No server session has been made active here, so requesting a different runway
        // configuration is refused with this response.
        vm.InputManager.SetRunwayConfigurationRequested(vm.DisplayContext.Configuration.RunwayConfigurations[1]);

        Assert.Equal("NOT ALLOWED IN CURRENT STATE", vm.InputManager.SystemResponse);
        await Close();
    }

    [AvaloniaFact]
    public async Task VoiceType_TypeLetterAloneWithNothingSlewed_IsAnInvalidEntry()
    {
        var vm = await Open();
        // Marking the server session active means a refusal below comes from the entry itself, not
        // from the session state.
        sSessions.CurrentSession.SetServerSessionActive(true);

        // Ctrl+F9, then V, then Enter enters a voice type letter with no target slewed.
        await vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.F9, KeyModifiers = KeyModifiers.Control });
        vm.InputManager.HandleKeyPress(new TextInputEventArgs { Text = "V" });
        await vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.Enter });

        Assert.Equal("INVALID ENTRY", vm.InputManager.SystemResponse);
        await Close();
    }

    [AvaloniaFact]
    public async Task Editing_DeleteTakesTheCharacterAtTheCursor_CommandsWithoutFieldsTakeUpAndBackspace()
    {
        var vm = await Open();
        sSessions.CurrentSession.SetServerSessionActive(true);
        var input = vm.InputManager;

        await input.HandleKeyDown(new KeyEventArgs { Key = Key.F7 });
        foreach (var c in "ABC")
        {
            input.HandleKeyPress(new TextInputEventArgs { Text = c.ToString() });
        }

        // Left moves the cursor onto C, and Delete removes the character under the cursor, not the
        // one before it.
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.Left });
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.Delete });
        Assert.Equal("AB", input.Command.FirstEntry);

        // TC (tower runway assignments) has no line at all.
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.Escape });
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.F7 });
        input.HandleKeyPress(new TextInputEventArgs { Text = "T" });
        input.HandleKeyPress(new TextInputEventArgs { Text = "C" });
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.Enter });
        Assert.Equal(AsdexCommandType.TowerRunwayAssignments, input.Command.Type);
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.Up });
        // With no field to edit, Up and Backspace leave the TC command altogether.
        await input.HandleKeyDown(new KeyEventArgs { Key = Key.Back });
        Assert.NotEqual(AsdexCommandType.TowerRunwayAssignments, input.Command.Type);
        await Close();
    }

    [AvaloniaFact]
    public async Task Windows_InsetsMayNotOverlap_CycleSkipsHiddenInsets_AllIsSavedInTheProfile()
    {
        var vm = await Open();
        var manager = vm.WindowManager;
        var size = manager.DisplaySize;
        // The inset spans (100, 100) to (400, 300) at scale 1 and inherits the main window's
        // settings.
        var first = new AsdexWindowSettings(new AsdexWindowBounds(new Point(100, 100), new Point(400, 300), size, 1), sOnRunway, manager.MainWindow.Settings);
        manager.AddWindow(first);
        // The inset is also added to the current pref set, which is how it reaches the saved
        // profile checked at the end.
        vm.DisplayContext.Settings.CurrentPrefSet.Windows.Add(first);

        // This proposal overlaps the inset on 390 to 400 by 290 to 300 and is refused. The next
        // one starts at x = 500, clear of the inset, and is accepted.
        Assert.False(manager.ProposedWindowIsValid(new AsdexWindowBounds(new Point(390, 290), new Point(600, 500), size, 1)));
        Assert.True(manager.ProposedWindowIsValid(new AsdexWindowBounds(new Point(500, 100), new Point(700, 300), size, 1)));

        // Cycling goes from the main window to the inset and back. Once the inset is hidden,
        // cycling stays on the main window.
        manager.CycleActiveWindow();
        Assert.Equal(first.Id, manager.ActiveWindow.Id);
        manager.CycleActiveWindow();
        Assert.True(manager.ActiveWindow.IsMainWindow);
        first.IsHidden = true;
        manager.CycleActiveWindow();
        Assert.True(manager.ActiveWindow.IsMainWindow);

        manager.MainWindow.Settings.Range = 80;
        vm.DisplayContext.Settings.NightMode = true;
        var id = vm.DisplayContext.Settings.Id;
        await Close();

        // This class does not empty the profiles folder, so the profile used last is picked, and
        // its ASDE-X settings are matched by id.
        var saved = (await sKernel.Get<IProfileRepository>().LoadAll()).OrderBy(p => p.LastUsedAt).Last();
        var settings = saved.DisplayWindowSettings.SelectMany(w => w.DisplaySettings).OfType<AsdexDisplaySettings>().Single(s => s.Id == id);
        Assert.True(settings.NightMode);
        Assert.Equal(2, settings.CurrentPrefSet.Windows.Count);
        // Two windows are saved, and the first one carries the main window's new range of 80.
        Assert.Equal(80, settings.CurrentPrefSet.Windows[0].Range);
    }

    /// <summary>
    /// Records the list passed to each Play call. It reports that nothing is playing and does
    /// nothing on Stop.
    /// </summary>
    private sealed class RecordingAuralAlerts : IAsdexAuralAlertManager
    {
        public List<List<AsdexAuralAlert>> Played { get; } = [];

        public bool IsPlaying => false;

        public void Play(List<AsdexAuralAlert> alerts) => Played.Add(alerts);

        public void Stop()
        {
        }
    }
}
