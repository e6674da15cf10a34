/*
 * Drives a SAAB SAID display inside a real session on the shared app kernel. Open saves a profile
 * holding one tower cab display for QMR and starts the session. It then adds the SAAB SAID display
 * through the add-display view model and pumps the headless dispatcher until the display's main
 * window exists. Each test types into the display's input manager with Type and checks window
 * settings, system responses or the profile saved afterwards. The kernel and session manager are
 * static and shared, so each test opens its own session, and Open first ends any session still
 * running.
 */
using System.Text.Json;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Fluent;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Data.Navigation;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Render.Engine;

using Quamerio.Nas.Tests.App;

namespace Quamerio.Nas.Tests.SaabSaid;

/// <summary>
/// A session on the stand-in ZQM data (tower QMR) with a SAAB SAID display added as a user adds it.
/// </summary>
[Collection("App")]
public class SaabSaidDisplayTests
{
    /// <summary>
    /// Read once from AppKernel, so every test in the "App" collection uses the same data folder,
    /// kernel and session manager.
    /// </summary>
    private static readonly string sFolder = AppKernel.Folder;
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    private static readonly ISessionManager sSessions = AppKernel.Sessions;


    public SaabSaidDisplayTests()
    {
        // xUnit builds a new instance for each test, so the install path is set again before every
        // test opens a session.
        PathProvider.SetInstallPath(sFolder);
    }

    private static async Task<SaabSaidDisplayViewModel> Open()
    {
        // A test that failed before reaching Close leaves its session running; ending it here lets
        // StartSession begin a fresh one.
        if (sSessions.IsSessionStarted)
        {
            await Close();
        }

        // The display window's tabs are items of themed controls.
        if (!Application.Current!.Styles.OfType<FluentTheme>().Any())
        {
            Application.Current.Styles.Add(new FluentTheme());
        }

        // The saved profile holds only the tower cab display; the SAAB SAID display is added
        // later, as a user would add it.
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        var profile = new Profile { Name = "SAAB", ArtccId = "ZQM" };
        profile.DisplayWindowSettings.Add(window);
        // Saving first puts the profile in the repository, where
        // WindowSettingsAndBookmarks_AreSavedInTheProfile later finds it with LoadAll.
        sKernel.Get<IProfileRepository>().Save(profile);
        await sSessions.StartSession(profile);
        Pump();

        // DisplayTypeChangedCommand runs before AddDisplayCommand, in the order the add dialog
        // would run them after a type is chosen.
        var add = new AddDisplayViewModel(null, sSessions) { SelectedDisplayType = DisplayType.SaabSaid };
        add.DisplayTypeChangedCommand.Execute(null);
        add.AddDisplayCommand.Execute(null);
        // Single throws if the add produced no SAAB SAID display, or more than one, as the first
        // display of a window.
        var vm = sSessions.CurrentSession.DisplayWindows.Select(w => w.ViewModel.Displays.FirstOrDefault())
            .OfType<SaabSaidDisplayViewModel>().Single();

        // The display's windows are made once its view has loaded, laid out at a size.
        var displayWindow = sSessions.CurrentSession.DisplayWindows[^1];
        // Gives the new window a fixed 800 by 600 size so its view is laid out at a nonzero area.
        displayWindow.Width = 800;
        displayWindow.Height = 600;
        // Allows at most 50 render ticks and pumps. If MainWindow never appears, the loop still
        // ends, and the test fails where it reads MainWindow instead of hanging.
        for (var i = 0; i < 50 && vm.WindowManager.MainWindow == null; i++)
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Pump();
        }

        return vm;
    }

    private static async Task Close()
    {
        // Clears the unsaved flag and ends with false. Nothing from a test reaches the profile
        // unless the test saved it itself, as WindowSettingsAndBookmarks does.
        sSessions.CurrentSession.Profile.HasUnsavedChanges = false;
        await sSessions.EndSession(false);
        Pump();
    }

    /// <summary>
    /// Other test classes' kernels stay on the process-wide event bus; their handlers of a session
    /// start find no session of their own and throw on the dispatcher, which is no failure here.
    /// </summary>
    private static void Pump()
    {
        // Each exception from another class's handler stops RunJobs early, so it is called again
        // to drain the jobs left. The first run that completes returns. After ten throws the
        // method gives up without failing.
        for (var i = 0; i < 10; i++)
        {
            try
            {
                Dispatcher.UIThread.RunJobs();
                return;
            }
            catch (InvalidSessionStateException)
            {
            }
        }
    }

    /// <summary>
    /// Sends each character as its own text input, then Enter. Wait blocks until the command has
    /// been handled, so callers can read SystemResponse right away.
    /// </summary>
    private static void Type(SaabSaidDisplayViewModel vm, string text)
    {
        foreach (var c in text)
        {
            vm.InputManager.HandleKeyPress(new TextInputEventArgs { Text = c.ToString() });
        }

        vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.Enter }).Wait();
    }

    [AvaloniaFact]
    public async Task AddDisplay_OpensForTowerAirportCentredAtDefaultRange()
    {
        var vm = await Open();

        // A fresh display is expected on the QMR facility with video map "saab-qmr", its main
        // window centred on the airport at range 100.
        Assert.Equal("QMR", vm.DisplayContext.Facility.Id);
        Assert.Equal("saab-qmr", vm.DisplayContext.Configuration.VideoMapId);
        Assert.Equal(vm.DisplayContext.Airport.Location, vm.WindowManager.MainWindow.Settings.Center);
        Assert.Equal(100, vm.WindowManager.ActiveWindow.Settings.Range);
        await Close();
    }

    [AvaloniaFact]
    public async Task TypedLeaderLength_ChangesWindow_OutOfRangeIsRejected()
    {
        var vm = await Open();
        var window = vm.WindowManager.ActiveWindow.Settings;

        // "/8" sets leader length 8 and completes, leaving an empty response and no open command.
        // "/99" is refused with INVALID LNG, and the length stays 8.
        Type(vm, "/8");
        Assert.Equal(8, window.LeaderLength);
        Assert.Equal("", vm.InputManager.SystemResponse);
        Assert.Equal(SaabSaidCommandType.None, vm.InputManager.Command.Type);

        Type(vm, "/99");
        Assert.Equal(8, window.LeaderLength);
        Assert.Equal("INVALID LNG", vm.InputManager.SystemResponse);
        await Close();
    }

    [AvaloniaFact]
    public async Task CommandRules_DigitIsLeaderDirection_LetterStartsTag()
    {
        var vm = await Open();
        var window = vm.WindowManager.ActiveWindow.Settings;

        // A lone digit sets leader direction: 9 gives NE. A 5 is refused with INVALID ENTRY and
        // leaves NE in place.
        Type(vm, "9");
        Assert.Equal(LeaderDirection.NE, window.LeaderDirection);
        Type(vm, "5");
        Assert.Equal("INVALID ENTRY", vm.InputManager.SystemResponse);
        Assert.Equal(LeaderDirection.NE, window.LeaderDirection);

        // A leading letter opens a tag-target command holding the typed text as its first entry.
        // Escape then drops it back to None.
        Type(vm, "DAL123");
        Assert.Equal(SaabSaidCommandType.TagTarget, vm.InputManager.Command.Type);
        Assert.Equal("DAL123", vm.InputManager.Command.FirstEntry);
        await vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.Escape });
        Assert.Equal(SaabSaidCommandType.None, vm.InputManager.Command.Type);

        await Close();
    }

    [AvaloniaFact]
    public async Task EntityFeed_TowerTracksReachCommandHandling()
    {
        var vm = await Open();
        var entities = sKernel.Get<IEntitySubscriptionManager>();
        // Builds the same track apart from its id and coast list id, so the QMR and QMS
        // publications differ only in topic and those two values.
        SaabSaidTrackDto Track(string id, string coastListId) => new(id, "DAL123", true, VoiceType.Full, SaabSaidTrackStatus.Associated,
            new GeoPoint(40.5, -101.0), 317, 3120, 20, 4211, false, "DAL123", "F", "B738", "QMS", null, null, coastListId, null);
        entities.PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.SaabSaidTracks("QMR"), Track("t1", "C1")));
        entities.PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.SaabSaidTracks("QMS"), Track("t2", "C2")));

        string InitiateControl(string coastListId)
        {
            // F3 opens the initiate-control command; Type then enters the coast list id with
            // Enter, and the response is returned.
            vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.F3 }).Wait();
            Type(vm, coastListId);
            return vm.InputManager.SystemResponse;
        }

        // C1 belongs to the QMR track and answers NO SLEW. C2 came only on the QMS topic and
        // answers NO STORED DATA. After t1 is deleted, C1 also answers NO STORED DATA.
        Assert.Equal("NO SLEW", InitiateControl("C1"));
        Assert.Equal("NO STORED DATA", InitiateControl("C2"));
        // Terminating by coast list id is refused like every other edit while the session is read-only.
        vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.F5 }).Wait();
        Type(vm, "C1");
        Assert.Equal("NOT ALLOWED IN CURRENT STATE", vm.InputManager.SystemResponse);
        entities.PublishEntityDeletedEvent(new EntityDeletedEvent(Topic.SaabSaidTracks("QMR"), "t1"));
        Assert.Equal("NO STORED DATA", InitiateControl("C1"));
        await Close();
    }

    [AvaloniaFact]
    public async Task WindowSettingsAndBookmarks_AreSavedInTheProfile()
    {
        var vm = await Open();
        Type(vm, "/4");
        // Bookmark 2 is read back later with the centre 40.5, -101.0.
        vm.SetBookmark(2);
        var id = vm.DisplayContext.Settings.Id;
        // Saves through the display window's own command, since Close ends the session without
        // saving.
        sSessions.CurrentSession.DisplayWindows[^1].ViewModel.SaveProfileCommand.Execute(null);
        await Close();

        // Takes the profile with the latest LastUsedAt as this session's profile, then matches the
        // display by the id read before closing.
        var saved = (await sKernel.Get<IProfileRepository>().LoadAll()).OrderBy(p => p.LastUsedAt).Last();
        var settings = saved.DisplayWindowSettings.SelectMany(w => w.DisplaySettings).OfType<SaabSaidDisplaySettings>().Single(s => s.Id == id);
        // The pref set must hold exactly one window, and its leader length must be the 4 typed
        // earlier.
        Assert.Equal(4, Assert.Single(settings.CurrentPrefSet.Windows).LeaderLength);
        Assert.Equal(new GeoPoint(40.5, -101.0), Assert.Single(settings.Bookmarks, b => b.Index == 2).Center);
    }
}
