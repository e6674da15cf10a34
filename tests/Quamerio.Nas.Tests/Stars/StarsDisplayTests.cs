/*
 * Opens a STARS display at Q90 in a session on the shared app kernel and drives it through its
 * input manager with key downs, typed characters and track or scope clicks. Open saves a
 * one-window profile, starts the session and keeps the display and profile in fields. Key, Type
 * and Enter build the input events. Service reads private fields by reflection to reach the track
 * manager, track repository and conflict manager held by the input manager. Tracks and conflicts
 * arrive as entity events published on the subscription manager. Every test ends its session; only
 * the DCB test ends with true and reloads the saved profile.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Stars.Input.IInputManager;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

using Quamerio.Nas.Tests.App;

namespace Quamerio.Nas.Tests.Stars;

/// <summary>
/// A STARS display of the stand-in ARTCC ZQM (TRACON Q90, position QMR_APP) opened in a session, driven
/// through its input manager as the display's keyboard and slews drive it.
/// </summary>
[Collection("App")]
public class StarsDisplayTests
{
    private static readonly string sFolder = AppKernel.Folder;
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    private static readonly ISessionManager sSessions = AppKernel.Sessions;
    /// <summary>
    /// Resolved once from the shared kernel. Open saves through it, and the DCB test reloads
    /// through it.
    /// </summary>
    private static readonly IProfileRepository sProfiles = sKernel.Get<IProfileRepository>();
    /// <summary>
    /// Set by Open. Reading them before Open gives null.
    /// </summary>
    private StarsDisplayViewModel mDisplay = null!;
    private Profile mProfile = null!;


    private IInputManager Input => mDisplay.InputManager;
    private StarsDisplayContext Context => mDisplay.DisplayContext;

    private async Task Open()
    {
        PathProvider.SetInstallPath(sFolder);
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new StarsDisplaySettings { FacilityId = "Q90", AreaId = "q90-area-a", PositionId = "q90-app" });
        mProfile = new Profile { Name = "Q90", ArtccId = "ZQM" };
        mProfile.DisplayWindowSettings.Add(window);
        sProfiles.Save(mProfile);
        await sSessions.StartSession(mProfile);
        // Draining the dispatcher lets the session build its display window before the first
        // display is read. The cast throws if that display is not STARS.
        Dispatcher.UIThread.RunJobs();
        mDisplay = (StarsDisplayViewModel)sSessions.CurrentSession.DisplayWindows[0].ViewModel.Displays[0];
    }

    /// <summary>
    /// Sends one key down. The DCB commands are Control plus a function key; F7, F11, F12, Back and
    /// Escape go without modifiers.
    /// </summary>
    private void Key(Key key, KeyModifiers modifiers = KeyModifiers.None) =>
        Input.HandleKeyDown(new KeyEventArgs { Key = key, KeyModifiers = modifiers });

    /// <summary>
    /// No Enter is pressed, so a command can be left waiting for a slew, as "*" and "F" are before
    /// a track click.
    /// </summary>
    private void Type(string text)
    {
        foreach (var c in text)
        {
            Input.HandleKeyPress(new TextInputEventArgs { Text = c.ToString() });
        }
    }

    private void Enter(string text)
    {
        Type(text);
        Key(Avalonia.Input.Key.Enter);
    }

    /// <summary>
    /// The display's own services, as its input manager holds them.
    /// </summary>
    private T Service<T>(object owner, string field) =>
        (T)owner.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(owner)!;

    private ITrackManager TrackManager => Service<ITrackManager>(Input, "mTrackManager");

    private IShortTermConflictManager ConflictManager => Service<IShortTermConflictManager>(Input, "mShortTermConflictManager");

    private Track FindTrack(string id) => Service<ITrackRepository>(TrackManager, "mTrackRepository").Get(id)!;

    /// <summary>
    /// Only the id, position and optional owner vary. The second string is "QMA" followed by the
    /// id, and every other field is fixed.
    /// </summary>
    private static StarsTrackDto TrackDto(string id, double lat, double lon, TrackOwner? owner = null) =>
        new(id, "QMA" + id, false, [], false, new GeoPoint(lat, lon), 60, 60, null, false, 3101, false, false,
            StarsSpecialPurposeCodes.None, TransponderMode.C, 240, 90, VoiceType.Unknown, null, false, null, owner, null,
            null, null, StarsCoastPhase.None, false, false, false, false, null, null, null, [], [], null, [], []);

    [AvaloniaFact]
    public async Task DcbKeys_ToggleMapsAndSetLeaderLengthAndRingSpacing_AndSaveInProfile()
    {
        await Open();
        // The same pref set object is read after the commands, so they must change it in place.
        var prefSet = mDisplay.CurrentPrefSet;

        // Control+F2 opens Maps, and 2 selects map 2. Control+F5 with 4 sets leader length.
        // Control+F9 with 10 sets range ring spacing. Afterwards no command stays open and Error
        // is empty.
        Key(Avalonia.Input.Key.F2, KeyModifiers.Control);
        Assert.Equal(StarsCommandType.Maps, Input.CurrentCommand);
        Enter("2");
        Assert.Contains(2, prefSet.SelectedVideoMapIds);
        Key(Avalonia.Input.Key.F5, KeyModifiers.Control);
        Enter("4");
        Key(Avalonia.Input.Key.F9, KeyModifiers.Control);
        Enter("10");

        Assert.Null(Input.CurrentCommand);
        Assert.Equal("", Input.Error);
        Assert.Equal(4, prefSet.LeaderLength);
        Assert.Equal(10, prefSet.RangeRingSpacing);

        // Ending with true saves. The profile is reloaded by id, and only map 2 and leader length
        // 4 are expected.
        await sSessions.EndSession(true);
        var saved = (StarsDisplaySettings)(await sProfiles.LoadAll()).Single(p => p.Id == mProfile.Id)
            .DisplayWindowSettings[0].DisplaySettings[0];
        Assert.Equal([2], saved.CurrentPrefSet.SelectedVideoMapIds);
        Assert.Equal(4, saved.CurrentPrefSet.LeaderLength);
    }

    /// <summary>
    /// Each row is a Control key, a rejected entry and its error. For example, F3 with "300" gives
    /// RANGE LIMIT, and F3 with "3O" gives FORMAT.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(Avalonia.Input.Key.F3, "300", "RANGE LIMIT")]
    [InlineData(Avalonia.Input.Key.F3, "3O", "FORMAT")]
    [InlineData(Avalonia.Input.Key.F2, "7", "ILL MAP")]
    [InlineData(Avalonia.Input.Key.F5, "8", "ILL VALUE")]
    [InlineData(Avalonia.Input.Key.F9, "3", "ILL VALUE")]
    [InlineData(Avalonia.Input.Key.F10, "NOSUCH", "ILL PREFSET")]
    public async Task RejectedInput_ShowsErrorAndKeepsCommandToCorrect(Key key, string typed, string error)
    {
        await Open();
        Key(key, KeyModifiers.Control);
        // Read after the key, so the check below compares the command left open after rejection
        // with the one opened.
        var command = Input.CurrentCommand;
        Enter(typed);

        Assert.Equal(error, Input.Error);
        Assert.Equal(command, Input.CurrentCommand);
        // Rejected text stays editable. Back removes its last character and clears the error; for
        // "7" this leaves "". Escape then closes the command.
        Assert.Equal(typed, Input.ParameterString);

        Key(Avalonia.Input.Key.Back);
        Assert.Equal("", Input.Error);
        Assert.Equal(typed[..^1], Input.ParameterString);
        Key(Avalonia.Input.Key.Escape);
        Assert.Null(Input.CurrentCommand);
        await sSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task PrefSets_SaveAsThenRecallByName_DuplicateNameRejected()
    {
        await Open();
        // Leader length 5 is saved as ARR. It is set to 1 and recalled by Control+F10 with ARR,
        // which must restore 5. Saving ARR again is refused with ILL PARAM.
        mDisplay.CurrentPrefSet.LeaderLength = 5;
        Input.StartCommand(StarsCommandType.SavePrefSetAs);
        Enter("ARR");
        Assert.Equal(["PREF SET SAVED"], Input.ReadoutArea);

        mDisplay.CurrentPrefSet.LeaderLength = 1;
        Key(Avalonia.Input.Key.F10, KeyModifiers.Control);
        Enter("ARR");
        Assert.Equal(5, mDisplay.CurrentPrefSet.LeaderLength);

        Input.StartCommand(StarsCommandType.SavePrefSetAs);
        Enter("ARR");
        Assert.Equal("ILL PARAM", Input.Error);
        await sSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task Tracks_MoveAsUpdatesArrive_ConflictAcknowledgedByCaSlew()
    {
        await Open();
        mDisplay.SignIn();
        Assert.True(Context.IsActive);
        var subscriptions = sKernel.Get<IEntitySubscriptionManager>();
        var tracks = Topic.StarsTracks("Q90");
        subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(tracks, TrackDto("1", 40.6, -100.9)));
        subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(tracks, TrackDto("2", 40.7, -100.9)));
        // The Track is fetched before the second update for id 1. The location check reads that
        // same object, so an update for a known id must move the existing track.
        var track = FindTrack("1");
        subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(tracks, TrackDto("1", 40.65, -100.9)));
        Assert.Equal(new GeoPoint(40.65, -100.9), track.Location);

        // Conflict C1 between tracks 1 and 2 puts track 1 InConflict. F11 and a click on the track
        // add Acknowledged, which HasFlag checks alongside the other flags.
        subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(new Topic(TopicCategory.StarsShortTermConflicts, "Q90"),
            new StarsShortTermConflictDto("C1", "1", "2")));
        var conflicts = ConflictManager;
        Assert.Equal(ConflictStatus.InConflict, conflicts.GetConflictStatus(track));

        Key(Avalonia.Input.Key.F11);
        Input.HandleTrackClicked(track, false, null!);
        Assert.True(conflicts.GetConflictStatus(track).HasFlag(ConflictStatus.Acknowledged));
        mDisplay.SignOut();
        await sSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task Slews_RangeBearingLineAndMinimumSeparation_ServerCommandNeedsConnection()
    {
        await Open();
        mDisplay.SignIn();
        var subscriptions = sKernel.Get<IEntitySubscriptionManager>();
        subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.StarsTracks("Q90"), TrackDto("1", 40.6, -100.9)));
        subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.StarsTracks("Q90"), TrackDto("2", 40.7, -100.8)));
        var one = FindTrack("1");
        var two = FindTrack("2");

        // "*" and a track click leave the range bearing line pending. A scope click completes it
        // with track 1 as ItemA. "*2" names no line and gives RBL ID. "*1" deletes the line,
        // leaving slot 0 null.
        Type("*");
        Input.HandleTrackClicked(one, false, null!);
        Assert.Equal(StarsCommandType.CompletePendingRbl, Input.CurrentCommand);
        Input.HandleScopeClicked(new GeoPoint(40.5, -101), null!);
        Assert.Same(one, Context.RangeBearingLines[0].ItemA);
        Enter("*2");
        Assert.Equal("RBL ID", Input.Error);
        Key(Avalonia.Input.Key.Escape);
        Enter("*1");
        Assert.Null(Context.RangeBearingLines[0]);

        // F12 and two track clicks must produce minimum separation data.
        Key(Avalonia.Input.Key.F12);
        Input.HandleTrackClicked(one, false, null!);
        Input.HandleTrackClicked(two, false, null!);
        Assert.NotNull(TrackManager.MinimumSeparationData);

        // "F" with a track click is a server command. With no connection it gives NOT CONNECTED
        // and falls back to Implied.
        Type("F");
        Input.HandleTrackClicked(one, false, null!);
        Assert.Equal("NOT CONNECTED", Input.Error);
        Assert.Equal(StarsCommandType.Implied, Input.CurrentCommand);
        mDisplay.SignOut();
        await sSessions.EndSession(false);
    }

    [AvaloniaFact]
    public async Task MultiFunc_SetsListSizeAndTurnsListOff_OtherLettersGoToServer()
    {
        await Open();
        var prefSet = mDisplay.CurrentPrefSet;
        // Multi-func F7: "T10" sets tab list size 10 and "V" hides the VFR list. "S12" gives ILL
        // FNCT, and "Q1R" is passed on to the server, giving NOT CONNECTED.
        Key(Avalonia.Input.Key.F7);
        Enter("T10");
        Key(Avalonia.Input.Key.F7);
        Enter("V");
        Assert.Equal(10, prefSet.TabListSize);
        Assert.False(prefSet.IsListVisible(Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists.SystemListTypes.Vfr));

        Key(Avalonia.Input.Key.F7);
        Enter("S12");
        Assert.Equal("ILL FNCT", Input.Error);
        Key(Avalonia.Input.Key.Escape);
        Key(Avalonia.Input.Key.F7);
        Enter("Q1R");
        Assert.Equal("NOT CONNECTED", Input.Error);
        await sSessions.EndSession(false);
    }
}
