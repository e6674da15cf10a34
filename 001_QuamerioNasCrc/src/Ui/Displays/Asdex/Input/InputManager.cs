/*
 * Turns keyboard, mouse and slew (pick) input on the Asdex display into edits of one pending
 * AsdexCommand, and runs that command when a trigger it accepts arrives. SetCommand always
 * replaces the command with a fresh object. It also swaps the system response text, snapshots the
 * value the new command may change for undo, sets the cursor shape and clip, and publishes change
 * and redraw events on the display's event scope. The key, click and slew handlers record what was
 * picked on the command and then call ProcessCommand. ProcessCommand rechecks the trigger against
 * the command and dispatches by type to a Process method. That method validates the typed entries,
 * then either shows an error or changes local settings or calls the network hub, usually returning
 * to the previous command.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
using RequestFlightPlanCommand = Quamerio.Nas.Crc.Commands.RequestFlightPlan.Command;
using SendRadioMessageCommand = Quamerio.Nas.Crc.Commands.SendRadioMessage.Command;
using SetVoiceTypeCommand = Quamerio.Nas.Crc.Commands.SetVoiceType.Command;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;

public partial class InputManager : IInputManager, IClipsMouse, IDisposable
{
    /// <summary>
    /// Shared display state: settings, event scope and current pref set, runway configurations,
    /// facility id, and the trait area that the Define and Modify trait commands edit.
    /// </summary>
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly GeneralSettings mGeneralSettings;
    private readonly ICommandBus mCommandBus;
    private readonly IAsdexTrackRepository mTrackRepository;
    private readonly IAsdexTempDataRepository mTempDataRepository;
    private readonly IAsdexTempDataPresetRepository mPresetRepository;
    private readonly IDotCommandProcessor mDotCommandProcessor;
    private readonly INetworkClient mNetworkClient;
    private readonly ISessionManager mSessionManager;
    private readonly IAsdexAuralAlertManager mAuralAlertManager;
    private readonly IAsdexSafetyLogicConfigurationRepository mSafetyLogicConfigurationRepository;
    private readonly IAsdexWindowManager mWindowManager;
    /// <summary>
    /// Undo holder. Most accepted commands either record the prior value with SetStoredSetting, so
    /// F9 can restore it, or call ClearStoredSetting, so an older stored value is not undone by
    /// mistake.
    /// </summary>
    private readonly IAsdexUndoManager mUndoManager;
    private readonly IPrefSetManager mPrefSetManager;
    /// <summary>
    /// Clip rectangle in force before capturing began. It is filled by ??= so repeated CaptureMouse
    /// calls keep the first original. ReleaseMouse restores it and sets it back to null.
    /// </summary>
    private Rectangle? mPreviousMouseClipRect;
    /// <summary>
    /// Screen-space clip rectangle from the latest CaptureMouse. RestoreMouseCapture reapplies it
    /// while IsMouseClipped is set.
    /// </summary>
    private Rectangle mCurrentMouseClipRect;
    /// <summary>
    /// Cursor screen position saved when a Box capture starts. ResetMouse moves the cursor back
    /// there once and then clears it.
    /// </summary>
    private Point? mMouseClickLoc;
    /// <summary>
    /// Screen point the cursor is pinned to during a Box capture. HandleMouseMove measures each
    /// move from it and warps the cursor back to it.
    /// </summary>
    private Point mCursorBoxCenter;
    /// <summary>
    /// Tracks whether GCursor.Hide is in effect, so Hide and Show are issued only on a real change
    /// of state.
    /// </summary>
    private bool mCursorIsHidden;
    private bool mIsDisposed;
    /// <summary>
    /// DCB menu rectangle and button size from the latest DcbResized event. They are used for the
    /// Dcb, TempDataPresets and PrefSets captures and stay empty until the first event arrives.
    /// </summary>
    private Rectangle mDcbMenuBounds;
    private Size mDcbButtonSize;
    /// <summary>
    /// Active window center before the current map drag. It is filled on the first move and handed
    /// to the undo manager by the left click that ends the drag.
    /// </summary>
    private GeoPoint? mOriginalCenter;

    /// <summary>
    /// True for observers and whenever no server session is active. Commands that send to the hub
    /// check it first and answer NOT ALLOWED IN CURRENT STATE.
    /// </summary>
    public bool IsReadonly => mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive;

    /// <summary>
    /// Pending command. Only SetCommand assigns it, and it starts as None with no entries.
    /// </summary>
    public AsdexCommand Command { get; private set; } = new(AsdexCommandType.None);

    /// <summary>
    /// Upper-cased response text for the display. An empty string means nothing is shown.
    /// </summary>
    public string SystemResponse { get; private set; } = "";

    public bool IsMouseClipped { get; private set; }

    private AsdexDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// Scope id used for the EventBus registration and for every publish in this class.
    /// </summary>
    private int EventScope => DisplaySettings.EventScope;

    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

    private AsdexWindow ActiveWindow => mWindowManager.ActiveWindow;

    /// <summary>
    /// Re-read on each access, so every step works on whichever window is active at that moment.
    /// </summary>
    private AsdexWindowSettings ActiveWindowSettings => mWindowManager.ActiveWindow.Settings;

    private DisplayEngine MainEngine => mWindowManager.MainWindow.Engine;

    private AsdexConfiguration Configuration => mDisplayContext.Configuration;

    private string FacilityId => mDisplayContext.Facility.Id;

    public InputManager(
        AsdexDisplayContext displayContext,
        GeneralSettings generalSettings,
        ICommandBus commandBus,
        IAsdexTrackRepository trackRepository,
        IDotCommandProcessor dotCommandProcessor,
        INetworkClient networkClient,
        IAsdexTempDataRepository tempDataRepository,
        IAsdexTempDataPresetRepository presetRepository,
        ISessionManager sessionManager,
        IAsdexSafetyLogicConfigurationRepository safetyLogicConfigurationRepository,
        IAsdexAuralAlertManager auralAlertManager,
        IAsdexWindowManager windowManager,
        IAsdexUndoManager undoManager,
        IPrefSetManager prefSetManager)
    {
        mDisplayContext = displayContext;
        mGeneralSettings = generalSettings;
        mCommandBus = commandBus;
        mTrackRepository = trackRepository;
        mTempDataRepository = tempDataRepository;
        mPresetRepository = presetRepository;
        mDotCommandProcessor = dotCommandProcessor;
        mNetworkClient = networkClient;
        mSessionManager = sessionManager;
        mSafetyLogicConfigurationRepository = safetyLogicConfigurationRepository;
        mAuralAlertManager = auralAlertManager;
        mWindowManager = windowManager;
        mUndoManager = undoManager;
        mPrefSetManager = prefSetManager;
        // Registers this instance under EventScope. Dispose(true) is the only place it is
        // unregistered.
        EventBus.Register(this, EventScope);

        // A client that is not connected at construction gets the same fault-start text that a
        // Disconnecting event would show.
        if (!mNetworkClient.IsConnected)
        {
            ShowSystemResponse("CRITICAL FAULT START");
        }
    }

    public async Task HandleEvent(DisplayClicked evt)
    {
        // The location is kept even when the command does not process clicks, because reposition
        // and temp-text commands read SlewedLocation later.
        Command.SlewedLocation = evt.Location;
        if (Command.ProcessOnDisplaySlew)
        {
            // Runs only with fromDisplaySlew, so ProcessCommand rechecks ProcessOnDisplaySlew
            // before dispatching.
            await ProcessCommand(false, false, false, true);
        }
    }

    public void HandleEvent(DcbResized evt)
    {
        // Only caches the geometry; a capture already in force keeps its old rectangle until the
        // next SetCommand.
        mDcbMenuBounds = evt.CurrentMenuBounds;
        mDcbButtonSize = evt.ButtonSize;
    }

    public void HandleEvent(Events.ConnectionStateChanged evt)
    {
        // Disconnecting shows the fault-start text. Connected shows the fault-end text. Every
        // other state leaves the response unchanged.
        if (evt.ConnectionState == ConnectionState.Disconnecting)
        {
            ShowSystemResponse("CRITICAL FAULT START");
            return;
        }

        if (evt.ConnectionState == ConnectionState.Connected)
        {
            ShowSystemResponse("CRITICAL FAULT END");
        }
    }

    public async Task HandleIconSlew(ISelectableIcon selectableIcon, bool fromCoastList = false, bool isRightClick = false)
    {
        // The icon is stored first because GetSelectedTrack resolves the track from
        // Command.SelectedIcon.
        Command.SelectedIcon = selectableIcon;

        var track = GetSelectedTrack();

        // A right click on an editable track, with no command pending, opens the field editor
        // instead of processing anything.
        if (track != null && isRightClick && track.CanEditDbFields && Command.Type == AsdexCommandType.None)
        {
            // Seven entries in the order ProcessEditDbFields checks them: callsign, beacon,
            // category, aircraft type, Fix, scratchpad 1, scratchpad 2. The beacon is formatted to
            // four digits, e.g. 42 becomes 0042; a missing beacon becomes an empty entry.
            SetCommand(AsdexCommandType.EditDatablockFields, [track.Callsign, track.BeaconCode.HasValue ? $"{track.BeaconCode:0000}" : "", track.Category, track.AircraftType, track.Fix, track.Scratchpad1, track.Scratchpad2]);
            return;
        }

        // Other right clicks only update the selection. Left clicks process only when the command
        // takes icon slews, passing along whether the pick came from the coast list.
        if (!isRightClick)
        {
            if (Command.ProcessOnIconSlew)
            {
                await ProcessCommand(false, true, fromCoastList);
            }
        }
    }

    public async Task HandleTempDataSlew(ITempDataObject tempData)
    {
        // Same pattern as icon slews: record the temp data object, then process only if the
        // command accepts temp data slews.
        Command.SelectedTempData = tempData;
        if (Command.ProcessOnTempDataSlew)
        {
            await ProcessCommand(false, false, false, false, true);
        }
    }

    /// <summary>
    /// Fills entries instead of processing. DeletePrefSet gets the slewed id in entry 0.
    /// ModifyPrefSet gets the id in entry 0 and, when the manager has one, the title in entry 1.
    /// Other command types ignore the slew.
    /// </summary>
    public void HandlePrefSetSlew(string id)
    {
        if (Command.Type == AsdexCommandType.DeletePrefSet)
        {
            Command.SetEntry(0, id);
            return;
        }

        if (Command.Type == AsdexCommandType.ModifyPrefSet)
        {
            Command.SetEntry(0, id);
            var title = mPrefSetManager.GetTitle(id);
            if (title != null)
            {
                Command.SetEntry(1, title);
            }
        }
    }

    public async Task HandleTempDataPresetSlew(AsdexTempDataPresetDto tempDataPreset)
    {
        // The preset is kept on the command so ProcessDeleteTempDataPreset can use it when it runs
        // with fromTempDataPresetSlew.
        Command.SelectedTempDataPreset = tempDataPreset;
        if (Command.ProcessOnTempDataPresetSlew)
        {
            await ProcessCommand(false, false, false, false, false, true);
        }
    }

    public async Task HandleWindowSlew(AsdexWindow window)
    {
        // DeleteWindow reads SlewedWindow, so a window slew must come before that command is
        // processed.
        Command.SlewedWindow = window;
        if (Command.ProcessOnWindowSlew)
        {
            await ProcessCommand(false, false, false, false, false, false, true);
        }
    }

    public void HandlePreviewKeyDown(KeyEventArgs e)
    {
        // Arrow keys are left unhandled at the preview stage; every other key keeps whatever
        // Handled value it already had.
        if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
        {
            e.Handled = false;
        }
    }

    public async Task HandleKeyDown(KeyEventArgs e)
    {
        // CTRL Accelerators
        if (e.KeyModifiers == KeyModifiers.Control)
        {
            // Control accelerators only start commands from None. With a command pending they
            // return here, before the Escape, Enter and editing keys below.
            if (Command.Type != AsdexCommandType.None)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.F6:
                    // Ctrl+F6 recalls a flight plan, while plain F6 below toggles data blocks.
                    // fromAccelerator makes None the previous command.
                    SetCommand(AsdexCommandType.RecallFlightPlan, fromAccelerator: true);
                    break;
                case Key.F9:
                    SetCommand(AsdexCommandType.SetVoiceType, fromAccelerator: true);
                    break;
                case Key.Home:
                    // Ctrl+Home resets defaults, while plain Home below starts the CONTACTME dot
                    // command.
                    ResetDefaultsRequested();
                    break;
            }
        }

        // Checked on its own because the block above matches Control alone, not Control with
        // Shift.
        if (Command.Type == AsdexCommandType.None && e.Key == Key.C && e.KeyModifiers == (KeyModifiers.Control | KeyModifiers.Shift))
        {
            SetCommand(AsdexCommandType.CursorLocation);
            return;
        }

        // Regular Accelerators
        if (e.KeyModifiers != KeyModifiers.None)
        {
            // Any modifier still present ends handling here, including Control after its
            // accelerator switch. Everything below sees unmodified keys only.
            return;
        }

        // While an aural alert plays, F12 only silences it; F12 reaches TrackAlertInhibit only
        // when nothing is playing.
        if (mAuralAlertManager.IsPlaying && e.Key == Key.F12)
        {
            mAuralAlertManager.Stop();
            return;
        }

        // Unmodified F-keys start commands only from None. While a command is pending, only the
        // Tools+F8 and Prefs+F1 chains below apply.
        if (Command.Type == AsdexCommandType.None)
        {
            switch (e.Key)
            {
                case Key.F1:
                    SetCommand(AsdexCommandType.SetPrefSet, fromAccelerator: true);
                    break;

                case Key.F2:
                    SetCommand(AsdexCommandType.SetRunwayConfig, fromAccelerator: true);
                    break;

                case Key.F3:
                    SetCommand(AsdexCommandType.InitiateControl, fromAccelerator: true);
                    break;

                case Key.F4:
                    SetCommand(AsdexCommandType.SuspendTrack, fromAccelerator: true);
                    break;

                case Key.F5:
                    SetCommand(AsdexCommandType.TerminateTrack, fromAccelerator: true);
                    break;

                case Key.F6:
                    // Stores the old global flag for undo and flips it. It then sets every track's
                    // and temp text's override for this window to null, so the new global flag
                    // applies to all of them.
                    mUndoManager.SetStoredSetting(SettingType.ShowDataBlocks, ActiveWindowSettings.ShowDataBlocks);
                    ActiveWindowSettings.ShowDataBlocks = !ActiveWindowSettings.ShowDataBlocks;
                    mTrackRepository.GetAll().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id, null));
                    mTempDataRepository.GetAllText().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id, null));
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
                    break;

                case Key.F7:
                    SetCommand(AsdexCommandType.MultiCommand, fromAccelerator: true);
                    break;

                case Key.F8:
                    // The center is stored before the command starts. SetCommand then sets up the
                    // cursor capture that HandleMouseMove drags with.
                    mUndoManager.SetStoredSetting(SettingType.MapReposition, ActiveWindowSettings.Center);
                    SetCommand(AsdexCommandType.MapReposition, fromAccelerator: true);
                    break;

                case Key.F9:
                    HandleUndoRequested();
                    break;

                case Key.F10:
                    // Night mode is not undoable, so the stored setting is cleared first, and the
                    // key is marked handled.
                    mUndoManager.ClearStoredSetting();
                    e.Handled = true;
                    DisplaySettings.NightMode = !DisplaySettings.NightMode;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
                    break;

                case Key.F11:
                    // The window list includes the main window, so one entry is subtracted. E.g. 3
                    // entries means 2 inset windows are compared with the maximum.
                    if (CurrentPrefSet.Windows.Count - 1 >= AsdexDisplayContext.MAX_NUM_INSET_WINDOWS) // - 1 because the "main" window is also in the list
                    {
                        break;
                    }

                    SetCommand(AsdexCommandType.NewWindow, fromAccelerator: true);
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
                    break;

                case Key.F12:
                    SetCommand(AsdexCommandType.TrackAlertInhibit, fromAccelerator: true);
                    break;
            }
        }
        else if (Command.Type == AsdexCommandType.Tools && e.Key == Key.F8)
        {
            // From the Tools menu, F8 switches to the Tools variant of map reposition;
            // GetStoredSetting snapshots the center for it.
            SetCommand(AsdexCommandType.ToolsMapReposition);
        }
        else if (Command.Type == AsdexCommandType.Prefs && e.Key == Key.F1)
        {
            SetCommand(AsdexCommandType.SetPrefSet);
        }

        // These keys act on whichever command is current after the handling above, including one
        // an accelerator has just set.
        switch (e.Key)
        {
            case Key.Escape:
                // Escape first restores any value the command changed, using its StoredSetting,
                // then returns to the command type it came from.
                RevertSetting();
                SetCommand(Command.PreviousCommand);
                break;

            case Key.Back:
                // Backspace also reverts any stored value. The command decides through
                // HandleBackspace whether the key backs out to the previous command.
                RevertSetting();
                ClearSystemResponse();
                if (Command.HandleBackspace())
                {
                    SetCommand(Command.PreviousCommand);
                }
                break;

            case Key.Delete:
                ClearSystemResponse();
                Command.HandleDelete();
                break;

            case Key.Left or Key.Right or Key.Up or Key.Down:
                // The command handles arrow keys itself, and a redraw shows the result.
                Command.HandleArrow(e.Key);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
                break;

            case Key.Enter:
                // HandleEnter decides whether the entry is complete. Only then does ProcessCommand
                // run with fromEnter, and a redraw is requested either way.
                if (Command.HandleEnter())
                {
                    await ProcessCommand(true);
                }

                EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
                break;

            case Key.Home:
                if (Command.Type == AsdexCommandType.None)
                {
                    // Plain Home with no command opens a dot command prefilled with CONTACTME.
                    SetCommand(AsdexCommandType.DotCommand, ["CONTACTME"]);
                }
                break;
        }
    }

    public void HandleKeyPress(TextInputEventArgs e)
    {
        // The character is upper-cased before matching, so lowercase letters are accepted as
        // capitals.
        var input = char.ToUpper(e.KeyChar());
        // Characters outside letters, digits, space, period and slash are dropped before the
        // response is cleared.
        if (!CommandTypeRegex().IsMatch(input.ToString()))
        {
            return;
        }

        ClearSystemResponse();

        // With no command pending, the first character picks the command and is not passed on to
        // HandleTextEntry. E.g. 7 opens ChangeLeaderDirection with entry "7", / opens leader
        // lengths, . opens a dot command, and any other letter or space opens TagTarget seeded
        // with it.
        if (Command.Type == AsdexCommandType.None)
        {
            if (char.IsNumber(input))
            {
                SetCommand(AsdexCommandType.ChangeLeaderDirection, [input.ToString()]);
            }
            else if (input == '/')
            {
                SetCommand(AsdexCommandType.ChangeLeaderLengths);
            }
            else if (input == '.')
            {
                SetCommand(AsdexCommandType.DotCommand);
            }
            else
            {
                SetCommand(AsdexCommandType.TagTarget, [input.ToString()]);
            }

            return;
        }
        else if (Command.Type == AsdexCommandType.MultiCommand)
        {
            // As the first MultiCommand character, C and P switch straight to the coast or preview
            // reposition variant without entering the letter.
            if (string.IsNullOrEmpty(Command.FirstEntry))
            {
                switch (input)
                {
                    case 'C':
                        SetCommand(AsdexCommandType.MultiCoastReposition);
                        return;
                    case 'P':
                        SetCommand(AsdexCommandType.MultiPreviewReposition);
                        return;
                }
            }

            // After a V entry, a digit switches to MultiVolume seeded with that digit.
            if (Command.FirstEntry == "V" && char.IsDigit(input))
            {
                SetCommand(AsdexCommandType.MultiVolume, [input.ToString()]);
            }
        }

        // Characters not consumed above go to the current command's text entry. The key character
        // is read and upper-cased again here.
        Command.HandleTextEntry(char.ToUpper(e.KeyChar()));
    }

    public void HandleMouseDown(CRCMouseEventArgs e)
    {
        if (e.Button != MouseButton.Left)
        {
            return;
        }

        // During any map reposition type, a left click ends the drag.
        if (Command.Type.IsMapRpos())
        {
            // mOriginalCenter is set only if the mouse moved, so a click with no drag stores
            // nothing extra. It is cleared so the next drag starts fresh.
            if (mOriginalCenter != null)
            {
                mUndoManager.SetStoredSetting(SettingType.MapReposition, mOriginalCenter);
                mOriginalCenter = null;
            }

            SetCommand(Command.PreviousCommand);
        }
    }

    public void HandleMouseMove(CRCMouseEventArgs e)
    {
        // Only map reposition types drag. Events that report the pinned center itself are skipped.
        if (!Command.Type.IsMapRpos() || e.Location == mCursorBoxCenter)
        {
            return;
        }

        // Captured on the first move only, so undo restores the center from before the drag, not
        // an in-between one.
        mOriginalCenter ??= ActiveWindowSettings.Center;

        // The move is measured from the cursor's current screen position, not from the event
        // location.
        var drawCursorPos = GCursor.Position;

        GCursor.Position = mCursorBoxCenter;
        var current = ActiveWindow.Engine.GeoPointToPoint(ActiveWindowSettings.Center);
        var diffX = drawCursorPos.X - mCursorBoxCenter.X;
        var diffY = drawCursorPos.Y - mCursorBoxCenter.Y;

        // The center moves opposite to the cursor, in screen pixels. E.g. box center (100, 100)
        // with the cursor at (110, 95) gives a difference of (10, -5), so a center drawn at (400,
        // 300) moves to (390, 305).
        var newPoint = new Point(current.X - diffX, current.Y - diffY);
        ActiveWindow.Engine.SetCenter(ActiveWindowSettings, newPoint);
    }

    public void HandleMouseWheel(CRCMouseWheelEventArgs e)
    {
        // Scrolling down (negative Y delta) passes true to the command's wheel handler; a redraw
        // follows.
        Command.HandleMouseWheel(e.Delta.Y < 0);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
    }

    public void ShowSystemResponse(string response)
    {
        // Stored upper-cased, and each change requests a redraw.
        SystemResponse = response.ToUpper();
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
    }

    public void ClearSystemResponse()
    {
        ShowSystemResponse(string.Empty);
    }

    /// <summary>
    /// Shows a response while switching type, with no entries.
    /// </summary>
    public void SetCommand(AsdexCommandType newCommandType, string response) => SetCommand(newCommandType, null, response);

    /// <summary>
    /// Builds a new command instead of editing the current one, so every field not carried over
    /// below starts fresh.
    /// </summary>
    public void SetCommand(AsdexCommandType newCommandType, string[]? entries = null, string? response = null, bool fromAccelerator = false)
    {
        var oldCommand = Command;
        // A given response is shown; otherwise the old response is cleared.
        if (response != null)
        {
            ShowSystemResponse(response);
        }
        else
        {
            ClearSystemResponse();
        }

        // GetStoredSetting snapshots the value this type may change, which Escape and Backspace
        // use to revert it.
        Command = new AsdexCommand(newCommandType, GetStoredSetting(newCommandType), entries);

        // Types that transfer selection carry the icon, temp data and preset picked under the old
        // command, e.g. SaveTempDataPresetText needs the temp data picked before it.
        if (Command.TransferSelectedData)
        {
            Command.SelectedTempData = oldCommand.SelectedTempData;
            Command.SelectedIcon = oldCommand.SelectedIcon;
            Command.SelectedTempDataPreset = oldCommand.SelectedTempDataPreset;
        }

        // Commands started by an accelerator return to None when finished or cancelled.
        if (fromAccelerator)
        {
            Command.PreviousCommand = AsdexCommandType.None;
        }

        // UpdateCursor handles shape, visibility and the Point and Box pins; for other capture
        // types it releases the clip. CaptureCursor runs after it and applies the rectangle for
        // the new capture type.
        UpdateCursor();
        CaptureCursor();
        EventBus.Publish(this, new AsdexCommandChanged(oldCommand, Command), EventScope);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// Snapshot of the one value a command type may change, tagged with its setting type and the
    /// active window id. Types not listed get null, and RevertSetting then does nothing. Range and
    /// rotation are cast to int. Tools variants reuse the plain setting types. The trait area types
    /// read mDisplayContext.SelectedDbArea as soon as the command starts.
    /// </summary>
    private StoredSetting? GetStoredSetting(AsdexCommandType commandType)
    {
        return commandType switch
        {
            AsdexCommandType.Range => new StoredSetting(SettingType.Range, (int)ActiveWindowSettings.Range, ActiveWindow.Id),
            AsdexCommandType.MapReposition => new StoredSetting(SettingType.MapReposition, ActiveWindowSettings.Center, ActiveWindow.Id),
            AsdexCommandType.Rotate => new StoredSetting(SettingType.Rotation, (int)ActiveWindowSettings.Rotation, ActiveWindow.Id),
            AsdexCommandType.HoldBarsBrightness => new StoredSetting(SettingType.HoldBarsBrightness, ActiveWindowSettings.HoldBarsBrightness, ActiveWindow.Id),
            AsdexCommandType.MovementAreasBrightness => new StoredSetting(SettingType.MovementAreasBrightness, ActiveWindowSettings.MovementAreasBrightness, ActiveWindow.Id),
            AsdexCommandType.BackgroundBrightness => new StoredSetting(SettingType.BackgroundBrightness, ActiveWindowSettings.BackgroundBrightness, ActiveWindow.Id),
            AsdexCommandType.TrackBrightness => new StoredSetting(SettingType.TrackBrightness, ActiveWindowSettings.TrackBrightness, ActiveWindow.Id),
            AsdexCommandType.DataBlocksBrightness => new StoredSetting(SettingType.DataBlocksBrightness, ActiveWindowSettings.DataBlocksBrightness, ActiveWindow.Id),
            AsdexCommandType.ListsBrightness => new StoredSetting(SettingType.ListsBrightness, CurrentPrefSet.ListsBrightness, ActiveWindow.Id),
            AsdexCommandType.TempMapAreasBrightness => new StoredSetting(SettingType.TempMapAreasBrightness, ActiveWindowSettings.TempMapAreasBrightness, ActiveWindow.Id),
            AsdexCommandType.TempMapTextBrightness => new StoredSetting(SettingType.TempMapTextBrightness, ActiveWindowSettings.TempMapTextBrightness, ActiveWindow.Id),
            AsdexCommandType.DcbBrightness => new StoredSetting(SettingType.DcbBrightness, CurrentPrefSet.DcbBrightness, ActiveWindow.Id),
            AsdexCommandType.DataBlockCharSize => new StoredSetting(SettingType.DataBlockCharSize, ActiveWindowSettings.DataBlockCharSize, ActiveWindow.Id),
            AsdexCommandType.DcbCharSize => new StoredSetting(SettingType.DcbCharSize, CurrentPrefSet.DcbCharSize, ActiveWindow.Id),
            AsdexCommandType.CoastSuspendCharSize => new StoredSetting(SettingType.CoastSuspendCharSize, CurrentPrefSet.CoastSuspendCharSize, ActiveWindow.Id),
            AsdexCommandType.TempDataCharSize => new StoredSetting(SettingType.TempDataCharSize, ActiveWindowSettings.TempDataCharSize, ActiveWindow.Id),
            AsdexCommandType.PreviewAreaCharSize => new StoredSetting(SettingType.PreviewAreaCharSize, CurrentPrefSet.PreviewAreaCharSize, ActiveWindow.Id),
            AsdexCommandType.Volume => new StoredSetting(SettingType.Volume, DisplaySettings.Volume, ActiveWindow.Id),
            AsdexCommandType.ToolsRange => new StoredSetting(SettingType.Range, (int)ActiveWindowSettings.Range, ActiveWindow.Id),
            AsdexCommandType.ToolsMapReposition => new StoredSetting(SettingType.MapReposition, ActiveWindowSettings.Center, ActiveWindow.Id),
            AsdexCommandType.ToolsRotate => new StoredSetting(SettingType.Rotation, (int)ActiveWindowSettings.Rotation, ActiveWindow.Id),
            AsdexCommandType.History => new StoredSetting(SettingType.HistoryLength, ActiveWindowSettings.HistoryLength, ActiveWindow.Id),
            AsdexCommandType.VectorLength => new StoredSetting(SettingType.VectorLength, CurrentPrefSet.VectorLength, ActiveWindow.Id),
            AsdexCommandType.LeaderLength => new StoredSetting(SettingType.LeaderLength, ActiveWindowSettings.LeaderLength, ActiveWindow.Id),
            AsdexCommandType.DefineTraitAreaDbCharSize => new StoredSetting(SettingType.DbAreaDbCharSize, mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize, ActiveWindow.Id),
            AsdexCommandType.DefineTraitAreaDbBrightness => new StoredSetting(SettingType.DbAreaDbBrightness, mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness, ActiveWindow.Id),
            AsdexCommandType.DefineTraitAreaLeaderLength => new StoredSetting(SettingType.DbAreaLeaderLength, mDisplayContext.SelectedDbArea.Traits.LeaderLength, ActiveWindow.Id),
            AsdexCommandType.DefineTraitAreaLeaderDirection => new StoredSetting(SettingType.DbAreaLeaderDirection, mDisplayContext.SelectedDbArea.Traits.LeaderDirection, ActiveWindow.Id),
            AsdexCommandType.ModifyTraitAreaDbCharSize => new StoredSetting(SettingType.DbAreaDbCharSize, mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize, ActiveWindow.Id),
            AsdexCommandType.ModifyTraitAreaDbBrightness => new StoredSetting(SettingType.DbAreaDbBrightness, mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness, ActiveWindow.Id),
            AsdexCommandType.ModifyTraitAreaLeaderLength => new StoredSetting(SettingType.DbAreaLeaderLength, mDisplayContext.SelectedDbArea.Traits.LeaderLength, ActiveWindow.Id),
            AsdexCommandType.ModifyTraitAreaLeaderDirection => new StoredSetting(SettingType.DbAreaLeaderDirection, mDisplayContext.SelectedDbArea.Traits.LeaderDirection, ActiveWindow.Id),
            _ => null
        };
    }

    private void RevertSetting()
    {
        // Commands without a snapshot have nothing to revert.
        if (Command.StoredSetting == null)
        {
            return;
        }

        mUndoManager.RevertSetting(Command.StoredSetting);
    }

    /// <summary>
    /// Picks the clip rectangle, in main-engine client coordinates, from the command's capture
    /// type. CaptureMouse converts it to screen coordinates. Released, Point, Box and other types
    /// add no clip here.
    /// </summary>
    private void CaptureCursor()
    {
        var windowSize = mWindowManager.DisplaySize;
        var left = 0;
        var top = 0;
        var width = windowSize.Width;
        var height = windowSize.Height;

        switch (Command.MouseCapture)
        {
            case MouseCaptureType.Released:
                break;
            case MouseCaptureType.Dcb:
                CaptureMouse(mDcbMenuBounds);
                break;
            case MouseCaptureType.TempDataPresets:
                {
                    // Starts at the DCB menu's top left with the menu's height. E.g. a button
                    // width of 50 gives 50 × 12 + 1 + 38 = 639 pixels.
                    var dcbMenuSize = new Size((mDcbButtonSize.Width * 12) + 1 + 38, mDcbMenuBounds.Height);
                    CaptureMouse(new Rectangle(mDcbMenuBounds.Location, dcbMenuSize));
                    break;
                }
            case MouseCaptureType.PrefSets:
                {
                    // Same origin and height as the menu. E.g. a button width of 50 gives 50 × 9 +
                    // 30 = 480 pixels.
                    var dcbMenuSize = new Size((mDcbButtonSize.Width * 9) + 30, mDcbMenuBounds.Height);
                    CaptureMouse(new Rectangle(mDcbMenuBounds.Location, dcbMenuSize));
                    break;
                }
            case MouseCaptureType.ListPosition:
                // Shrinks the area by the list size, so a list placed at the cursor stays on the
                // display. E.g. a 1920-wide display and a 300-wide list allow x from 0 to 1620.
                width -= AsdexDisplayContext.LIST_REPOSITION_SIZE.Width;
                height -= AsdexDisplayContext.LIST_REPOSITION_SIZE.Height;
                // On a display narrower or shorter than the list, the size falls back to 1 instead
                // of going negative.
                if (mWindowManager.DisplaySize.Width < AsdexDisplayContext.LIST_REPOSITION_SIZE.Width)
                {
                    width = 1;
                }

                if (mWindowManager.DisplaySize.Height < AsdexDisplayContext.LIST_REPOSITION_SIZE.Height)
                {
                    height = 1;
                }

                CaptureMouse(new Rectangle(left, top, width, height));
                break;

            case MouseCaptureType.WindowPosition:
                // Same idea for moving a window. The area shrinks by the window's scaled bounds
                // plus 4 pixels in each direction.
                var bounds = ActiveWindowSettings.Bounds.GetBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
                width -= bounds.Width + 4;
                height -= bounds.Height + 4;
                CaptureMouse(new Rectangle(left, top, width, height));
                break;

            case MouseCaptureType.Screen:
                CaptureMouse(new Rectangle(left, top, width, height));
                break;
            case MouseCaptureType.ResizeWindow:
                // Leaves 4 pixels on each side. E.g. a 1920×1080 display gives the clip (4, 4,
                // 1912, 1072).
                width -= 8;
                height -= 8;
                CaptureMouse(new Rectangle(4, 4, width, height));
                break;
            case MouseCaptureType.Point:
            case MouseCaptureType.Box:
            default:
                break;
        }
    }

    private void UpdateCursor()
    {
        // The cursor is hidden before capture, and it is shown again at the end only for types
        // that are not Hidden.
        if (Command.CursorType == CursorTypeOverride.Hidden)
        {
            HideCursor();
        }

        switch (Command.MouseCapture)
        {
            case MouseCaptureType.Point:
                // A zero-size clip at the cursor's client point pins it in place.
                CaptureMouse(new Rectangle(MainEngine.PointToClient(GCursor.Position), new Size()));
                break;
            case MouseCaptureType.Box:
                // The click location is saved so ResetMouse can move the cursor back when the
                // command leaves the Box capture.
                mMouseClickLoc = GCursor.Position;
                CaptureMouse(new Rectangle(MainEngine.PointToClient(GCursor.Position), new Size()));
                // The cursor is then boxed to 100×100 client pixels and moved to the box center at
                // (50, 50), converted to screen. HandleMouseMove measures each move from that
                // point.
                mCursorBoxCenter = MainEngine.PointToScreen(new Point(50, 50));
                CaptureMouse(new Rectangle(0, 0, 100, 100));
                GCursor.Position = mCursorBoxCenter;
                break;
            default:
                // Any other capture type releases the clip and moves the cursor back to the saved
                // Box location, if there is one.
                ReleaseMouse();
                ResetMouse();
                break;
        }

        if (Command.CursorType != CursorTypeOverride.Hidden)
        {
            // Only the Move and Scope overrides map to a cursor type. A change is requested only
            // when it differs from the window manager's current cursor.
            CursorType? cursorType = null;
            switch (Command.CursorType)
            {
                case CursorTypeOverride.Move:
                    cursorType = CursorType.Move;
                    break;
                case CursorTypeOverride.Scope:
                    cursorType = CursorType.Scope;
                    break;
            }

            if (cursorType != null && mWindowManager.CurrentCursorType != cursorType)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(cursorType.Value), EventScope);
            }

            ShowCursor();
        }
    }

    private async Task ProcessCommand(bool fromEnter = false, bool fromIconSlew = false, bool fromCoastList = false, bool fromDisplaySlew = false, bool fromTempDataSlew = false, bool fromTempDataPresetSlew = false, bool fromWindowSlew = false)
    {
        // A suspended track under the selection is unsuspended first, on any trigger. That
        // consumes the trigger before the trigger checks and before the pending command runs.
        if (await ProcessUnsuspendTrack())
        {
            return;
        }

        // Each trigger flag is rechecked against the command's matching Process property, so a
        // trigger the command does not accept returns without effect.
        if (fromEnter && !Command.ProcessOnEnter)
        {
            return;
        }

        if (fromIconSlew && !Command.ProcessOnIconSlew)
        {
            return;
        }

        if (fromCoastList && !Command.ProcessOnCoastListSlew)
        {
            return;
        }

        if (fromDisplaySlew && !Command.ProcessOnDisplaySlew)
        {
            return;
        }

        if (fromTempDataSlew && !Command.ProcessOnTempDataSlew)
        {
            return;
        }

        if (fromTempDataPresetSlew && !Command.ProcessOnTempDataPresetSlew)
        {
            return;
        }

        if (fromWindowSlew && !Command.ProcessOnWindowSlew)
        {
            return;
        }

        // Command types without a case here, such as Tools, Prefs, CursorLocation and
        // TowerRunwayAssignments, do nothing when processed.
        switch (Command.Type)
        {
            case AsdexCommandType.None:
                // With no command, a processed slew toggles the data block of the picked track or
                // temp text.
                ProcessToggleDataBlock();
                break;

            case AsdexCommandType.EditDatablockFields:
                await ProcessEditDbFields();
                break;

            case AsdexCommandType.TagTarget:
                await ProcessTagTarget();
                break;

            case AsdexCommandType.ChangeLeaderDirection:
                ProcessChangeLeaderDirection(fromIconSlew, fromTempDataSlew);
                break;

            case AsdexCommandType.ChangeLeaderLengths:
                ProcessChangeLeaderLengths();
                break;

            case AsdexCommandType.DotCommand:
                await ProcessDotCommand();
                break;

            case AsdexCommandType.RecallFlightPlan:
                await ProcessRecallFlightPlan();
                break;

            case AsdexCommandType.SetVoiceType:
                await ProcessSetVoiceType();
                break;

            case AsdexCommandType.MultiCommand:
                ProcessMultiCommand(fromEnter, fromIconSlew);
                break;

            case AsdexCommandType.SetScratchpad1:
                await ProcessSetScratchpad(true);
                break;

            case AsdexCommandType.SetScratchpad2:
                await ProcessSetScratchpad(false);
                break;

            case AsdexCommandType.Range:
            case AsdexCommandType.ToolsRange:
                ProcessRange();
                break;

            case AsdexCommandType.Rotate:
            case AsdexCommandType.ToolsRotate:
                ProcessRotate();
                break;

            case AsdexCommandType.DeleteWindow:
                ProcessDeleteWindow();
                break;

            case AsdexCommandType.HoldBarsBrightness:
            case AsdexCommandType.MovementAreasBrightness:
            case AsdexCommandType.BackgroundBrightness:
            case AsdexCommandType.TrackBrightness:
            case AsdexCommandType.DataBlocksBrightness:
            case AsdexCommandType.ListsBrightness:
            case AsdexCommandType.TempMapAreasBrightness:
            case AsdexCommandType.TempMapTextBrightness:
            case AsdexCommandType.DcbBrightness:
                ProcessBrightness();
                break;

            case AsdexCommandType.DataBlockCharSize:
            case AsdexCommandType.DcbCharSize:
            case AsdexCommandType.CoastSuspendCharSize:
            case AsdexCommandType.TempDataCharSize:
            case AsdexCommandType.PreviewAreaCharSize:
                ProcessCharSize();
                break;

            case AsdexCommandType.SetRunwayConfig:
                ProcessSetRunwayConfig();
                break;

            case AsdexCommandType.AlertReposition:
                ProcessAlertReposition();
                break;

            case AsdexCommandType.TrackAlertInhibit:
                await ProcessTrackAlertInhibit();
                break;

            case AsdexCommandType.Volume:
            case AsdexCommandType.MultiVolume:
                ProcessSetVolume();
                break;

            case AsdexCommandType.History:
                ProcessHistory();
                break;

            case AsdexCommandType.PreviewReposition:
            case AsdexCommandType.MultiPreviewReposition:
                ProcessPreviewReposition();
                break;

            case AsdexCommandType.CoastReposition:
            case AsdexCommandType.ToolsCoastReposition:
            case AsdexCommandType.MultiCoastReposition:
                ProcessCoastReposition(fromEnter);
                break;

            case AsdexCommandType.CursorSpeed:
                ProcessCursorSpeed();
                break;

            case AsdexCommandType.VectorLength:
                ProcessVectorLength();
                break;

            case AsdexCommandType.SaveTempDataPreset:
                ProcessSaveTempDataPreset();
                break;

            case AsdexCommandType.SaveTempDataPresetText:
                await ProcessSaveTempDataPresetText();
                break;

            case AsdexCommandType.DeleteTempDataPreset:
                ProcessDeleteTempDataPreset(fromTempDataPresetSlew);
                break;

            case AsdexCommandType.ConfirmDeleteTempDataPreset:
                await ProcessConfirmDeleteTempDataPreset();
                break;

            case AsdexCommandType.DefineTempText:
                ProcessTempMapText();
                break;

            case AsdexCommandType.DefineTempTextLocation:
                await ProcessTempMapTextLocation();
                break;

            case AsdexCommandType.LeaderLength:
                // Shares the leader length handler, which writes the active window's LeaderLength.
                ProcessChangeLeaderLengths();
                break;

            case AsdexCommandType.DefineTraitAreaDbCharSize:
            case AsdexCommandType.ModifyTraitAreaDbCharSize:
                ProcessTraitAreaCharSize();
                break;

            case AsdexCommandType.DefineTraitAreaDbBrightness:
            case AsdexCommandType.ModifyTraitAreaDbBrightness:
                ProcessTraitAreaDbBrightness();
                break;

            case AsdexCommandType.DefineTraitAreaLeaderLength:
            case AsdexCommandType.ModifyTraitAreaLeaderLength:
                ProcessTraitAreaLeaderLength();
                break;

            case AsdexCommandType.DefineTraitAreaLeaderDirection:
            case AsdexCommandType.ModifyTraitAreaLeaderDirection:
                ProcessTraitAreaLeaderDirection();
                break;

            case AsdexCommandType.DeleteAllDbAreas:
                ProcessDeleteAllDbAreas();
                break;

            case AsdexCommandType.TerminateTrack:
                await ProcessTerminateTrack();
                break;

            case AsdexCommandType.InitiateControl:
                await ProcessInitiateControl();
                break;

            case AsdexCommandType.SuspendTrack:
                await ProcessSuspendTrack();
                break;

            case AsdexCommandType.SetOperatingInitials:
                ProcessSetOperatingInitials();
                break;

            case AsdexCommandType.SetPrefSet:
                ProcessSetPrefset();
                break;

            case AsdexCommandType.ChangePin:
                ProcessChangePin();
                break;

            case AsdexCommandType.SavePrefSet:
                ProcessSavePrefSet();
                break;

            case AsdexCommandType.ModifyPrefSet:
                ProcessModifyPrefSet();
                break;

            case AsdexCommandType.DeletePrefSet:
                ProcessDeletePrefSet();
                break;
        }
    }

    /// <summary>
    /// Toggles the data block of the picked object for the active window only. A track resolved
    /// from the icon is preferred; otherwise a selected TempText is used. Nothing else is affected,
    /// and the change is not undoable.
    /// </summary>
    private void ProcessToggleDataBlock()
    {
        HasDataBlock? obj = null;
        var selectedTrack = GetSelectedTrack();
        if (selectedTrack != null)
        {
            obj = selectedTrack;
        }
        else
        {
            if (Command.SelectedTempData is TempText selectedTempDataText)
            {
                obj = selectedTempDataText;
            }
        }

        if (obj == null)
        {
            return;
        }

        mUndoManager.ClearStoredSetting();
        var currentSetting = obj.GetShowDataBlock(ActiveWindowSettings.Id);
        // Without an override, the shown state is the window's global flag, or the opposite of
        // DataBlocksOff when the object has trait settings; the override becomes its opposite.
        // E.g. global on with DataBlocksOff true means hidden, so the override becomes true
        // (shown).
        if (currentSetting == null)
        {
            var globalSetting = ActiveWindowSettings.ShowDataBlocks;
            var dbTraits = obj.GetDbTraits(ActiveWindowSettings.Id);
            if (dbTraits != null)
            {
                globalSetting = !dbTraits.DataBlocksOff;
            }

            obj.SetShowDataBlock(ActiveWindowSettings.Id, !globalSetting);
        }
        else
        {
            // An existing override is simply inverted.
            obj.SetShowDataBlock(ActiveWindowSettings.Id, currentSetting == null ? null : !currentSetting);
        }

        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Returns true when it consumed the trigger: the selected track was suspended and was either
    /// unsuspended on the hub or refused as read-only. False lets ProcessCommand carry on with the
    /// pending command.
    /// </summary>
    private async Task<bool> ProcessUnsuspendTrack()
    {
        var selectedTrack = GetSelectedTrack();
        if (selectedTrack != null && selectedTrack.Status == AsdexTrackStatus.Suspended)
        {
            if (IsReadonly)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                return true;
            }

            mUndoManager.ClearStoredSetting();
            await mNetworkClient.Hub.UnsuspendAsdexTrack(FacilityId, selectedTrack.Id);
            SetCommand(Command.PreviousCommand);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Entries arrive in the order HandleIconSlew prefilled them. Every error keeps the command
    /// open, because ShowSystemResponse does not replace it, so the entries can be corrected. The
    /// method relies on the icon and track picked when the editor opened.
    /// </summary>
    private async Task ProcessEditDbFields()
    {
        var selectedTrack = GetSelectedTrack();
        var data = Command.Entries.ToList();
        // The callsign entry must match the icon's aircraft id. The one exception is a blank entry
        // on a track that has no callsign.
        if (data[0] != Command.SelectedIcon!.AircraftId)
        {
            if (!string.IsNullOrWhiteSpace(selectedTrack!.Callsign) || !string.IsNullOrWhiteSpace(data[0]))
            {
                ShowSystemResponse("INVALID ENTRY");
                return;
            }
        }

        // The beacon must be four octal digits or empty, e.g. 7700 passes and 7800 fails.
        if (!BeaconCodeRegex().IsMatch(data[1]))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        // Category is one letter or empty. Aircraft type is up to four letters or digits. Fix is
        // exactly three or empty. Each scratchpad is up to seven.
        if (!CategoryRegex().IsMatch(data[2]))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (!AircraftTypeRegex().IsMatch(data[3]))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (!FixRegex().IsMatch(data[4]))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (!ScratchpadRegex().IsMatch(data[5]))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (!ScratchpadRegex().IsMatch(data[6]))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (IsReadonly)
        {
            SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        // On success the seven entries are sent unchanged, and the display returns to no command.
        await mNetworkClient.Hub.EditAsdexDbFields(new EditAsdexDbFieldsDto(FacilityId, selectedTrack!.Id, data[0], data[1], data[2], data[3], data[4], data[5], data[6]));
        SetCommand(AsdexCommandType.None);
    }

    /// <summary>
    /// The entry is an id of up to eight characters, optionally followed by a second token A, as
    /// split by Tokenize. E.g. "ABC123 A" passes, while "ABC123 B" or three tokens give INVALID
    /// ENTRY.
    /// </summary>
    private async Task ProcessTagTarget()
    {
        if (Command.SelectedIcon == null)
        {
            SetCommand(Command.PreviousCommand, "NO SLEW");
            return;
        }

        var entryTokens = Command.FirstEntry.Tokenize();
        if (entryTokens.Length > 2)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (entryTokens.Length == 2 && entryTokens[1] != "A")
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (entryTokens[0].Length > 8)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        // An id that differs from the picked icon's aircraft id does nothing and leaves the
        // command open.
        if (Command.SelectedIcon.AircraftId != entryTokens[0])
        {
            return;
        }

        if (IsReadonly)
        {
            SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.TagAsdexTarget(FacilityId, Command.SelectedIcon.AircraftId);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Sets the active window's global leader length. Used by both ChangeLeaderLengths and
    /// LeaderLength. The old length is stored for undo.
    /// </summary>
    private void ProcessChangeLeaderLengths()
    {
        if (!int.TryParse(Command.FirstEntry, out var leaderLength))
        {
            SetCommand(Command.PreviousCommand, "INVALID LNG");
            return;
        }

        // Bounds are inclusive on both ends.
        if (leaderLength < AsdexDisplayContext.MIN_LEADER_LENGTH || leaderLength > AsdexDisplayContext.MAX_LEADER_LENGTH)
        {
            SetCommand(Command.PreviousCommand, "INVALID LNG");
            return;
        }

        mUndoManager.SetStoredSetting(SettingType.LeaderLength, ActiveWindowSettings.LeaderLength);
        ActiveWindowSettings.LeaderLength = leaderLength;
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Sets a leader direction from a typed digit. An icon slew with a resolved track changes that
    /// track's override. A temp-data slew on a TempText changes that text's override. Any other
    /// trigger changes the window default.
    /// </summary>
    private void ProcessChangeLeaderDirection(bool fromIconSlew, bool fromTempDataSlew)
    {
        if (!int.TryParse(Command.FirstEntry, out var input))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        // Accepts 1 to 9 except 5, e.g. 3 passes while 0 and 5 are rejected.
        if (input is < 1 or > 9 or 5)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        var leaderDirection = ParseLeaderDirection(input);

        // Direction changes are not undoable.
        mUndoManager.ClearStoredSetting();

        if (fromIconSlew)
        {
            var track = GetSelectedTrack();
            if (track != null)
            {
                track.SetLeaderDirection(ActiveWindowSettings.Id, leaderDirection);
                goto finished;
            }
        }

        if (fromTempDataSlew)
        {
            if (Command.SelectedTempData is TempText t)
            {
                t.SetLeaderDirection(ActiveWindowSettings.Id, leaderDirection);
                goto finished;
            }
        }

        // A new window default also clears every track and text override in this window, so all of
        // them follow the new default.
        ActiveWindowSettings.LeaderDirection = leaderDirection;
        mTrackRepository.GetAll().ToList().ForEach(t => t.SetLeaderDirection(ActiveWindowSettings.Id, null));
        mTempDataRepository.GetAllText().ToList().ForEach(t => t.SetLeaderDirection(ActiveWindowSettings.Id, null));

        finished:
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
        SetCommand(Command.PreviousCommand);
    }

    private LeaderDirection ParseLeaderDirection(int input)
    {
        // The digit is cast straight to the enum. The general setting InvertNumericKeypadAsdex
        // swaps it through Invert.
        var leaderDirection = (LeaderDirection)input;
        return mGeneralSettings.InvertNumericKeypadAsdex ? leaderDirection.Invert() : leaderDirection;
    }

    private async Task ProcessDotCommand()
    {
        // Takes the first line from ToLineStrings(false). When a target is picked, its aircraft id
        // is appended after a space, e.g. a line X becomes "X ABC123".
        var command = Command.ToLineStrings(false)[0];
        if (Command.SelectedIcon is AsdexTarget selectedTarget)
        {
            command = command + " " + selectedTarget.AircraftId;
        }

        mUndoManager.ClearStoredSetting();

        // Each result from the processor is sent as a radio message through the command bus.
        await mDotCommandProcessor.Process(command, result => mCommandBus.Handle(new SendRadioMessageCommand(result)), null);
        SetCommand(Command.PreviousCommand);
    }

    private async Task ProcessRecallFlightPlan()
    {
        // With no icon, the typed entry is requested as the flight plan id.
        if (Command.SelectedIcon == null)
        {
            await mCommandBus.Handle(new RequestFlightPlanCommand(Command.FirstEntry));
            SetCommand(Command.PreviousCommand);
            return;
        }

        // With an icon, the callsign of the resolved track is used. No track, or a track without a
        // callsign, gives NO STORED DATA.
        var selectedTrack = GetSelectedTrack();
        if (selectedTrack != null)
        {
            if (selectedTrack.Callsign != null)
            {
                await mCommandBus.Handle(new RequestFlightPlanCommand(selectedTrack.Callsign));
                SetCommand(Command.PreviousCommand);
            }
            else
            {
                SetCommand(Command.PreviousCommand, "NO STORED DATA");
            }
        }
        else
        {
            SetCommand(Command.PreviousCommand, "NO STORED DATA");
        }
    }

    private async Task ProcessSetVoiceType()
    {
        // The first token must be V, T or R, optionally after a slash. Its last character gives
        // the voice type, so "/T" and "T" both give T.
        var entryTokens = Command.FirstEntry.Tokenize();
        if (!VoiceTypeRegex().IsMatch(entryTokens[0]))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        var track = GetSelectedTrack();
        if (track != null)
        {
            if (track.Callsign != null)
            {
                await mCommandBus.Handle(new SetVoiceTypeCommand(track.Callsign, entryTokens[0][^1..].ToVoiceType()));
                SetCommand(Command.PreviousCommand);
            }
            else
            {
                SetCommand(Command.PreviousCommand, "NO STORED DATA");
            }
        }
        else
        {
            // Without a track, the callsign comes from a second token, e.g. "R ABC123", and a
            // missing one is INVALID ENTRY.
            if (IsReadonly)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                return;
            }

            if (entryTokens.Length < 2)
            {
                SetCommand(Command.PreviousCommand, "INVALID ENTRY");
                return;
            }

            mUndoManager.ClearStoredSetting();
            await mCommandBus.Handle(new SetVoiceTypeCommand(entryTokens[1], entryTokens[0][^1..].ToVoiceType()));
            SetCommand(Command.PreviousCommand);
        }
    }

    /// <summary>
    /// Accepts exactly one token. B, H and Y act only on an icon slew; TC and VT act only on Enter.
    /// A valid letter on the wrong trigger returns with the command still open, and any other token
    /// is INVALID ENTRY.
    /// </summary>
    private void ProcessMultiCommand(bool fromEnter, bool fromIconSlew)
    {
        var tokens = Command.FirstEntry.Tokenize();
        // The track is looked up only when an icon is picked.
        var selectedTrack = Command.SelectedIcon == null ? null : GetSelectedTrack();
        if (tokens.Length > 1)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        switch (tokens[0])
        {
            case "B":
                if (!fromIconSlew)
                {
                    return;
                }

                ProcessShowBeaconCode();
                break;

            case "H":
                if (!fromIconSlew)
                {
                    return;
                }

                // Scratchpad entry opens only for a track with a callsign; otherwise the
                // MultiCommand stays current.
                if (selectedTrack is { Callsign: not null })
                {
                    SetCommand(AsdexCommandType.SetScratchpad2);
                }

                break;

            case "Y":
                if (!fromIconSlew)
                {
                    return;
                }

                if (selectedTrack is { Callsign: not null })
                {
                    SetCommand(AsdexCommandType.SetScratchpad1);
                }

                break;

            case "TC":
                if (!fromEnter)
                {
                    return;
                }

                SetCommand(AsdexCommandType.TowerRunwayAssignments);
                break;

            case "VT":
                if (!fromEnter)
                {
                    return;
                }

                mUndoManager.ClearStoredSetting();
                // VT plays the test alert and leaves MultiCommand.
                mAuralAlertManager.Play([AsdexAuralAlert.TestMessage]);
                SetCommand(Command.PreviousCommand);
                break;

            default:
                SetCommand(Command.PreviousCommand, "INVALID ENTRY");
                break;
        }
    }

    private void ProcessShowBeaconCode()
    {
        var selectedTrack = GetSelectedTrack();
        if (selectedTrack != null)
        {
            mUndoManager.ClearStoredSetting();
            // Toggles a timed beacon display: the expiry is set to four seconds from now in UTC,
            // or cleared if one is already set.
            selectedTrack.ShowBeaconCodeUntil = selectedTrack.ShowBeaconCodeUntil == null
                ? DateTime.UtcNow.AddSeconds(4)
                : null;
            SetCommand(Command.PreviousCommand);
        }
    }

    /// <summary>
    /// Unlike most commands, every outcome returns to None. No track resolved simply ends the
    /// command.
    /// </summary>
    private async Task ProcessSetScratchpad(bool isScratchpad1)
    {
        var track = GetSelectedTrack();
        if (track != null)
        {
            // At most seven characters, e.g. eight gives INVALID ENTRY.
            if (Command.FirstEntry.Length > 7)
            {
                SetCommand(AsdexCommandType.None, "INVALID ENTRY");
                return;
            }

            if (IsReadonly)
            {
                SetCommand(AsdexCommandType.None, "NOT ALLOWED IN CURRENT STATE");
                return;
            }

            mUndoManager.ClearStoredSetting();
            var text = Command.FirstEntry;
            if (isScratchpad1)
            {
                // The command is reset before the hub call is awaited. The text goes in the slot
                // of the chosen scratchpad and null in the other.
                SetCommand(AsdexCommandType.None);
                await mNetworkClient.Hub.EditAsdexDbFields(track.ConstructDbFieldsDto(FacilityId, text, null));
            }
            else
            {
                SetCommand(AsdexCommandType.None);
                await mNetworkClient.Hub.EditAsdexDbFields(track.ConstructDbFieldsDto(FacilityId, null, text));
            }
        }
        else
        {
            SetCommand(AsdexCommandType.None);
        }
    }

    private void ProcessRange()
    {
        // The limits come from the Asdex display type's MinRange and MaxRange; anything unparsable
        // fails the same way.
        if (!int.TryParse(Command.FirstEntry, out var range)
            || range < DisplayType.Asdex.MinRange() || range > DisplayType.Asdex.MaxRange())
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        // The old range is stored as an int before the engine applies the new one.
        mUndoManager.SetStoredSetting(SettingType.Range, (int)ActiveWindowSettings.Range);
        ActiveWindow.Engine.SetRange(ActiveWindowSettings, range);
        SetCommand(Command.PreviousCommand);
    }

    private void ProcessRotate()
    {
        if (!int.TryParse(Command.FirstEntry, out var rotation))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        // Whole degrees from 0 to 359, e.g. 360 is rejected.
        if (rotation < 0 || rotation > 359)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        mUndoManager.SetStoredSetting(SettingType.Rotation, (int)ActiveWindow.Settings.Rotation);
        ActiveWindow.Engine.SetRotation(ActiveWindowSettings, rotation);
        SetCommand(Command.PreviousCommand);
    }

    private void ProcessDeleteWindow()
    {
        // The main window cannot be deleted and gives NO SLEW. SlewedWindow comes from the last
        // window slew.
        if (Command.SlewedWindow.IsMainWindow)
        {
            SetCommand(Command.PreviousCommand, "NO SLEW");
            return;
        }

        mUndoManager.ClearStoredSetting();
        mWindowManager.DeleteWindow(Command.SlewedWindow.Id);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Applies one validated level to the setting named by the command type, storing the old value
    /// for undo. Lists and DCB brightness live on the current pref set; the others belong to the
    /// active window.
    /// </summary>
    private void ProcessBrightness()
    {
        if (!int.TryParse(Command.FirstEntry, out var brightness))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (brightness is < AsdexDisplayContext.MIN_BRIGHTNESS or > AsdexDisplayContext.MAX_BRIGHTNESS)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        switch (Command.Type)
        {
            case AsdexCommandType.HoldBarsBrightness:
                mUndoManager.SetStoredSetting(SettingType.HoldBarsBrightness, ActiveWindowSettings.HoldBarsBrightness);
                ActiveWindowSettings.HoldBarsBrightness = brightness;
                break;
            case AsdexCommandType.MovementAreasBrightness:
                mUndoManager.SetStoredSetting(SettingType.MovementAreasBrightness, ActiveWindowSettings.MovementAreasBrightness);
                ActiveWindowSettings.MovementAreasBrightness = brightness;
                break;
            case AsdexCommandType.BackgroundBrightness:
                mUndoManager.SetStoredSetting(SettingType.BackgroundBrightness, ActiveWindowSettings.BackgroundBrightness);
                ActiveWindowSettings.BackgroundBrightness = brightness;
                break;
            case AsdexCommandType.TrackBrightness:
                mUndoManager.SetStoredSetting(SettingType.TrackBrightness, ActiveWindowSettings.TrackBrightness);
                ActiveWindowSettings.TrackBrightness = brightness;
                break;
            case AsdexCommandType.DataBlocksBrightness:
                mUndoManager.SetStoredSetting(SettingType.DataBlocksBrightness, ActiveWindowSettings.DataBlocksBrightness);
                ActiveWindowSettings.DataBlocksBrightness = brightness;
                break;
            case AsdexCommandType.ListsBrightness:
                mUndoManager.SetStoredSetting(SettingType.ListsBrightness, CurrentPrefSet.ListsBrightness);
                CurrentPrefSet.ListsBrightness = brightness;
                break;
            case AsdexCommandType.TempMapAreasBrightness:
                mUndoManager.SetStoredSetting(SettingType.TempMapAreasBrightness, ActiveWindowSettings.TempMapAreasBrightness);
                ActiveWindowSettings.TempMapAreasBrightness = brightness;
                break;
            case AsdexCommandType.TempMapTextBrightness:
                mUndoManager.SetStoredSetting(SettingType.TempMapTextBrightness, ActiveWindowSettings.TempMapTextBrightness);
                ActiveWindowSettings.TempMapTextBrightness = brightness;
                break;
            case AsdexCommandType.DcbBrightness:
                mUndoManager.SetStoredSetting(SettingType.DcbBrightness, CurrentPrefSet.DcbBrightness);
                CurrentPrefSet.DcbBrightness = brightness;
                break;
        }

        SetCommand(Command.PreviousCommand);
    }

    private void ProcessCharSize()
    {
        if (!int.TryParse(Command.FirstEntry, out var charSize))
        {
            SetCommand(Command.PreviousCommand, "INVALID SIZE");
            return;
        }

        // The DCB gets a tighter upper limit. Because && binds tighter than ||, MAX_DCB_CHAR_SIZE
        // applies only when the type is DcbCharSize.
        if (charSize is < AsdexDisplayContext.MIN_CHAR_SIZE or > AsdexDisplayContext.MAX_CHAR_SIZE || charSize > AsdexDisplayContext.MAX_DCB_CHAR_SIZE && Command.Type == AsdexCommandType.DcbCharSize)
        {
            SetCommand(Command.PreviousCommand, "INVALID SIZE");
            return;
        }

        switch (Command.Type)
        {
            case AsdexCommandType.DataBlockCharSize:
                mUndoManager.SetStoredSetting(SettingType.DataBlockCharSize, ActiveWindowSettings.DataBlockCharSize);
                ActiveWindowSettings.DataBlockCharSize = charSize;
                break;
            case AsdexCommandType.DcbCharSize:
                mUndoManager.SetStoredSetting(SettingType.DcbCharSize, CurrentPrefSet.DcbCharSize);
                CurrentPrefSet.DcbCharSize = charSize;
                break;
            case AsdexCommandType.CoastSuspendCharSize:
                mUndoManager.SetStoredSetting(SettingType.CoastSuspendCharSize, CurrentPrefSet.CoastSuspendCharSize);
                CurrentPrefSet.CoastSuspendCharSize = charSize;
                break;
            case AsdexCommandType.TempDataCharSize:
                mUndoManager.SetStoredSetting(SettingType.TempDataCharSize, ActiveWindowSettings.TempDataCharSize);
                ActiveWindowSettings.TempDataCharSize = charSize;
                break;
            case AsdexCommandType.PreviewAreaCharSize:
                mUndoManager.SetStoredSetting(SettingType.PreviewAreaCharSize, CurrentPrefSet.PreviewAreaCharSize);
                CurrentPrefSet.PreviewAreaCharSize = charSize;
                break;
        }

        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Numbers 1 to 60 are valid but must also exist in the configuration list. E.g. with three
    /// configurations, 2 selects index 1, 5 gives NO STORED DATA and 61 gives INVALID CONFIG.
    /// </summary>
    private void ProcessSetRunwayConfig()
    {
        if (!int.TryParse(Command.FirstEntry, out var configNumber))
        {
            SetCommand(Command.PreviousCommand, "INVALID CONFIG");
            return;
        }

        if (configNumber is < 1 or > 60)
        {
            SetCommand(Command.PreviousCommand, "INVALID CONFIG");
            return;
        }

        if (configNumber > Configuration.RunwayConfigurations.Count)
        {
            SetCommand(Command.PreviousCommand, "NO STORED DATA");
            return;
        }

        // The command is not closed here; SetRunwayConfigurationRequested closes it with its
        // response.
        SetRunwayConfigurationRequested(Configuration.RunwayConfigurations[configNumber - 1]);
    }

    private void ProcessAlertReposition()
    {
        mUndoManager.ClearStoredSetting();
        // The slewed screen point is turned into a location relative to the display size, using
        // the list size. The move is not undoable.
        CurrentPrefSet.AlertMessageLocation = new RelativeLocation(
            Command.SlewedLocation.ScreenLocation,
            AsdexDisplayContext.LIST_REPOSITION_SIZE,
            mWindowManager.DisplaySize);
        SetCommand(Command.PreviousCommand);
    }

    private async Task ProcessTrackAlertInhibit()
    {
        // Only targets can be inhibited; any other icon leaves the command open.
        if (Command.SelectedIcon is not AsdexTarget target)
        {
            return;
        }

        if (IsReadonly)
        {
            SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        // The local flag flips, and a redraw runs before the hub call is awaited.
        target.AlertsInhibited = !target.AlertsInhibited;
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
        await mNetworkClient.Hub.InhibitAsdexAlerts(FacilityId, target.AircraftId);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Volumes 1 to 99. Errors and success both return to None. The change event is published
    /// before the setting is saved, and the change is not undoable.
    /// </summary>
    private void ProcessSetVolume()
    {
        if (!int.TryParse(Command.FirstEntry, out var newVolume))
        {
            SetCommand(AsdexCommandType.None, "INVALID VOL");
            return;
        }

        if (newVolume is < 1 or > 99)
        {
            SetCommand(AsdexCommandType.None, "INVALID VOL");
            return;
        }

        mUndoManager.ClearStoredSetting();
        EventBus.Publish(this, new AsdexAlertVolumeChanged(newVolume), EventScope);
        DisplaySettings.Volume = newVolume;
        SetCommand(AsdexCommandType.None);
    }

    private void ProcessHistory()
    {
        if (!int.TryParse(Command.FirstEntry, out var length))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        // Inclusive bounds; the old length is stored for undo.
        if (length is < AsdexDisplayContext.MIN_HISTORY_LENGTH or > AsdexDisplayContext.MAX_HISTORY_LENGTH)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        mUndoManager.SetStoredSetting(SettingType.HistoryLength, ActiveWindowSettings.HistoryLength);
        ActiveWindowSettings.HistoryLength = length;
        SetCommand(Command.PreviousCommand);
    }

    private void ProcessCursorSpeed()
    {
        if (!int.TryParse(Command.FirstEntry, out var setting))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        // Only the entry 1 is accepted.
        if (setting != 1)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        SetCommand(Command.PreviousCommand);
    }

    private void ProcessPreviewReposition()
    {
        // The old preview location is stored, so undo can move the preview area back.
        mUndoManager.SetStoredSetting(SettingType.PreviewAreaLocation, CurrentPrefSet.PreviewAreaLocation);
        CurrentPrefSet.PreviewAreaLocation = new RelativeLocation(
            Command.SlewedLocation.ScreenLocation,
            AsdexDisplayContext.LIST_REPOSITION_SIZE,
            mWindowManager.DisplaySize);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Enter toggles whether the coast list is shown. A display slew moves the list to the slewed
    /// point instead. Both store the old value for undo.
    /// </summary>
    private void ProcessCoastReposition(bool fromEnter)
    {
        if (fromEnter)
        {
            mUndoManager.SetStoredSetting(SettingType.ShowCoastList, CurrentPrefSet.ShowCoastList);
            CurrentPrefSet.ShowCoastList = !CurrentPrefSet.ShowCoastList;
            EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
            SetCommand(Command.PreviousCommand);
        }
        else
        {
            mUndoManager.SetStoredSetting(SettingType.CoastListLocation, CurrentPrefSet.CoastListLocation);
            CurrentPrefSet.CoastListLocation = new RelativeLocation(
                Command.SlewedLocation.ScreenLocation,
                AsdexDisplayContext.LIST_REPOSITION_SIZE,
                mWindowManager.DisplaySize);
            SetCommand(Command.PreviousCommand);
        }
    }

    private void ProcessVectorLength()
    {
        if (!int.TryParse(Command.FirstEntry, out var length))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (length is < AsdexDisplayContext.MIN_VECTOR_LENGTH or > AsdexDisplayContext.MAX_VECTOR_LENGTH)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        mUndoManager.SetStoredSetting(SettingType.VectorLength, CurrentPrefSet.VectorLength);
        CurrentPrefSet.VectorLength = length;
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Finds the lowest free preset id starting at 1, rescanning the repository each step. E.g. ids
    /// 1, 2 and 4 in use give 3. The next command is prefilled with that number, or left empty if
    /// it exceeds MAX_NUM_TEMP_DATA_PRESETS.
    /// </summary>
    private void ProcessSaveTempDataPreset()
    {
        if (Command.SelectedTempData == null)
        {
            SetCommand(Command.PreviousCommand, "NO SLEW");
            return;
        }

        var newId = 1;
        while (mPresetRepository.GetAll().ToList().Exists(p => p.Id == newId))
        {
            newId++;
        }

        SetCommand(AsdexCommandType.SaveTempDataPresetText, [newId <= AsdexDisplayContext.MAX_NUM_TEMP_DATA_PRESETS ? $"{newId}" : ""]);
    }

    private async Task ProcessSaveTempDataPresetText()
    {
        // Entry 0 is the set number: 1 up to the maximum, and not already used. Errors here keep
        // the command open.
        if (!int.TryParse(Command.Entries.First(), out var setNumber) ||
            setNumber is < 1 or > AsdexDisplayContext.MAX_NUM_TEMP_DATA_PRESETS ||
            mPresetRepository.GetAll().ToList().Exists(p => p.Id == setNumber))
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        // Entry 1 is the label, from one to seven characters.
        if (Command.Entries.Skip(1).First().Length < 1 || Command.Entries.Skip(1).First().Length > 7)
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        // Temp data already saved in a preset is refused with its set number, e.g. preset 4 gives
        // "DATA IN SET 04".
        if (Command.SelectedTempData.PresetId is int existingPreset)
        {
            ShowSystemResponse("DATA IN SET " + $"{existingPreset}".PadLeft(2, '0'));
            return;
        }

        if (IsReadonly)
        {
            SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        var preset = new AsdexTempDataPresetDto(setNumber, Command.SelectedTempData.Id, Command.Entries.Skip(1).First(), true);
        var result = await mNetworkClient.Hub.SaveAsdexTempDataPreset(FacilityId, preset);
        // The hub result decides the response: a positive number means the data is already in that
        // set, -1 means the set is invalid, and anything else counts as saved, e.g. "SET 03
        // SAVED".
        if (result is > 0)
        {
            ShowSystemResponse("DATA IN SET " + $"{result}".PadLeft(2, '0'));
            return;
        }

        if (result == -1)
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        SetCommand(Command.PreviousCommand, "SET " + $"{setNumber}".PadLeft(2, '0') + " SAVED");
    }

    /// <summary>
    /// A preset slew must have picked a preset. A typed number must match an existing preset, which
    /// is then selected. Either way the confirmation command opens next.
    /// </summary>
    private void ProcessDeleteTempDataPreset(bool fromTempDataPresetSlew)
    {
        if (fromTempDataPresetSlew && Command.SelectedTempDataPreset == null)
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (!fromTempDataPresetSlew)
        {
            if (int.TryParse(Command.FirstEntry, out var number))
            {
                var preset = mPresetRepository.GetById(number);
                if (preset != null)
                {
                    Command.SelectedTempDataPreset = preset;
                    goto skip;
                }
            }

            ShowSystemResponse("INVALID SET");
            return;
        }

        skip:
        SetCommand(AsdexCommandType.ConfirmDeleteTempDataPreset);
    }

    /// <summary>
    /// Confirmation answers: 1 cancels and 2 deletes. Other numbers keep the prompt with INVALID
    /// ENTRY.
    /// </summary>
    private async Task ProcessConfirmDeleteTempDataPreset()
    {
        if (!int.TryParse(Command.FirstEntry, out var result))
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (result is < 1 or > 2)
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        if (result == 2)
        {
            if (IsReadonly)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                return;
            }

            mUndoManager.ClearStoredSetting();
            await mNetworkClient.Hub.DeleteAsdexTempDataPreset(FacilityId, Command.SelectedTempDataPreset!.Id);
        }
        else
        {
            SetCommand(Command.PreviousCommand);
            return;
        }

        // The deleted id is padded to two digits, e.g. 7 gives "07 DELETED".
        var presetId = Command.SelectedTempDataPreset.Id.ToString().PadLeft(2, '0');
        SetCommand(Command.PreviousCommand, $"{presetId} DELETED");
    }

    /// <summary>
    /// Two text lines of at most 16 characters each, and the first must not be empty. Both are
    /// passed to the location step.
    /// </summary>
    private void ProcessTempMapText()
    {
        if (Command.Entries.First().Length > 16 || Command.Entries.Skip(1).First().Length > 16)
        {
            ShowSystemResponse("ERROR: MAX LIMIT");
            return;
        }

        if (Command.Entries.First().Length == 0)
        {
            ShowSystemResponse("INVALID ENTRY");
            return;
        }

        SetCommand(AsdexCommandType.DefineTempTextLocation, Command.Entries.ToArray());
    }

    private async Task ProcessTempMapTextLocation()
    {
        // The text is placed at the slewed geographic point.
        var text = new TempText(Command.SlewedLocation.GeoLocation, Command.Entries.First(), Command.Entries.Skip(1).First());
        // The first trait area that has data blocks on and contains the point supplies the text's
        // traits for this window.
        foreach (var area in ActiveWindowSettings.DataBlockTraitAreas)
        {
            if (!area.Traits.DataBlocksOff && area.Area.Contains(text.Location))
            {
                text.SetDbTraits(ActiveWindowSettings.Id, area.Traits);
                break;
            }
        }

        if (IsReadonly)
        {
            SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.AddAsdexTempData(FacilityId, text.ToDto());
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Writes into the selected trait area, then publishes DbTraitAreaEdited so others can apply
    /// it. The change is not undoable.
    /// </summary>
    private void ProcessTraitAreaCharSize()
    {
        if (!int.TryParse(Command.FirstEntry, out var charSize))
        {
            SetCommand(Command.PreviousCommand, "INVALID SIZE");
            return;
        }

        if (charSize is < AsdexDisplayContext.MIN_CHAR_SIZE or > AsdexDisplayContext.MAX_CHAR_SIZE)
        {
            SetCommand(Command.PreviousCommand, "INVALID SIZE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize = charSize;
        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Same pattern for data block brightness, using the brightness bounds.
    /// </summary>
    private void ProcessTraitAreaDbBrightness()
    {
        if (!int.TryParse(Command.FirstEntry, out var brightness))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (brightness is < AsdexDisplayContext.MIN_BRIGHTNESS or > AsdexDisplayContext.MAX_BRIGHTNESS)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        mUndoManager.ClearStoredSetting();
        mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness = brightness;
        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Same pattern for leader length, using the leader length bounds.
    /// </summary>
    private void ProcessTraitAreaLeaderLength()
    {
        if (!int.TryParse(Command.FirstEntry, out var leaderLength))
        {
            SetCommand(Command.PreviousCommand, "INVALID LNG");
            return;
        }

        if (leaderLength is < AsdexDisplayContext.MIN_LEADER_LENGTH or > AsdexDisplayContext.MAX_LEADER_LENGTH)
        {
            SetCommand(Command.PreviousCommand, "INVALID LNG");
            return;
        }

        mUndoManager.ClearStoredSetting();
        mDisplayContext.SelectedDbArea.Traits.LeaderLength = leaderLength;
        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Same pattern for leader direction: digits 1 to 9 except 5, cast straight to the enum.
    /// </summary>
    private void ProcessTraitAreaLeaderDirection()
    {
        if (!int.TryParse(Command.FirstEntry, out var direction))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (direction is < 1 or > 9 or 5)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        mUndoManager.ClearStoredSetting();
        mDisplayContext.SelectedDbArea.Traits.LeaderDirection = (LeaderDirection)direction;
        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// 1 keeps the areas and 2 deletes them. DbAreasDeleted carries the areas and is published
    /// before the list is cleared.
    /// </summary>
    private void ProcessDeleteAllDbAreas()
    {
        if (!int.TryParse(Command.FirstEntry, out var correct))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (correct is < 1 or > 2)
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        if (correct == 2)
        {
            mUndoManager.ClearStoredSetting();
            EventBus.Publish(
                    this,
                    new DbAreasDeleted(
                        ActiveWindowSettings.DataBlockTraitAreas.Select(a => a.Area).ToArray()),
                    EventScope);
            ActiveWindowSettings.DataBlockTraitAreas.Clear();
        }

        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Without a resolved track, the typed entry is matched against coast list ids. Otherwise the
    /// picked track is terminated.
    /// </summary>
    private async Task ProcessTerminateTrack()
    {
        var selectedTrack = GetSelectedTrack();
        if (selectedTrack == null)
        {
            if (string.IsNullOrWhiteSpace(Command.FirstEntry))
            {
                SetCommand(Command.PreviousCommand, "INVALID ENTRY");
                return;
            }

            var track = mTrackRepository.GetAll().FirstOrDefault(t => t.CoastListId == Command.FirstEntry);
            if (track != null)
            {
                if (IsReadonly)
                {
                    SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                    return;
                }

                mUndoManager.ClearStoredSetting();
                await mNetworkClient.Hub.TerminateAsdexTrack(FacilityId, track.Id);
                SetCommand(Command.PreviousCommand);
            }
            else
            {
                SetCommand(Command.PreviousCommand, "NO STORED DATA");
            }
        }
        else
        {
            if (Command.SelectedIcon == null)
            {
                SetCommand(Command.PreviousCommand, "NO SLEW");
                return;
            }

            if (IsReadonly)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                return;
            }

            mUndoManager.ClearStoredSetting();
            await mNetworkClient.Hub.TerminateAsdexTrack(FacilityId, selectedTrack.Id);
            SetCommand(Command.PreviousCommand);
        }
    }

    /// <summary>
    /// The entry names a coast list track. A suspended one is unsuspended. Any other needs a picked
    /// target with the same aircraft id, which is then tagged.
    /// </summary>
    private async Task ProcessInitiateControl()
    {
        if (string.IsNullOrEmpty(Command.FirstEntry))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        var track = mTrackRepository.GetAll().FirstOrDefault(t => t.CoastListId == Command.FirstEntry);
        if (track == null)
        {
            SetCommand(Command.PreviousCommand, "NO STORED DATA");
            return;
        }

        if (track.Status == AsdexTrackStatus.Suspended)
        {
            if (IsReadonly)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                return;
            }

            mUndoManager.ClearStoredSetting();
            await mNetworkClient.Hub.UnsuspendAsdexTrack(FacilityId, track.Id);
            SetCommand(Command.PreviousCommand);
        }
        else
        {
            if (Command.SelectedIcon == null)
            {
                SetCommand(Command.PreviousCommand, "NO SLEW");
                return;
            }

            // A non-target icon, or a target that is not the named track, returns silently with
            // the command open.
            if (Command.SelectedIcon is not AsdexTarget target)
            {
                return;
            }

            if (target.AircraftId != track.AircraftId)
            {
                return;
            }

            if (IsReadonly)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                return;
            }

            mUndoManager.ClearStoredSetting();
            await mNetworkClient.Hub.TagAsdexTarget(FacilityId, target.AircraftId);
            SetCommand(Command.PreviousCommand);
        }
    }

    private async Task ProcessSuspendTrack()
    {
        // A picked target with no correlated track is ignored, and the command stays open.
        if (Command.SelectedIcon is AsdexTarget)
        {
            if (mTrackRepository.GetByCorrelatedAircraftId(Command.SelectedIcon.AircraftId) == null)
            {
                return;
            }
        }

        var track = GetSelectedTrack();
        if (track == null)
        {
            SetCommand(Command.PreviousCommand, "NO SLEW");
            return;
        }

        // Tracks already suspended or coasting are skipped silently.
        if (track.Status == AsdexTrackStatus.Suspended || track.Status.IsCoasting())
        {
            return;
        }

        // At most 26 tracks may be suspended at once.
        if (mTrackRepository.GetAll().Count(t => t.Status == AsdexTrackStatus.Suspended) >= 26)
        {
            SetCommand(Command.PreviousCommand, "NUM SUSP TRKS AT MAX");
            return;
        }

        if (IsReadonly)
        {
            SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.SuspendAsdexTrack(FacilityId, track.Id);
        SetCommand(Command.PreviousCommand);
    }

    private void ProcessSetOperatingInitials()
    {
        // Initials are two letters or three digits.
        if (!OiRegex().IsMatch(Command.FirstEntry))
        {
            SetCommand(Command.PreviousCommand, "INVALID ENTRY");
            return;
        }

        DisplaySettings.OperatingInitials = Command.FirstEntry;
        EventBus.Publish(this, AsdexOperatingInitialsUpdated.Instance, EventScope);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// An empty entry opens the Prefs menu. An entry shaped like initials only sets the initials.
    /// Anything else must parse as an existing pref set id, which sets the initials and loads the
    /// set. E.g. "12" with initials XY loads XY12.
    /// </summary>
    private void ProcessSetPrefset()
    {
        if (string.IsNullOrWhiteSpace(Command.FirstEntry))
        {
            SetCommand(AsdexCommandType.Prefs);
            return;
        }

        if (OiRegex().IsMatch(Command.FirstEntry))
        {
            DisplaySettings.OperatingInitials = Command.FirstEntry;
            EventBus.Publish(this, AsdexOperatingInitialsUpdated.Instance, EventScope);
            SetCommand(Command.PreviousCommand);
            return;
        }

        if (!TryParsePrefSetId(Command.FirstEntry, out var id, out var ois))
        {
            SetCommand(Command.PreviousCommand, "INVALID PREF");
            return;
        }

        if (!mPrefSetManager.DoesPrefSetExist(id))
        {
            SetCommand(Command.PreviousCommand, "INVALID PREF");
            return;
        }

        DisplaySettings.OperatingInitials = ois;
        mPrefSetManager.LoadById(id);
        SetCommand(Command.PreviousCommand);
    }

    /// <summary>
    /// Entries are initials, old PIN, new PIN and confirmation; each PIN is four digits. Errors
    /// restart the same command type with the response shown.
    /// </summary>
    private void ProcessChangePin()
    {
        var entries = Command.Entries.ToList();
        if (!OiRegex().IsMatch(entries[0]))
        {
            SetCommand(Command.Type, "INVALID ENTRY");
            return;
        }

        if (!entries.Skip(1).All(e => PinRegex().IsMatch(e)))
        {
            SetCommand(Command.Type, "INVALID ENTRY");
            return;
        }

        // The new PIN and its confirmation must match before the old PIN is checked.
        if (entries[2] != entries[3])
        {
            SetCommand(Command.Type, "INVALID ENTRY");
            return;
        }

        var ois = entries[0];
        if (!mPrefSetManager.PinIsValid(entries[1]))
        {
            SetCommand(Command.Type, "CANNOT PROCESS MESSAGE");
            return;
        }

        mPrefSetManager.SetPin(entries[2]);
        SetCommand(Command.PreviousCommand, ois + " PIN CHANGED");
    }

    /// <summary>
    /// Entries are set id, title of at most seven characters, and PIN. Errors keep the command
    /// open.
    /// </summary>
    private void ProcessSavePrefSet()
    {
        var entries = Command.Entries.ToList();
        if (!TryParsePrefSetId(entries[0], out var id, out _))
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (entries[1].Length > 7)
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (!mPrefSetManager.PinIsValid(entries[2]))
        {
            ShowSystemResponse("INVALID PIN");
            return;
        }

        mPrefSetManager.SaveCurrentAs(id, entries[1]);
        SetCommand(Command.PreviousCommand, entries[0] + " SAVED");
    }

    /// <summary>
    /// Same as saving, except the set must already exist.
    /// </summary>
    private void ProcessModifyPrefSet()
    {
        var entries = Command.Entries.ToList();
        if (!TryParsePrefSetId(entries[0], out var id, out _))
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (!mPrefSetManager.DoesPrefSetExist(id))
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (entries[1].Length > 7)
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (!mPrefSetManager.PinIsValid(entries[2]))
        {
            ShowSystemResponse("INVALID PIN");
            return;
        }

        mPrefSetManager.SaveCurrentAs(id, entries[1]);
        SetCommand(Command.PreviousCommand, entries[0] + " MODIFIED");
    }

    /// <summary>
    /// Entries are set id and PIN; the set must exist.
    /// </summary>
    private void ProcessDeletePrefSet()
    {
        var entries = Command.Entries.ToList();
        if (!TryParsePrefSetId(entries[0], out var id, out _))
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (!mPrefSetManager.DoesPrefSetExist(id))
        {
            ShowSystemResponse("INVALID SET");
            return;
        }

        if (!mPrefSetManager.PinIsValid(entries[1]))
        {
            ShowSystemResponse("INVALID PIN");
            return;
        }

        mPrefSetManager.Delete(id);
        SetCommand(Command.PreviousCommand, entries[0] + " DELETED");
    }

    /// <summary>
    /// Accepts optional initials (two letters or three digits) followed by a set number from 1 to
    /// 32. Missing initials come from the current settings. The result is the initials plus the
    /// number padded to two digits. E.g. "AB7" gives AB07, "5" with initials XY gives XY05, "1234"
    /// gives 12304, and "AB33" fails.
    /// </summary>
    private bool TryParsePrefSetId(string id, out string setId, out string operatingInitials)
    {
        setId = "";
        operatingInitials = "";
        var prefMatch = PrefRegex().Match(id);
        if (!prefMatch.Success)
        {
            return false;
        }

        if (prefMatch.Groups["ois"].Success)
        {
            operatingInitials = prefMatch.Groups["ois"].Value;
        }
        else
        {
            operatingInitials = DisplaySettings.OperatingInitials;
        }

        // Safe to parse, because the group holds only one or two digits.
        var num = int.Parse(prefMatch.Groups["set"].Value);
        if (num is < 1 or > 32)
        {
            return false;
        }

        setId = $"{operatingInitials}{num:D2}";
        return true;
    }

    /// <summary>
    /// async void, so callers cannot await the hub call. This request does not touch the stored
    /// undo setting.
    /// </summary>
    public async void ToggleTempDataPresetRequested(int presetId)
    {
        if (IsReadonly)
        {
            ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            return;
        }

        await mNetworkClient.Hub.ToggleAsdexTempDataPreset(FacilityId, presetId);
    }

    /// <summary>
    /// Sends the open or closed state of one runway as a safety logic update.
    /// </summary>
    public async void OpenCloseRunwayRequested(string runwayId, bool isClosed)
    {
        if (IsReadonly)
        {
            ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.UpdateAsdexSafetyLogicConfiguration(
            FacilityId,
            mSafetyLogicConfigurationRepository.GetOpenCloseRunwayDto(runwayId, isClosed));
    }

    /// <summary>
    /// Used both by the SetRunwayConfig command and directly. When that command is current it is
    /// closed with the response; otherwise only the response is shown, e.g. "&lt;name&gt;
    /// CONFIRMED".
    /// </summary>
    public async void SetRunwayConfigurationRequested(AsdexRunwayConfiguration configuration)
    {
        if (IsReadonly)
        {
            if (Command.Type == AsdexCommandType.SetRunwayConfig)
            {
                SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
            }
            else
            {
                ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            }

            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.UpdateAsdexSafetyLogicConfiguration(
            FacilityId,
            mSafetyLogicConfigurationRepository.GetSetRunwayConfigurationDto(configuration.Id));
        if (Command.Type == AsdexCommandType.SetRunwayConfig)
        {
            SetCommand(Command.PreviousCommand, $"{configuration.Name} CONFIRMED");
        }
        else
        {
            ShowSystemResponse($"{configuration.Name} CONFIRMED");
        }
    }

    /// <summary>
    /// Sends the arrival-alert inhibit state for one position as a safety logic update.
    /// </summary>
    public async void EnableInhibitArrivalAlertsRequested(string positionId, bool isInhibited)
    {
        if (IsReadonly)
        {
            ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.UpdateAsdexSafetyLogicConfiguration(
            FacilityId,
            mSafetyLogicConfigurationRepository.GetEnableInhibitArrivalAlertsDto(positionId, isInhibited));
    }

    /// <summary>
    /// Asks the hub to enable all alerts for the facility.
    /// </summary>
    public async void EnableAllAlertsRequested()
    {
        if (IsReadonly)
        {
            ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            return;
        }

        mUndoManager.ClearStoredSetting();
        await mNetworkClient.Hub.EnableAllAsdexAlerts(FacilityId);
    }

    public void ResetDefaultsRequested()
    {
        if (IsReadonly)
        {
            ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            return;
        }

        // Read-only sessions get the error text instead of a reset.
        mUndoManager.ResetDefaults();
    }

    public async void HandleUndoRequested()
    {
        if (IsReadonly)
        {
            ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
            return;
        }

        // Undo returns false when nothing was stored, which shows NOTHING TO UNDO.
        if (!await mUndoManager.Undo())
        {
            ShowSystemResponse("NOTHING TO UNDO");
        }
    }

    /// <summary>
    /// Bounds are in main-engine client coordinates. The clip in force before the first capture is
    /// kept until ReleaseMouse.
    /// </summary>
    public void CaptureMouse(Rectangle bounds)
    {
        mPreviousMouseClipRect ??= GCursor.Clip;
        mCurrentMouseClipRect = MainEngine.RectangleToScreen(bounds);
        GCursor.Clip = mCurrentMouseClipRect;
        IsMouseClipped = true;
    }

    /// <summary>
    /// The saved clip is restored only when one was saved. EndInputCapture is published even if
    /// nothing was clipped.
    /// </summary>
    public void ReleaseMouse()
    {
        if (IsMouseClipped)
        {
            if (mPreviousMouseClipRect != null)
            {
                GCursor.Clip = mPreviousMouseClipRect.Value;
                mPreviousMouseClipRect = null;
                IsMouseClipped = false;
            }
        }

        EventBus.Publish(this, EndInputCapture.Instance, EventScope);
    }

    public void ResetMouse()
    {
        // Moves the cursor back to where a Box capture began, only once.
        if (mMouseClickLoc != null)
        {
            GCursor.Position = mMouseClickLoc.Value;
            mMouseClickLoc = null;
        }
    }

    public void RestoreMouseCapture()
    {
        // Reapplies the latest clip while capture is still on.
        if (IsMouseClipped)
        {
            GCursor.Clip = mCurrentMouseClipRect;
        }
    }

    private void HideCursor()
    {
        if (mCursorIsHidden)
        {
            return;
        }

        mCursorIsHidden = true;
        GCursor.Hide();
    }

    private void ShowCursor()
    {
        if (!mCursorIsHidden)
        {
            return;
        }

        mCursorIsHidden = false;
        GCursor.Show();
    }

    /// <summary>
    /// An icon that is itself a track is returned directly. Any other icon yields the track
    /// correlated to its aircraft id, which may be null. No icon gives null.
    /// </summary>
    private AsdexTrack? GetSelectedTrack()
    {
        var track = Command.SelectedIcon as AsdexTrack;
        if (track != null)
        {
            return track;
        }

        if (Command.SelectedIcon != null)
        {
            var correlatedTrack = mTrackRepository.GetByCorrelatedAircraftId(Command.SelectedIcon.AircraftId);
            return correlatedTrack;
        }

        return null;
    }

    /// <summary>
    /// Unregisters from the EventBus only when disposing; the flag turns later calls into no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Not anchored, but only ever matched against one-character strings.
    /// </summary>
    [GeneratedRegex(@"[A-Z0-9 ./]")]
    private static partial Regex CommandTypeRegex();

    /// <summary>
    /// V, T or R, optionally after a slash, e.g. "/R".
    /// </summary>
    [GeneratedRegex(@"^/?(V|T|R)$")]
    private static partial Regex VoiceTypeRegex();

    [GeneratedRegex(@"^[A-Z\d]{0,7}$")]
    private static partial Regex ScratchpadRegex();

    /// <summary>
    /// Exactly three letters or digits, or empty.
    /// </summary>
    [GeneratedRegex(@"^[A-Z\d]{3}$|^$")]
    private static partial Regex FixRegex();

    [GeneratedRegex(@"^[A-Z\d]{0,4}$")]
    private static partial Regex AircraftTypeRegex();

    /// <summary>
    /// A single letter, or empty.
    /// </summary>
    [GeneratedRegex(@"^[A-Z]$|^$")]
    private static partial Regex CategoryRegex();

    /// <summary>
    /// Four octal digits or empty, e.g. 1200 passes and 1280 fails.
    /// </summary>
    [GeneratedRegex(@"^[0-7]{4}$|^$")]
    private static partial Regex BeaconCodeRegex();

    /// <summary>
    /// Exactly four digits.
    /// </summary>
    [GeneratedRegex(@"^\d{4}$")]
    private static partial Regex PinRegex();

    /// <summary>
    /// Optional initials group then a one- or two-digit set group. The group names are read by
    /// TryParsePrefSetId.
    /// </summary>
    [GeneratedRegex(@"^(?<ois>[A-Z]{2}|\d{3})?(?<set>\d{1,2})$")]
    private static partial Regex PrefRegex();

    /// <summary>
    /// Two letters or three digits, e.g. "AB" or "123".
    /// </summary>
    [GeneratedRegex(@"^[A-Z]{2}$|^\d{3}$")]
    private static partial Regex OiRegex();
}
