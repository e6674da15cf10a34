/*
 * Runs the session lifecycle against the kernel and session manager that all "App" tests share.
 * Each test builds a profile with one display window, starts a session, and checks the windows,
 * display tabs, primary facility or position that result. Each test ends its session, so the next
 * one finds none running. The constructor points the path provider at the shared folder and
 * empties the profiles folder, so LoadAll sees only what the running test saved. Start drains the
 * UI dispatcher after StartSession so queued window work has run before any assertion.
 */
using Avalonia.Headless.XUnit;
using Ninject;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.OpenPositions;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Avalonia.Threading;
using Quamerio.Nas.Crc.Ui.Windows.LayoutManager;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Tests.App;

/// <summary>
/// Tests in one xUnit collection run one after another, not in parallel. These tests need that
/// because they share a static kernel, a session manager and a process-wide install path.
/// </summary>
[Collection("App")]
public class SessionTests
{
    private static readonly string sFolder = AppKernel.Folder;
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    /// <summary>
    /// The session manager is the shared instance, so a session left running by one test would
    /// still be current in the next.
    /// </summary>
    private readonly ISessionManager mSessions = AppKernel.Sessions;
    private readonly IProfileRepository mProfiles = sKernel.Get<IProfileRepository>();

    public SessionTests()
    {
        // The install path is set in every constructor because other "App" classes point it
        // elsewhere. It must be set before ProfilesFolderPath is read on the next line.
        PathProvider.SetInstallPath(sFolder);
        // Deleting every profile file makes the Single() calls on LoadAll valid, since only the
        // profile saved by the current test remains.
        foreach (var file in Directory.GetFiles(PathProvider.ProfilesFolderPath))
        {
            File.Delete(file);
        }
    }


    /// <summary>
    /// Builds one window holding one tower cab display for QMR, placed at (10, 20) with size 400 x
    /// 300. The profile is saved before it is returned, so the repository already holds it when a
    /// session starts.
    /// </summary>
    private Profile NewProfile()
    {
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        window.WindowSettings.Bounds = new Rect(10, 20, 400, 300);
        var profile = new Profile { Name = "S", ArtccId = "ZQM" };
        profile.DisplayWindowSettings.Add(window);
        mProfiles.Save(profile);
        return profile;
    }

    private async Task Start(Profile profile)
    {
        // RunJobs executes the dispatcher jobs queued by StartSession synchronously, so the
        // windows it opens are visible before the caller checks them.
        await mSessions.StartSession(profile);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task StartSession_OpensProfileWindows_EndSessionClosesThemAndSavesProfile()
    {
        var profile = NewProfile();
        await Start(profile);

        Assert.True(mSessions.IsSessionStarted);
        var window = Assert.Single(mSessions.CurrentSession.DisplayWindows);
        Assert.True(window.IsVisible);

        await mSessions.EndSession(false);
        Assert.False(mSessions.IsSessionStarted);
        Assert.False(window.IsVisible);
        // LastUsedAt is read back from disk and must be set, showing that ending the session wrote
        // the profile.
        Assert.NotNull((await mProfiles.LoadAll()).Single().LastUsedAt);
    }

    [AvaloniaFact]
    public async Task Layout_WindowPlaceIsRestoredAndItsChangeSavedIntoProfile()
    {
        await Start(NewProfile());
        var window = mSessions.CurrentSession.DisplayWindows[0];
        // Width and height come from the 400 x 300 bounds in NewProfile.
        Assert.Equal(400, window.Width);
        Assert.Equal(300, window.Height);

        window.Width = 500;
        window.Height = 350;
        // The resize is processed by the dispatcher before EndSession, so the new size reaches the
        // window settings first.
        Dispatcher.UIThread.RunJobs();
        await mSessions.EndSession(false);

        var saved = (await mProfiles.LoadAll()).Single();
        // Only the size changes to 500 x 350; the saved position stays at (10, 20).
        Assert.Equal(new Rect(10, 20, 500, 350), saved.DisplayWindowSettings[0].WindowSettings.Bounds);
        await Start(saved);
        Assert.Equal(500, mSessions.CurrentSession.DisplayWindows[0].Width);
        await mSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task AddDisplay_AddsBrowserTabToWindowOnceAbsoluteUrlGiven()
    {
        await Start(NewProfile());
        var window = mSessions.CurrentSession.DisplayWindows[0];
        var vm = new AddDisplayViewModel(window.ViewModel, mSessions);
        Assert.Contains(DisplayType.TowerCab, vm.DisplayTypes);

        vm.SelectedDisplayType = DisplayType.Browser;
        vm.DisplayTypeChangedCommand.Execute(null);
        // With Browser selected and no URL yet, the add command is disabled.
        Assert.False(vm.AddDisplayCommand.CanExecute(null));
        vm.Url = "charts/QMR";
        // A relative URL such as "charts/QMR" also keeps the command disabled; only the absolute
        // http URL below enables it.
        Assert.False(vm.AddDisplayCommand.CanExecute(null));
        vm.Url = "http://127.0.0.1/b";
        vm.AddDisplayCommand.Execute(null);

        Assert.Equal(2, window.ViewModel.Displays.Count);
        // The new tab is written into the profile's window settings as well as into the window's
        // view model, giving two displays in each.
        Assert.Equal(2, mSessions.CurrentSession.Profile.DisplayWindowSettings[0].DisplaySettings.Count);
        // The profile is marked as saved before ending, as Close does in the ASDE-X tests.
        mSessions.CurrentSession.Profile.HasUnsavedChanges = false;
        await mSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task StartSession_BrowserFirst_PrimaryFacilityFromNextDisplay()
    {
        sKernel.Get<IOpenPositionRepository>();
        var profile = NewProfile();
        // Inserting at index 0 puts a browser display ahead of the tower cab display. The asserts
        // show that the primary facility and display type are taken from the tower cab display
        // that follows it.
        profile.DisplayWindowSettings[0].DisplaySettings.Insert(0, new BrowserDisplaySettings { InitialUrl = "http://127.0.0.1/b" });
        await Start(profile);

        Assert.Equal("QMR", mSessions.CurrentSession.PrimaryFacility?.Id);
        Assert.Equal(DisplayType.TowerCab, mSessions.CurrentSession.PrimaryDisplayType);
        await mSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task ChangeActivePosition_OffersOtherSectorsAndMovesPrimaryPosition()
    {
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new EramDisplaySettings { FacilityId = "ZQM" });
        // This profile is never saved through the repository, and its last used position is
        // zqm-10.
        var profile = new Profile { Name = "E", ArtccId = "ZQM", LastUsedPositionId = "zqm-10" };
        profile.DisplayWindowSettings.Add(window);
        await Start(profile);
        Assert.True(mSessions.CurrentSession.DisplayWindows[0].ViewModel.CanChangePosition);

        // The positions offered for ZQM leave out the current zqm-10, so exactly one remains; the
        // asserts below show it is zqm-20.
        var vm = new ChangeActivePositionViewModel(mSessions, "ZQM", "zqm-10");
        vm.SelectedPosition = Assert.Single(vm.Positions);
        await vm.ChangeActivePositionCommand.ExecuteAsync(null!);

        Assert.Equal("zqm-20", mSessions.CurrentSession.PrimaryPosition?.Id);
        // Changing position also writes the new id back into the profile object.
        Assert.Equal("zqm-20", profile.LastUsedPositionId);
        await mSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task SessionStateErrors_NoSession_StartedTwice_EndedTwice()
    {
        // Reading CurrentSession while no session is running throws rather than returning null.
        Assert.Throws<InvalidSessionStateException>(() => mSessions.CurrentSession);
        await Start(NewProfile());
        var session = mSessions.CurrentSession;

        // Starting an already started session throws. The first End succeeds and a second End
        // throws.
        await Assert.ThrowsAsync<InvalidSessionStateException>(session.Start);
        await session.End();
        await Assert.ThrowsAsync<InvalidSessionStateException>(session.End);
        session.Dispose();
    }
}
