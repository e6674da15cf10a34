/*
 * Turns keyboard and mouse input on a STARS display into commands. A special key (a PC function
 * key, a Ctrl+function key, or a StarsHardwareKeyPressed event) starts a command and may publish a
 * DCB event. Typed characters build up ParameterString, and Enter or a click runs ExecuteCommand.
 * ExecuteCommand first offers the command to TryExecuteLocally, sends Implied text starting with
 * '.' through the alias parser to the dot-command processor, and sends everything else to the hub
 * through SendToServer. CurrentCommand, ParameterString, the display context's pending RBL anchor
 * and the held first minimum-separation track carry state between calls, so a two-slew command
 * spans two ExecuteCommand calls.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using Avalonia.Input;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

/// <summary>
/// The preview area's command entry: keys and typed text build a command, Enter or a slew (a click on
/// the scope or a track) completes it. Display commands (range, maps, leader length, pref sets,
/// range/bearing lines, minimum separation, list positions) are done here; the rest go to the hub.
/// </summary>
public partial class InputManager : IInputManager, IDisposable
{
    /// <summary>
    /// Limits both the slot number LoadPrefSet accepts (1 to 32) and how many saved sets
    /// SavePrefSetAs allows.
    /// </summary>
    private const int MAX_PREF_SETS = 32;

    /// <summary>
    /// PC keys standing in for the STARS keyboard's function keys; with Ctrl, its DCB keys.
    /// </summary>
    private static readonly Dictionary<Key, StarsSpecialKey> sFunctionKeys = new()
    {
        [Key.F2] = StarsSpecialKey.TrkRpos,
        [Key.F3] = StarsSpecialKey.InitCntl,
        [Key.F4] = StarsSpecialKey.TermCntl,
        [Key.F5] = StarsSpecialKey.HndOff,
        [Key.F6] = StarsSpecialKey.FltData,
        [Key.F7] = StarsSpecialKey.MultiFunc,
        [Key.F9] = StarsSpecialKey.F9,
        [Key.F11] = StarsSpecialKey.Ca,
        [Key.F12] = StarsSpecialKey.Min,
    };

    /// <summary>
    /// Used instead of sFunctionKeys while Ctrl is held, so the same key has two meanings: F2 alone
    /// gives TrkRpos, but Ctrl+F2 gives Maps.
    /// </summary>
    private static readonly Dictionary<Key, StarsSpecialKey> sDcbKeys = new()
    {
        [Key.F1] = StarsSpecialKey.Cntr,
        [Key.F2] = StarsSpecialKey.Maps,
        [Key.F3] = StarsSpecialKey.Range,
        [Key.F4] = StarsSpecialKey.Wx,
        [Key.F5] = StarsSpecialKey.Ldr,
        [Key.F6] = StarsSpecialKey.CharSize,
        [Key.F7] = StarsSpecialKey.Brite,
        [Key.F9] = StarsSpecialKey.RngRing,
        [Key.F10] = StarsSpecialKey.PrefSet,
        [Key.F11] = StarsSpecialKey.Shift,
    };

    /// <summary>
    /// Makes Dispose idempotent: a second call returns before unregistering again.
    /// </summary>
    private bool mIsDisposed;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly INetworkClient mNetworkClient;
    private readonly ITrackManager mTrackManager;
    private readonly IPrefSetManager mPrefSetManager;
    private readonly IShortTermConflictManager mShortTermConflictManager;
    private readonly IAudibleAlertManager mAudibleAlertManager;
    private readonly IAliasParser mAliasParser;
    private readonly IDotCommandProcessor mDotCommandProcessor;
    private readonly GeneralSettings mGeneralSettings;
    private readonly IVcsStarsKeyboardReader mKeyboardReader;
    /// <summary>
    /// The first track slewed for a minimum separation command, held across ExecuteCommand calls
    /// until the second slew arrives; it is reset whenever a special key starts a command.
    /// </summary>
    private Track? mMinSepFirstTrack;

    /// <summary>
    /// An empty string means no error. ShowError clears the readout area and SetReadoutAreaContent
    /// clears Error, so through these methods only one of the two holds content at a time.
    /// </summary>
    public string Error { get; private set; } = "";
    public string ParameterString { get; private set; } = "";
    /// <summary>
    /// Null means no command is in progress. Scope clicks are then ignored and ghost-track clicks
    /// toggle suppression, while typing or a track click starts an Implied command.
    /// </summary>
    public StarsCommandType? CurrentCommand { get; private set; }
    /// <summary>
    /// Holds one entry per readout line, because SetReadoutAreaContent splits its text on '\n'.
    /// </summary>
    public List<string> ReadoutArea { get; } = [];

    /// <summary>
    /// Read from the display context on every use rather than cached.
    /// </summary>
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    /// <summary>
    /// This scope is passed to every EventBus registration and publish in this class.
    /// </summary>
    private int EventScope => mDisplayContext.EventScope;

    public InputManager(StarsDisplayContext displayContext, INetworkClient networkClient, ITrackManager trackManager,
        IPrefSetManager prefSetManager, IShortTermConflictManager shortTermConflictManager,
        IAudibleAlertManager audibleAlertManager, IAliasParser aliasParser, IDotCommandProcessor dotCommandProcessor,
        GeneralSettings generalSettings, IVcsStarsKeyboardReader keyboardReader)
    {
        mDisplayContext = displayContext;
        mNetworkClient = networkClient;
        mTrackManager = trackManager;
        mPrefSetManager = prefSetManager;
        mShortTermConflictManager = shortTermConflictManager;
        mAudibleAlertManager = audibleAlertManager;
        mAliasParser = aliasParser;
        mDotCommandProcessor = dotCommandProcessor;
        mGeneralSettings = generalSettings;
        mKeyboardReader = keyboardReader;

        // Dispose unregisters this again.
        EventBus.Register(this, EventScope);
    }

    public void HandleEvent(StarsHardwareKeyPressed evt)
    {
        // Hardware keyboard keys count only while this display has keyboard focus; the display is
        // redrawn through the engine after each one.
        if (mDisplayContext.HasKeyboardFocus)
        {
            ProcessSpecialKey(evt.Key);
            mDisplayContext.Engine.UpdateDisplay();
        }
    }

    /// <summary>
    /// A DCB spinner finished by the mouse also ends the command its key started.
    /// </summary>
    public void HandleEvent(DcbFunctionCompleted evt)
    {
        // Clears only when the completed DCB function is the one behind the current command. For
        // example, a Range completion clears a Range command but leaves a Handoff entry alone.
        // Functions with no mapping give null, which never equals a non-null command.
        if (CurrentCommand is { } command && command == CommandOf(evt.Function))
        {
            ClearCommand();
        }
    }

    public void HandleKeyDown(KeyEventArgs e)
    {
        // Alt chords are ignored entirely.
        if (e.KeyModifiers.HasFlag(KeyModifiers.Alt))
        {
            return;
        }

        // Ctrl selects the DCB table; a key found in neither table falls through to the editing
        // keys below.
        var keys = e.KeyModifiers.HasFlag(KeyModifiers.Control) ? sDcbKeys : sFunctionKeys;
        if (keys.TryGetValue(e.Key, out var specialKey))
        {
            ProcessSpecialKey(specialKey);
            return;
        }

        switch (e.Key)
        {
            // Escape abandons the command and wipes both the error and the readout.
            case Key.Escape:
                ClearCommand();
                ClearFeedback();
                break;
            case Key.Back:
                ClearFeedback();
                // Deletes one character. With nothing left to delete, it drops only an Implied
                // command, so a command started by a key (e.g. RANGE) stays active with empty
                // parameters.
                if (ParameterString.Length > 0)
                {
                    ParameterString = ParameterString[..^1];
                }
                else if (CurrentCommand == StarsCommandType.Implied)
                {
                    CurrentCommand = null;
                }

                break;
            case Key.Enter:
                // Enter runs the command with no slew; ExecuteCommand reports its own failures
                // through ShowError.
                _ = ExecuteCommand(null, null);
                break;
        }
    }

    public void HandleKeyPress(TextInputEventArgs e)
    {
        // Upper-cases the character and keeps only printable ASCII (32 to 126), so control
        // characters and non-ASCII input never reach ParameterString.
        var c = char.ToUpperInvariant(e.KeyChar());
        if (c < 32 || c > 126)
        {
            return;
        }

        ClearFeedback();
        // Typing with no command in progress starts an Implied command; for example, typing '*'
        // begins a range/bearing line entry.
        CurrentCommand ??= StarsCommandType.Implied;
        ParameterString += c;
    }

    public void HandleKeyUp(KeyEventArgs e)
    {
    }

    public void HandleScopeClicked(GeoPoint location, CRCMouseEventArgs e)
    {
        // A scope click with no command in progress does nothing.
        if (CurrentCommand is null)
        {
            return;
        }

        // Uses the mouse position when the event has one, otherwise projects the geographic point.
        // The result is still null without an engine, and list placement rejects a null location.
        var screenLocation = e?.Location ?? mDisplayContext.Engine?.GeoPointToPoint(location);
        _ = ExecuteCommand(new ClickedItemLocation(location), screenLocation);
    }

    public void HandleTrackClicked(Track track, bool isMiddleClick, CRCMouseEventArgs e)
    {
        // A track click always runs something. With no command it becomes an Implied command with
        // empty parameters plus the track; TryExecuteLocally does not handle that case, so it goes
        // to the server.
        CurrentCommand ??= StarsCommandType.Implied;
        _ = ExecuteCommand(new ClickedItemTrack(track, isMiddleClick), null);
    }

    public void HandleGhostTrackClicked(GhostTrack track, CRCMouseEventArgs e)
    {
        if (CurrentCommand is null)
        {
            // With no command in progress, a ghost-track click toggles its suppression instead of
            // acting as a slew.
            track.IsSuppressed = !track.IsSuppressed;
            return;
        }

        _ = ExecuteCommand(new ClickedItemGhostTrack(track), null);
    }

    public void HandleGroundTargetClicked(GroundTarget target)
    {
    }

    public void ShowError(string error)
    {
        ReadoutArea.Clear();
        Error = error;
    }

    public void SetReadoutAreaContent(string content)
    {
        Error = "";
        ReadoutArea.Clear();
        // Each '\n' starts a new readout line.
        ReadoutArea.AddRange(content.Split('\n'));
    }

    public void StartCommand(StarsCommandType commandType)
    {
        ClearFeedback();
        CurrentCommand = commandType;
        // Typed parameters and any pending RBL anchor are dropped, so pressing a command key in
        // the middle of an entry starts over.
        ParameterString = "";
        mDisplayContext.PendingRblAnchor = null;
    }

    private void ProcessSpecialKey(StarsSpecialKey key)
    {
        // The DCB function to announce; Wx, Shift and the function-key commands have none.
        var dcbFunction = key switch
        {
            StarsSpecialKey.Cntr => DcbFunction.OffCenter,
            StarsSpecialKey.Maps => DcbFunction.Maps,
            StarsSpecialKey.Brite => DcbFunction.Brite,
            StarsSpecialKey.Ldr => DcbFunction.LeaderLength,
            StarsSpecialKey.CharSize => DcbFunction.CharSize,
            StarsSpecialKey.RngRing => DcbFunction.RangeRingSpacing,
            StarsSpecialKey.Range => DcbFunction.Range,
            StarsSpecialKey.PrefSet => DcbFunction.PrefSet,
            _ => DcbFunction.None,
        };
        // The command the key starts. Cntr, CharSize, Brite and Shift start none, so they leave
        // any command in progress untouched.
        var command = key switch
        {
            StarsSpecialKey.Maps => StarsCommandType.Maps,
            StarsSpecialKey.Wx => StarsCommandType.Weather,
            StarsSpecialKey.Ldr => StarsCommandType.LeaderLength,
            StarsSpecialKey.RngRing => StarsCommandType.RangeRingSpacing,
            StarsSpecialKey.Range => StarsCommandType.Range,
            StarsSpecialKey.PrefSet => StarsCommandType.PrefSet,
            StarsSpecialKey.InitCntl => StarsCommandType.InitiateControl,
            StarsSpecialKey.TrkRpos => StarsCommandType.TrackReposition,
            StarsSpecialKey.TermCntl => StarsCommandType.TerminateControl,
            StarsSpecialKey.HndOff => StarsCommandType.Handoff,
            StarsSpecialKey.FltData => StarsCommandType.FlightData,
            StarsSpecialKey.MultiFunc => StarsCommandType.MultiFunc,
            StarsSpecialKey.F9 => StarsCommandType.VfrPlan,
            StarsSpecialKey.Ca => StarsCommandType.ConflictAlert,
            StarsSpecialKey.Min => StarsCommandType.MinimumSeparation,
            _ => (StarsCommandType?)null,
        };

        if (command is not null)
        {
            StartCommand(command.Value);
            // A new command key drops any half-made minimum separation pair, even when the key is
            // Min again.
            mMinSepFirstTrack = null;
        }

        // Shift has no DCB function of its own, so it needs its own event; every other key with a
        // function publishes DcbFunctionInitiated.
        if (key == StarsSpecialKey.Shift)
        {
            EventBus.Publish(this, DcbShifted.Instance, EventScope);
        }
        else if (dcbFunction != DcbFunction.None)
        {
            EventBus.Publish(this, new DcbFunctionInitiated(dcbFunction), EventScope);
        }
    }

    /// <summary>
    /// The reverse of the DCB mapping in ProcessSpecialKey, limited to functions that have a
    /// command here; OffCenter, Brite and CharSize give null.
    /// </summary>
    private static StarsCommandType? CommandOf(DcbFunction function) => function switch
    {
        DcbFunction.Range => StarsCommandType.Range,
        DcbFunction.RangeRingSpacing => StarsCommandType.RangeRingSpacing,
        DcbFunction.LeaderLength => StarsCommandType.LeaderLength,
        DcbFunction.Maps => StarsCommandType.Maps,
        DcbFunction.PrefSet => StarsCommandType.PrefSet,
        _ => null,
    };

    /// <summary>
    /// Runs the current command with what was slewed (nothing for Enter). A rejected command shows its
    /// error and stays in the preview area to be corrected; a done one is cleared.
    /// </summary>
    private async Task ExecuteCommand(IClickedItem? clicked, Point? screenLocation)
    {
        // With no command in progress, Enter and slews do nothing.
        if (CurrentCommand is not { } command)
        {
            return;
        }

        // A trimmed copy is used; a local rejection leaves ParameterString as typed, so it can be
        // corrected.
        var parameters = ParameterString.Trim();
        try
        {
            // Old feedback is cleared before the command runs, so a readout the command sets (e.g.
            // PREF SET SAVED) survives.
            ClearFeedback();
            if (!TryExecuteLocally(command, parameters, clicked, screenLocation))
            {
                if (command == StarsCommandType.Implied && parameters.StartsWith('.'))
                {
                    // The dot command is cleared before awaiting, so if it fails the error shows
                    // with the command already gone from the preview area.
                    ClearCommand();
                    await ProcessDotCommand(parameters, clicked);
                }
                else
                {
                    await SendToServer(command, parameters, clicked);
                }
            }
        }
        catch (StarsException ex)
        {
            // A StarsException is an expected rejection: it is logged at Information, and its
            // DisplayMessage is shown in preference to Message when non-empty.
            Log.Information("STARS command {Command} {Parameters} rejected: {Message}", command, parameters, ex.Message);
            ShowError(string.IsNullOrEmpty(ex.DisplayMessage) ? ex.Message : ex.DisplayMessage);
        }
        catch (Exception ex)
        {
            // Any other exception is logged with its stack and shown only as FAIL.
            Log.Warning(ex, "STARS command {Command} failed", command);
            ShowError("FAIL");
        }

        // The engine may be null, in which case no redraw happens.
        mDisplayContext.Engine?.UpdateDisplay();
    }

    /// <summary>
    /// Does the command if it belongs to this display; false hands it to the server.
    /// </summary>
    private bool TryExecuteLocally(StarsCommandType command, string parameters, IClickedItem? clicked, Point? screenLocation)
    {
        // Cases that return true manage the command themselves; cases that break reach
        // ClearCommand below. An exception from any case skips the clear, leaving the command in
        // place for correction.
        switch (command)
        {
            // Enter on an empty Implied command just clears it.
            case StarsCommandType.Implied when parameters == "" && clicked is null:
                ClearCommand();
                return true;
            // The text after the star goes on: '**' passes '*', and '*3' passes '3'.
            case StarsCommandType.Implied when parameters.StartsWith('*'):
                ProcessRangeBearingLine(parameters[1..], clicked);
                return true;
            case StarsCommandType.CompletePendingRbl:
                CompleteRangeBearingLine(clicked);
                return true;
            case StarsCommandType.Range:
                SetRange(parameters);
                break;
            case StarsCommandType.RangeRingSpacing:
                SetRangeRingSpacing(parameters, clicked);
                break;
            case StarsCommandType.LeaderLength:
                SetLeaderLength(parameters);
                break;
            case StarsCommandType.Maps:
                ToggleMaps(parameters);
                break;
            case StarsCommandType.PrefSet:
                LoadPrefSet(parameters);
                break;
            case StarsCommandType.SavePrefSetAs:
                SavePrefSetAs(parameters);
                break;
            case StarsCommandType.MinimumSeparation:
                // False means the first track is now held; return without clearing, so the command
                // stays active for the second slew.
                if (!SelectMinimumSeparation(clicked))
                {
                    return true;
                }

                break;
            // Only a track slew with no typed text acknowledges here; otherwise the guard fails,
            // the default case applies, and the command goes to the server.
            case StarsCommandType.ConflictAlert when clicked is ClickedItemTrack { Track: var track } && parameters == "":
                mShortTermConflictManager.AcknowledgeConflicts(track);
                // Re-evaluates the alert sound now that this track's conflicts are acknowledged.
                mAudibleAlertManager.SoundOrSilenceAlert();
                break;
            // Only MULTI FUNC text matching the list pattern is handled locally; any other MULTI
            // FUNC text goes to the server.
            case StarsCommandType.MultiFunc when TryPositionSystemList(parameters, screenLocation, clicked):
                break;
            default:
                return false;
        }

        ClearCommand();
        return true;
    }

    private void SetRange(string parameters)
    {
        // Fractions pass (e.g. '12.5' sets 12.5), while '0' or '300' throws before anything
        // changes.
        var range = ParseNumber(parameters);
        if (range < 1 || range > 256)
        {
            throw new StarsRangeLimitException($"Range {range} is outside 1 to 256.");
        }

        mDisplayContext.SetRange(range);
        // Tells DCB listeners the range entry is done.
        EventBus.Publish(this, new DcbFunctionCompleted(DcbFunction.Range), EventScope);
    }

    /// <summary>
    /// A number sets the ring spacing; a slew with no number moves the ring centre to the slewed point.
    /// </summary>
    private void SetRangeRingSpacing(string parameters, IClickedItem? clicked)
    {
        // A ghost-track slew is not a centre. With no digits it reaches the number branch, where
        // ParseNumber("") throws a format error; Enter with nothing typed does the same.
        if (parameters == "" && clicked is not null and not ClickedItemGhostTrack)
        {
            CurrentPrefSet.RangeRingCenter = clicked.Location;
            CurrentPrefSet.RangeRingsOffCenter = true;
        }
        else
        {
            var spacing = ParseNumber(parameters);
            // Only these exact values pass: 5 or 5.0 is accepted, 2.5 is rejected.
            if (spacing is not (2 or 5 or 10 or 20))
            {
                throw new StarsIllegalValueException($"Range ring spacing {spacing} is not 2, 5, 10 or 20.");
            }

            CurrentPrefSet.RangeRingSpacing = (int)spacing;
        }

        EventBus.Publish(this, RangeRingsChanged.Instance, EventScope);
        EventBus.Publish(this, new DcbFunctionCompleted(DcbFunction.RangeRingSpacing), EventScope);
    }

    private void SetLeaderLength(string parameters)
    {
        var length = ParseNumber(parameters);
        // Whole numbers 0 to 7 only; '3.5' fails the floor check.
        if (length is < 0 or > 7 || length != Math.Floor(length))
        {
            throw new StarsIllegalValueException($"Leader length {length} is not 0 to 7.");
        }

        CurrentPrefSet.LeaderLength = (int)length;
        EventBus.Publish(this, LeaderSettingsChanged.Instance, EventScope);
        EventBus.Publish(this, new DcbFunctionCompleted(DcbFunction.LeaderLength), EventScope);
    }

    /// <summary>
    /// Each number toggles that map of the active map group; every number is checked before any changes.
    /// </summary>
    private void ToggleMaps(string parameters)
    {
        var tokens = parameters.Tokenize();
        if (tokens.Length == 0)
        {
            throw new StarsFormatException("Map number expected.");
        }

        // Ids are collected first, so a bad token anywhere leaves every map unchanged; for
        // example, '1 2 X' toggles nothing.
        var ids = new List<int>();
        foreach (var token in tokens)
        {
            if (!int.TryParse(token, out var id))
            {
                throw new StarsFormatException($"{token} is not a map number.");
            }

            // The id must be both a loaded video map and a member of the active map group.
            if (!mDisplayContext.VideoMaps.ContainsKey(id) || !mDisplayContext.ActiveMapGroup.MapIds.Contains(id))
            {
                throw new StarsIllegalMapException($"Map {id} is not in the active map group.");
            }

            ids.Add(id);
        }

        foreach (var id in ids)
        {
            // Remove returns false when the map was not selected, and it is added instead. A
            // number given twice toggles twice and ends where it started.
            if (!CurrentPrefSet.SelectedVideoMapIds.Remove(id))
            {
                CurrentPrefSet.SelectedVideoMapIds.Add(id);
            }
        }

        EventBus.Publish(this, SelectedVideoMapsChanged.Instance, EventScope);
        EventBus.Publish(this, new DcbFunctionCompleted(DcbFunction.Maps), EventScope);
    }

    /// <summary>
    /// A number loads the pref set in that slot (1 = first), anything else the set of that name.
    /// </summary>
    private void LoadPrefSet(string parameters)
    {
        if (parameters == "")
        {
            throw new StarsFormatException("Pref set number or name expected.");
        }

        // Stores the current set's state before any load is attempted.
        mPrefSetManager.StoreCurrent();
        // Integers are slots, so '1' loads index 0 and '32' index 31. Other text, such as
        // 'ARRIVE', is looked up as a name.
        if (int.TryParse(parameters, out var slot))
        {
            if (slot < 1 || slot > MAX_PREF_SETS)
            {
                throw new StarsIllegalPrefSetException();
            }

            mPrefSetManager.LoadByIndex(slot - 1);
        }
        else
        {
            mPrefSetManager.LoadByName(parameters);
        }

        EventBus.Publish(this, new DcbFunctionCompleted(DcbFunction.PrefSet), EventScope);
    }

    private void SavePrefSetAs(string name)
    {
        // The typed text is already upper-case, so the pattern only has to allow A to Z and
        // digits.
        if (!PrefSetNameRegex().IsMatch(name))
        {
            throw new StarsFormatException("A pref set name is 1 to 8 letters or digits.");
        }

        if (mPrefSetManager.PrefSetExistsByName(name))
        {
            throw new StarsIllegalParameterException($"A pref set named {name} already exists.");
        }

        // All saved sets are loaded just to count them; with 32 already saved, the save is
        // refused.
        if (mPrefSetManager.LoadAll().Count >= MAX_PREF_SETS)
        {
            throw new StarsCapacityException("No pref set slots are free.");
        }

        mPrefSetManager.SaveCurrentAs(name);
        // This readout survives because ExecuteCommand cleared feedback before running the
        // command.
        SetReadoutAreaContent("PREF SET SAVED");
    }

    /// <summary>
    /// The first track slewed is held; the second shows the pair's minimum separation. Enter with
    /// nothing slewed removes it. Returns false while waiting for the second track.
    /// </summary>
    private bool SelectMinimumSeparation(IClickedItem? clicked)
    {
        if (clicked is null)
        {
            // Enter with nothing slewed removes the displayed pair and forgets any held first
            // track.
            mTrackManager.ClearMinimumSeparationTracks();
            mMinSepFirstTrack = null;
            return true;
        }

        if (clicked is not ClickedItemTrack { Track: var track })
        {
            // Scope points and ghost tracks are rejected, and an already held first track stays
            // held.
            throw new StarsIllegalTrackException("Minimum separation needs two tracks.");
        }

        if (mMinSepFirstTrack is null)
        {
            mMinSepFirstTrack = track;
            return false;
        }

        // Tracks are compared by Id, so clicking the same track twice is rejected while it stays
        // held as the first.
        if (mMinSepFirstTrack.Id == track.Id)
        {
            throw new StarsIllegalTrackException("Minimum separation needs two different tracks.");
        }

        mTrackManager.SetMinimumSeparationTracks(mMinSepFirstTrack, track);
        mMinSepFirstTrack = null;
        return true;
    }

    /// <summary>
    /// "*" and a slew anchors a range/bearing line whose other end is the next slew; "*n" removes
    /// line n, "**" all of them.
    /// </summary>
    private void ProcessRangeBearingLine(string rest, IClickedItem? clicked)
    {
        // The anchor is stored and the command becomes CompletePendingRbl, so the next slew
        // reaches CompleteRangeBearingLine. ClearCommand is not called, because it would drop the
        // anchor.
        if (rest == "" && clicked is not null)
        {
            if (mDisplayContext.HaveMaxRangeBearingLines)
            {
                throw new StarsCapacityException("Fifteen RBLs already displayed.");
            }

            mDisplayContext.PendingRblAnchor = RblItem(clicked);
            CurrentCommand = StarsCommandType.CompletePendingRbl;
            ParameterString = "";
            return;
        }

        if (clicked is not null)
        {
            // A slew after '*n' or '**' is refused.
            throw new StarsFormatException("Unexpected slew.");
        }

        if (rest == "*")
        {
            mDisplayContext.ClearRangeBearingLines();
        }
        else if (int.TryParse(rest, out var number) && number is >= 1 and <= 15)
        {
            mDisplayContext.ClearRangeBearingLine(number - 1);
        }
        else
        {
            // This also catches '*' followed by Enter with no slew: rest is empty and clicked is
            // null.
            throw new StarsRblIdException($"{rest} is not an RBL number.");
        }

        ClearCommand();
    }

    private void CompleteRangeBearingLine(IClickedItem? clicked)
    {
        // Enter while waiting for the second end throws, leaving the command and anchor for
        // another try.
        if (clicked is null || mDisplayContext.PendingRblAnchor is null)
        {
            throw new StarsFormatException("The RBL's second end must be slewed.");
        }

        mDisplayContext.AddRangeBearingLine(mDisplayContext.PendingRblAnchor, RblItem(clicked));
        ClearCommand();
    }

    /// <summary>
    /// A track slew passes the Track object; any other slew passes its Location.
    /// </summary>
    private static object RblItem(IClickedItem clicked) =>
        clicked is ClickedItemTrack { Track: var track } ? track : clicked.Location;

    /// <summary>
    /// MULTI FUNC and a list letter: a slew moves the list there, a number sets its size (lists that
    /// have one), nothing toggles it on or off.
    /// </summary>
    private bool TryPositionSystemList(string parameters, Point? screenLocation, IClickedItem? clicked)
    {
        // One list letter followed by optional digits: 'T12' gives list T and number 12, while 'P'
        // gives list P and no number.
        var match = SystemListCommandRegex().Match(parameters);
        if (!match.Success)
        {
            return false;
        }

        var list = match.Groups[1].Value;
        var number = match.Groups[2].Value;
        if (clicked is not null)
        {
            // A slew with digits is refused, and so is a slew without a screen position.
            if (number != "" || screenLocation is null)
            {
                throw new StarsFormatException("A list is placed by a slew on the scope.");
            }

            SetListLocation(list, AnchoredDisplayElementHelper.ConvertToAnchoredPoint(screenLocation.Value, mDisplayContext));
        }
        else if (number != "")
        {
            // The group holds only digits; a run too long for int makes int.Parse throw
            // OverflowException, which ExecuteCommand shows as FAIL.
            SetListSize(list, int.Parse(number));
        }
        else if (SystemListType(list) is { } type)
        {
            // The flags value returned by Clear or Set is assigned back to VisibleLists.
            CurrentPrefSet.VisibleLists = CurrentPrefSet.IsListVisible(type)
                ? CurrentPrefSet.VisibleLists.Clear(type)
                : CurrentPrefSet.VisibleLists.Set(type);
        }
        else
        {
            // P and S have no SystemListTypes entry, so typing either alone reaches this error.
            throw new StarsIllegalFunctionException($"List {list} cannot be turned off.");
        }

        return true;
    }

    private void SetListLocation(string list, Point location)
    {
        // Every letter the regex allows has a case here.
        switch (list)
        {
            case "P": CurrentPrefSet.PreviewAreaLocation = location; break;
            case "S": CurrentPrefSet.SsaLocation = location; break;
            case "T": CurrentPrefSet.TabListLocation = location; break;
            case "V": CurrentPrefSet.VfrListLocation = location; break;
            case "L": CurrentPrefSet.LaCaMciListLocation = location; break;
            case "C": CurrentPrefSet.CoastSuspendListLocation = location; break;
            case "O": CurrentPrefSet.SignOnListLocation = location; break;
            case "M": CurrentPrefSet.VideoMapListLocation = location; break;
            case "R": CurrentPrefSet.CrdaListLocation = location; break;
            case "1": CurrentPrefSet.TowerList1Location = location; break;
            case "2": CurrentPrefSet.TowerList2Location = location; break;
            case "3": CurrentPrefSet.TowerList3Location = location; break;
        }
    }

    private void SetListSize(string list, int size)
    {
        // The size is checked before the list, so 'P200' reports the range error and 'P5' reports
        // that P has no size.
        if (size is < 1 or > 100)
        {
            throw new StarsIllegalValueException($"List size {size} is not 1 to 100.");
        }

        switch (list)
        {
            case "T": CurrentPrefSet.TabListSize = size; break;
            case "V": CurrentPrefSet.VfrListSize = size; break;
            case "C": CurrentPrefSet.CoastSuspendListSize = size; break;
            case "1": CurrentPrefSet.TowerList1Size = size; break;
            case "2": CurrentPrefSet.TowerList2Size = size; break;
            case "3": CurrentPrefSet.TowerList3Size = size; break;
            default: throw new StarsIllegalFunctionException($"List {list} has no size.");
        }
    }

    /// <summary>
    /// P and S map to null, which TryPositionSystemList treats as a list that cannot be toggled.
    /// </summary>
    private static SystemListTypes? SystemListType(string list) => list switch
    {
        "T" => SystemListTypes.Tab,
        "V" => SystemListTypes.Vfr,
        "L" => SystemListTypes.LaCaMci,
        "C" => SystemListTypes.CoastSuspend,
        "O" => SystemListTypes.SignOn,
        "M" => SystemListTypes.VideoMaps,
        "R" => SystemListTypes.Crda,
        "1" => SystemListTypes.Tower1,
        "2" => SystemListTypes.Tower2,
        "3" => SystemListTypes.Tower3,
        _ => null,
    };

    private async Task ProcessDotCommand(string text, IClickedItem? clicked)
    {
        // A track slew appends a space and the aircraft id to the typed text.
        if (clicked is ClickedItemTrack { Track: var track })
        {
            text += " " + track.AircraftId;
        }

        // Aliases are expanded before the processor sees the text.
        text = await mAliasParser.Parse(text);
        await mDotCommandProcessor.Process(text, result =>
        {
            // Each result replaces the readout area, upper-cased.
            SetReadoutAreaContent(result.ToUpperInvariant());
            return Task.CompletedTask;
        }, mDisplayContext.Position.Id);
    }

    private async Task SendToServer(StarsCommandType command, string parameters, IClickedItem? clicked)
    {
        // The connection and sign-in checks throw before the command is cleared, so it stays in
        // place for another try.
        if (!mNetworkClient.IsConnected)
        {
            throw new StarsNotConnectedException();
        }

        if (!mDisplayContext.IsSignedIn)
        {
            throw new StarsNotSignedInException();
        }

        if (clicked is ClickedItemGhostTrack)
        {
            throw new StarsIllegalTrackException("Ghost tracks cannot be slewed for this command.");
        }

        var dto = new ProcessStarsCommandDto(mDisplayContext.OurSector, command, parameters,
            clicked?.ToStarsClickedItem(), null,
            mKeyboardReader.IsKeyboardPresent || mGeneralSettings.InvertNumericKeypadStars);
        // The command is cleared before the round trip; a DisplayError below puts it back.
        ClearCommand();
        var result = await mNetworkClient.Hub.ProcessStarsCommand(dto);
        if (result.LogError is not null)
        {
            // LogError is only logged, never shown.
            Log.Warning("STARS command {Command} {Parameters}: {Error}", command, parameters, result.LogError);
        }

        if (result.DisplayError is not null)
        {
            // Put back so the controller can correct it.
            CurrentCommand = command;
            ParameterString = parameters;
            ShowError(result.DisplayError);
        }
    }

    private static double ParseNumber(string parameters)
    {
        // Invariant culture makes '.' the decimal point; Float also allows a sign, an exponent and
        // surrounding whitespace.
        if (!double.TryParse(parameters, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out var value))
        {
            throw new StarsFormatException($"{parameters} is not a number.");
        }

        return value;
    }

    private void ClearCommand()
    {
        CurrentCommand = null;
        ParameterString = "";
        // Clearing the command also drops any half-made RBL anchor.
        mDisplayContext.PendingRblAnchor = null;
    }

    private void ClearFeedback()
    {
        Error = "";
        ReadoutArea.Clear();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Unregistering happens only on an explicit Dispose.
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Group 1 is the list letter and group 2 the optional digits.
    /// </summary>
    [GeneratedRegex("^([PSTVLCOMR123])(\\d*)$")]
    private static partial Regex SystemListCommandRegex();

    /// <summary>
    /// Accepts 1 to 8 upper-case letters or digits.
    /// </summary>
    [GeneratedRegex("^[A-Z0-9]{1,8}$")]
    private static partial Regex PrefSetNameRegex();
}
