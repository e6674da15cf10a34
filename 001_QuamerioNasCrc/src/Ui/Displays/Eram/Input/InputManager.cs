/*
 * Turns keyboard, hardware-key and mouse-pick input on an ERAM display into edits of the message
 * composition area (held by the mMcaManager field), and runs the composed message when it is
 * entered. Key and pick handlers insert characters or pick elements, often by first seeding a
 * command prefix through StartMessage, and may then call ProcessMessage. ProcessMessage snapshots
 * the elements into a server DTO, clears the preview, and sends the message on one of three paths:
 * dot commands, a few commands handled locally against display settings, or the server.
 * EramMessageException errors from the local handlers end up as error text in the feedback area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Commands;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Common;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Data.Eram;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.Navigation;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using EramPositionTypeDto = Quamerio.Nas.Messaging.Commands.EramPositionType;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
 
#pragma warning disable CS0067
 
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
 
public partial class InputManager : IInputManager, IDisposable
{
    /// <summary>
    /// Enter and Delete are never added to mHeldKeys, so OS auto-repeat keeps firing them while
    /// held; every other key acts once per press.
    /// </summary>
    private static readonly Key[] sAllowRepeatedKeyDownEvents = [Key.Enter, Key.Delete];
 
    /// <summary>
    /// The order of this list sets the cycle that CycleRdbOffset steps through, one entry per
    /// Ctrl+Shift+O press.
    /// </summary>
    private static readonly List<RdbOffset> sRdbOffsets =
    [
        RdbOffset.D45, RdbOffset.D90, RdbOffset.D135, RdbOffset.D180, RdbOffset.D225, RdbOffset.D270, RdbOffset.D315
    ];
 
    /// <summary>
    /// Set by Dispose(bool) so that a second Dispose call does not unregister again.
    /// </summary>
    private bool mIsDisposed;
 
    /// <summary>
    /// Supplies the event scope, display settings, keyboard-focus flag and facility data that the
    /// handlers read.
    /// </summary>
    private readonly EramDisplayContext mDisplayContext;
 
    private readonly GeneralSettings mGeneralSettings;

    private readonly ISoundManager mSoundManager;

    private readonly INavDataRepository mNavDataRepository;

    private readonly IAliasParser mAliasParser;

    private readonly ICommandBus mCommandBus;

    private readonly IDotCommandProcessor mDotCommandProcessor;

    private readonly INetworkClient mNetworkClient;

    private readonly IMetarRepository mMetarRepository;

    private readonly ISessionManager mSessionManager;

    private readonly ITrackRepository mTrackRepository;

    private readonly ISectorConfigurationManager mSectorConfigurationManager;

    private readonly IGroundTargetRepository mGroundTargetRepository;

    /// <summary>
    /// Holds the input elements, cursor, insert mode, history and feedback area that every handler
    /// here edits.
    /// </summary>
    private readonly IMcaManager mMcaManager;

    private readonly IFlightPlanRepository mFlightPlanRepository;

    /// <summary>
    /// Its IsEramKeyboardPresent flag, together with the InvertNumericKeypadEram setting, decides
    /// whether leader directions are inverted.
    /// </summary>
    private readonly IVcsKeyboardReader mVcsKeyboardReader;

    /// <summary>
    /// Every publish in this class except TryProcessGroundTargetDataBlockSettings uses this scope.
    /// </summary>
    private int EventScope => mDisplayContext.EventScope;

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// Keys currently held down, filled in HandleKeyDown and emptied in HandleKeyUp; a key still in
    /// the list swallows its repeated key-down events.
    /// </summary>
    private readonly List<Key> mHeldKeys = [];

    /// <summary>
    /// Read on each access, so ModifyVelocityVectorLength always sees the manager's current
    /// configuration.
    /// </summary>
    private EramSectorConfigurationDto SectorConfiguration => mSectorConfigurationManager.CurrentConfiguration;

    public InputManager(EramDisplayContext displayContext, GeneralSettings generalSettings, ISoundManager soundManager,
        INavDataRepository navDataRepository, IAliasParser aliasParser,
        ICommandBus commandBus, IDotCommandProcessor dotCommandProcessor,
        INetworkClient networkClient, IMetarRepository metarRepository,
        ISessionManager sessionManager, ITrackRepository trackRepository, ISectorConfigurationManager
            sectorConfigurationManager, IGroundTargetRepository groundTargetRepository, IMcaManager mcaManager,
        IFlightPlanRepository flightPlanRepository, IVcsKeyboardReader vcsKeyboardReader)
    {
        // Dependencies are stored as given, with no null checks.
        mDisplayContext = displayContext;
        mGeneralSettings = generalSettings;
        mSoundManager = soundManager;
        mNavDataRepository = navDataRepository;
        mAliasParser = aliasParser;
        mCommandBus = commandBus;
        mDotCommandProcessor = dotCommandProcessor;
        mNetworkClient = networkClient;
        mMetarRepository = metarRepository;
        mSessionManager = sessionManager;
        mTrackRepository = trackRepository;
        mSectorConfigurationManager = sectorConfigurationManager;
        mGroundTargetRepository = groundTargetRepository;
        mMcaManager = mcaManager;
        mFlightPlanRepository = flightPlanRepository;
        mVcsKeyboardReader = vcsKeyboardReader;
 
        // Registers under the display's event scope; Dispose(true) removes the registration
        // through EventBus.Unregister.
        EventBus.Register(this, EventScope);
    }
 
    /// <summary>
    /// Maps ERAM hardware keyboard keys to message prefixes or special characters, and does nothing
    /// when the display lacks keyboard focus.
    /// </summary>
    public void HandleEvent(EramHardwareKeyPressed evt)
    {
        if (!mDisplayContext.HasKeyboardFocus)
        {
            return;
        }
 
        switch (evt.Key)
        {
            case EramSpecialKey.Key1:
                // Several keys share a prefix, for example Key19 and Key34 both start "QQ", and
                // Key20, Key35 and Key33 all start "QP".
                StartMessage("LA");
                break;
            case EramSpecialKey.Key19:
            case EramSpecialKey.Key34:
                StartMessage("QQ");
                break;
            case EramSpecialKey.Key20:
            case EramSpecialKey.Key35:
                StartMessage("QP");
                break;
            case EramSpecialKey.Key21:
            case EramSpecialKey.Key36:
                StartMessage("QZ");
                break;
            case EramSpecialKey.Key12:
                StartMessage("QD");
                break;
            case EramSpecialKey.Key13:
                StartMessage("QX");
                break;
            case EramSpecialKey.Key14:
                StartMessage("QB");
                break;
            case EramSpecialKey.Key28:
                StartMessage("VP");
                break;
            case EramSpecialKey.Key29:
                StartMessage("QS");
                break;
            case EramSpecialKey.Key31:
                StartMessage("QR");
                break;
            case EramSpecialKey.Key32:
                StartMessage("QT");
                break;
            case EramSpecialKey.Key33:
                StartMessage("QP");
                break;
            case EramSpecialKey.Key16:
                StartMessage("QL");
                break;
            case EramSpecialKey.Key17:
                StartMessage("QU");
                break;
            case EramSpecialKey.Key38:
                // Special ERAM characters are inserted directly at the cursor without clearing the
                // preview, unlike the StartMessage cases.
                mMcaManager.InsertElement(new InputElementChar(EramChar.Backtick.ToChar()));
                break;
            case EramSpecialKey.Key39:
                mMcaManager.InsertElement(new InputElementChar(EramChar.Tilde.ToChar()));
                break;
            case EramSpecialKey.Key40:
                mMcaManager.InsertElement(new InputElementChar(EramChar.OpenBracket.ToChar()));
                break;
            case EramSpecialKey.Key41:
                mMcaManager.InsertElement(new InputElementChar(EramChar.CloseBracket.ToChar()));
                break;
            case EramSpecialKey.Key42:
                mMcaManager.RecallHistory();
                break;
            // These keys are listed on purpose and have no action.
            case EramSpecialKey.Key2:
            case EramSpecialKey.Key3:
            case EramSpecialKey.Key4:
            case EramSpecialKey.Key5:
            case EramSpecialKey.Key6:
            case EramSpecialKey.Key7:
            case EramSpecialKey.Key8:
            case EramSpecialKey.Key9:
            case EramSpecialKey.Key10:
            case EramSpecialKey.Key11:
            case EramSpecialKey.Key15:
            case EramSpecialKey.Key18:
            case EramSpecialKey.Key22:
            case EramSpecialKey.Key23:
            case EramSpecialKey.Key24:
            case EramSpecialKey.Key25:
            case EramSpecialKey.Key26:
            case EramSpecialKey.Key27:
            case EramSpecialKey.Key30:
            case EramSpecialKey.Key37:
                break;
            case EramSpecialKey.Key52:
            case EramSpecialKey.Key53:
                // Key52 and Key53 both insert a space.
                mMcaManager.InsertElement(new InputElementChar(' '));
                break;
            case EramSpecialKey.Key55:
                mMcaManager.NextLine();
                break;
        }
    }
 
    /// <summary>
    /// Velocity-vector keys on the other hardware keyboard; this is async void, so the awaited
    /// length change is not observed by the caller.
    /// </summary>
    public async void HandleEvent(KsdHardwareKeyPressed evt)
    {
        if (!mDisplayContext.HasKeyboardFocus)
        {
            return;
        }
 
        switch (evt.Key)
        {
            case KsdSpecialKey.VectorInc:
                await ModifyVelocityVectorLength(decrease: false);
                break;
            case KsdSpecialKey.VectorDec:
                await ModifyVelocityVectorLength(decrease: true);
                break;
        }
    }
 
    /// <summary>
    /// Alt combinations are left unhandled and are not recorded in mHeldKeys.
    /// </summary>
    public async void HandleKeyDown(KeyEventArgs e)
    {
        if (e.KeyModifiers.HasFlag(KeyModifiers.Alt))
        {
            return;
        }
 
        // A repeat key-down for a key that is still held is marked handled and ignored.
        if (mHeldKeys.Contains(e.Key))
        {
            e.Handled = true;
            return;
        }
 
        if (!sAllowRepeatedKeyDownEvents.Contains(e.Key))
        {
            mHeldKeys.Add(e.Key);
        }
 
        switch (e.Key)
        {
            case Key.Back:
                mMcaManager.Backspace();
                break;

            case Key.Delete:
                // Ctrl+Delete clears the response area by publishing an empty response and leaves
                // the input untouched.
                if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    e.Handled = true;
                    EventBus.Publish(this, new ResponseAreaUpdateRequested(""), EventScope);
                }
                else
                {
                    mMcaManager.Delete();
                }
                break;
            case Key.R:
                if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    mMcaManager.RecallHistory();
                }
                break;
            case Key.O:
                // Both Shift and Control must be held; the plain letters reach the input through
                // HandleKeyPress.
                if (e.KeyModifiers.HasFlag(KeyModifiers.Shift) && e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    CycleRdbOffset();
                }
                break;
            case Key.B:
                if (e.KeyModifiers.HasFlag(KeyModifiers.Shift) && e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    ResetBcgs();
                }

                break;
            case Key.Enter:
                // Enter on empty input does nothing; Shift+Enter adds a line instead of
                // submitting.
                if (mMcaManager.InputElements.Count == 0)
                {
                    break;
                }
 
                if (e.KeyModifiers.HasFlag(KeyModifiers.Shift))
                {
                    mMcaManager.NextLine();
                }
                else
                {
                    await ProcessMessage();
                }
                break;
            case Key.Insert:
                mMcaManager.IsInsertMode = !mMcaManager.IsInsertMode;
                break;
            case Key.Escape:
                // Escape clears both the preview and feedback areas and publishes ClearKeyPressed
                // for any other listeners.
                EventBus.Publish(this, ClearKeyPressed.Instance, EventScope);
                mMcaManager.ClearPreviewArea();
                mMcaManager.ClearFeedbackArea();

                break;
            case Key.Down:
                mMcaManager.MoveCursorDown();
                break;
            case Key.Up:
                mMcaManager.MoveCursorUp();
                break;
            case Key.Left:
                mMcaManager.MoveCursorLeft();
                break;
            case Key.Right:
                mMcaManager.MoveCursorRight();
                break;
            case Key.PageUp:
                // PageUp and PageDown act only with Control, moving the tab backward and forward.
                if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    mMcaManager.Tab(false);
                }
                break;
            case Key.PageDown:
                if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    mMcaManager.Tab(true);
                }
                break;
            // Function keys seed command prefixes; the Shift or Control variants choose a
            // different prefix, for example Shift+F7 starts "WR" instead of "QL".
            case Key.F1:
                StartMessage(e.KeyModifiers.HasFlag(KeyModifiers.Shift) ? "DM" : "QF");
                break;
            case Key.F2:
                StartMessage(e.KeyModifiers.HasFlag(KeyModifiers.Shift) ? "QD" : "QP");
                break;
            case Key.F3:
                StartMessage("QT");
                break;
            case Key.F4:
                StartMessage("QX");
                break;
            case Key.F5:
                StartMessage("QZ");
                break;
            case Key.F6:
                StartMessage(e.KeyModifiers.HasFlag(KeyModifiers.Control) ? ".FP" : "QU");
                break;
            case Key.F7:
                StartMessage(e.KeyModifiers.HasFlag(KeyModifiers.Shift) ? "WR" : "QL");
                break;
            case Key.F8:
                StartMessage(e.KeyModifiers.HasFlag(KeyModifiers.Shift) ? "QR" : "QQ");
                break;
            case Key.F9:
                StartMessage("QB");
                break;

            case Key.Home:
                StartMessage(".CONTACTME");
                break;
        }
    }
 
    /// <summary>
    /// Typed characters arrive here separately from HandleKeyDown; the four bracket, backtick and
    /// tilde characters are swapped for their ERAM equivalents before the general rule.
    /// </summary>
    public void HandleKeyPress(TextInputEventArgs e)
    {
        if (e.KeyChar() == '[')
        {
            mMcaManager.InsertElement(new InputElementChar(EramChar.OpenBracket.ToChar()));
            return;
        }
 
        if (e.KeyChar() == ']')
        {
            mMcaManager.InsertElement(new InputElementChar(EramChar.CloseBracket.ToChar()));
            return;
        }
 
        if (e.KeyChar() == '`')
        {
            mMcaManager.InsertElement(new InputElementChar(EramChar.Backtick.ToChar()));
            return;
        }
 
        if (e.KeyChar() == '~')
        {
            mMcaManager.InsertElement(new InputElementChar(EramChar.Tilde.ToChar()));
            return;
        }
 
        // Only printable ASCII 32–126 is inserted, uppercased, so 'a' becomes 'A'; control and
        // non-ASCII characters are dropped.
        if (e.KeyChar() >= 32 && e.KeyChar() <= 126)
        {
            mMcaManager.InsertElement(new InputElementChar(e.KeyChar().ToString().ToUpper()[0]));
        }
    }
 
    /// <summary>
    /// Releasing a key lets its next key-down act again; a release with Alt held returns early and
    /// leaves the key in mHeldKeys.
    /// </summary>
    public void HandleKeyUp(KeyEventArgs e)
    {
        if (e.KeyModifiers.HasFlag(KeyModifiers.Alt))
        {
            return;
        }
 
        mHeldKeys.Remove(e.Key);
    }
 
    /// <summary>
    /// Replaces the preview with the prefix plus a trailing space, so StartMessage("QT D") leaves
    /// Q, T, space, D, space, with the cursor at the end.
    /// </summary>
    private void StartMessage(string msg, bool isAutomatic = false)
    {
        mMcaManager.ClearPreviewArea();
        foreach (char c in msg)
        {
            mMcaManager.InsertElement(new InputElementChar(c));
        }
 
        // insert a space (so the user doesn't then need to hit space before entering in the next bit)
        mMcaManager.InsertElement(new InputElementChar(' '));
 
        mMcaManager.MoveCursorToEnd();
        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
 
        // Automatic starts, made by pick handlers that submit immediately, do not publish
        // MessageInputStarted.
        if (!isAutomatic)
        {
            EventBus.Publish(this, MessageInputStarted.Instance, EventScope);
        }
    }
 
    /// <summary>
    /// A map location is added only to a message already being typed, and never to a dot command,
    /// whose first element is '.'.
    /// </summary>
    public async void HandleScopePicked(GeoPoint location, bool enterCommand)
    {
        if (mMcaManager.PreviewAreaIsEmpty)
        {
            return;
        }
 
        if (mMcaManager.InputElements[0].Character == '.')
        {
            return;
        }
 
        mMcaManager.InsertElement(InputElementPick.Create(location));
 
        if (enterCommand)
        {
            await ProcessMessage();
        }
    }

    /// <summary>
    /// Shift+Ctrl+click sends "QT D", the target pick and the aircraft id as one message, not saved
    /// to history; it stops with a feedback error when no flight plan exists for the aircraft.
    /// </summary>
    public async void HandleTargetPicked(EramTarget target, bool enterCommand, CRCMouseEventArgs e)
    {
        // Shift+ctrl-left-click will launch a CDT
        if (e.KeyModifiers.HasFlag(KeyModifiers.Shift) && e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            if (!mFlightPlanRepository.Exists(target.AircraftId))
            {
                mMcaManager.SetFeedbackArea(true, "NO FLIGHT PLAN");
                return;
            }
            StartMessage("QT D", isAutomatic: true);
            mMcaManager.InsertElement(InputElementPick.Create(target));
            foreach (char c in target.AircraftId)
            {
                mMcaManager.InsertElement(new InputElementChar(c));
            }
            await ProcessMessage(addToHistory: false);
        }
        else
        {
            // A plain click inserts the pick into whatever is being typed, whether or not the
            // preview is empty.
            mMcaManager.InsertElement(InputElementPick.Create(target));
 
            if (enterCommand)
            {
                await ProcessMessage();
            }
        }
    }
 
    /// <summary>
    /// Ground targets are added as their aircraft-id text, not as a pick element, and only to a
    /// message already started.
    /// </summary>
    public async void HandleGroundTargetPicked(GroundTarget target, bool enterCommand)
    {
        if (mMcaManager.PreviewAreaIsEmpty)
        {
            return;
        }
 
        // InputElements[^1] is safe because the empty preview was ruled out above; a space is
        // added only when the last element is not already one.
        if (mMcaManager.InputElements[^1].Character != ' ')
        {
            mMcaManager.InsertElement(new InputElementChar(' '));
        }
 
        foreach (char c in target.AircraftId)
        {
            mMcaManager.InsertElement(new InputElementChar(c));
        }
 
        if (enterCommand)
        {
            await ProcessMessage();
        }
    }
 
    /// <summary>
    /// Called when the user clicks on field A of a given data block
    /// </summary>
    /// <param name="dataBlock">The clicked upon data block</param>
    /// <param name="isTbe">Whether TBE is on</param>
    public async void HandleFieldAPicked(BaseDataBlock dataBlock, bool isTbe)
    {
        // With TBE on, a field-A click acts like a data-block click.
        if (isTbe)
        {
            HandleDataBlockPicked(dataBlock, isTbe);
            return;
        }
 
        // A click with nothing typed toggles the dwell lock on the server, which needs an active
        // server session.
        if (mMcaManager.PreviewAreaIsEmpty)
        {
            if (mSessionManager.CurrentSession.IsServerSessionActive)
            {
                await mNetworkClient.Hub.ToggleEramDwellLock(dataBlock.AircraftId);
            }
            else
            {
                mMcaManager.SetFeedbackArea(true, "INVALID CONTROL", "SESSION NOT ACTIVE");
            }
 
            return;
        }
 
        // The pick records whether the block was a full data block; when no track matches, nothing
        // is inserted.
        var track = mTrackRepository.Get(dataBlock.AircraftId);
        if (track is not null)
        {
            mMcaManager.InsertElement(InputElementPick.Create(track, dataBlock is Fdb));
        }
    }
 
    /// <summary>
    /// Called when the user clicks on the HSF indicator in an FDB
    /// </summary>
    /// <param name="fdb">The clicked upon FDB</param>
    public async void HandleHsfIndicatorPicked(Fdb fdb)
    {
        // Sends "QS" with the track pick at once, skipping history; when no track exists the bare
        // "QS" is still sent.
        StartMessage("QS", isAutomatic: true);
 
        var track = mTrackRepository.Get(fdb.AircraftId);
        if (track is not null)
        {
            mMcaManager.InsertElement(InputElementPick.Create(track, true));
        }
 
        await ProcessMessage(addToHistory: false);
    }

    /// <summary>
    /// Called when the user clicks on a data block
    /// </summary>
    /// <param name="dataBlock">The clicked upon data block</param>
    /// <param name="isTbe">Whether TBE is on</param>
    public async void HandleDataBlockPicked(BaseDataBlock dataBlock, bool isTbe)
    {
        // if the tbe is on, start a flight strip annotation and pick the track
        if (isTbe && mMcaManager.PreviewAreaIsEmpty)
        {
            StartMessage("QF", isAutomatic: true);
        }
 
        var track = mTrackRepository.Get(dataBlock.AircraftId);
        if (track is not null)
        {
            mMcaManager.InsertElement(InputElementPick.Create(track, isFdb: dataBlock is Fdb));
        }
 
        if (isTbe)
        {
            await ProcessMessage();
        }
    }
 
    /// <summary>
    /// Called when the user clicks on the position symbol of a given data block
    /// </summary>
    /// <param name="dataBlock">The clicked upon data block</param>
    /// <param name="isTbe">Whether TBE is on</param>
    public async void HandleTrackPositionPicked(BaseDataBlock dataBlock, bool isTbe)
    {
        // Unlike HandleDataBlockPicked, this never seeds a prefix, so with TBE and an empty
        // preview it submits just the pick.
        var track = mTrackRepository.Get(dataBlock.AircraftId);
        if (track is not null)
        {
            mMcaManager.InsertElement(InputElementPick.Create(track, dataBlock is Fdb));
        }
 
        if (isTbe)
        {
            await ProcessMessage();
        }
    }
 
    /// <summary>
    /// Called when the user clicks on a Pointout
    /// </summary>
    /// <param name="track">The track corresponding to the Pointout</param>
    /// <param name="pointout">The pointout that was clicked on</param>
    public async void HandlePointoutPicked(Track track, EramPointout pointout, string sectorId)
    {
        // Observers and inactive sessions get a feedback error and the error sound.
        if (mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive)
        {
            mMcaManager.SetFeedbackArea(true, "SESSION NOT ACTIVE");
            mSoundManager.Play(SoundEvent.Error);
            return;
        }
 
        // An acknowledged pointout is cleared straight on the server; an unacknowledged one is
        // accepted by sending "QP A <pointout id> <pick>".
        if (pointout.IsAcknowledged)
        {
            await mNetworkClient.Hub.ClearEramPointout(track.AircraftId, pointout.Id);
        }
        else
        {
            StartMessage("QP", isAutomatic: true);
            mMcaManager.InsertElement(new InputElementChar('A'));
            mMcaManager.InsertElement(new InputElementChar(' '));
            foreach (char c in pointout.Id)
            {
                mMcaManager.InsertElement(new InputElementChar(c));
            }
            mMcaManager.InsertElement(new InputElementChar(' '));
            mMcaManager.InsertElement(InputElementPick.Create(track, isFdb: true));
            await ProcessMessage(addToHistory: false);
 
            // Because the sent message held a pick and skipped history, history gets a plain-text
            // version instead, "QP A <sectorId> <aircraft id>", which can be recalled and retyped.
            var hack = ("QP A " + sectorId + " " + track.AircraftId).Select(c => new InputElementChar(c)).Cast<InputElement>().ToList();
            mMcaManager.SaveToHistory(hack);
        }

    }

    public async void HandleOnFrequencyIndicatorPicked(Fdb fdb)
    {
        // Sends "QN //" followed by the track pick, not saved to history.
        StartMessage("QN //", isAutomatic: true);

        var track = mTrackRepository.Get(fdb.AircraftId);
        if (track is not null)
        {
            mMcaManager.InsertElement(InputElementPick.Create(track, true));
        }

        await ProcessMessage(addToHistory: false);
    }

    /// <summary>
    /// Called when the user clicks delete, and we need to send the CRR updated info
    /// </summary>
    /// <param name="aircraftId">The callsign of the aircraft being removed from the grup</param>
    /// <param name="groupLabel">The CRR group label</param>
    public async void HandleCrrAircraftDeleted(string aircraftId, string groupLabel)
    {
        // Sends "LF <group> <aircraft id>" immediately; for example group "A" and "AAL1" give "LF
        // A AAL1".
        StartMessage("LF " + groupLabel + " " + aircraftId, isAutomatic: true);
        await ProcessMessage(addToHistory: false);
    }
 
    /// <summary>
    /// Called when the user clicks a CRR group label
    /// </summary>
    /// <param name="groupLabel">The CRR group label</param>
    public void HandleCrrGroupSelected(string groupLabel)
    {
        // Only seeds the "LF <group>" prefix and leaves the user to finish the message.
        StartMessage("LF " + groupLabel);
    }
 
    /// <summary>
    /// Runs a command string as if typed and entered; MessageInputStarted is not published, but the
    /// command is saved to history.
    /// </summary>
    public async Task ExecuteCommand(string command)
    {
        StartMessage(command, true);
        await ProcessMessage();
    }
 
    /// <summary>
    /// The raw text, trimmed, drives routing, while the DTO built from the elements (picks
    /// included) is what the server receives. The DTO is built before the preview is cleared.
    /// </summary>
    private async Task ProcessMessage(bool addToHistory = true)
    {
        string rawMessage = string.Join("", mMcaManager.InputElements.Select(e => e.ToString())).Trim();
        if (!string.IsNullOrEmpty(rawMessage) & addToHistory)
        {
            mMcaManager.SaveToHistory();
        }
        var messageProcessingDto = BuildMessageProcessingDto();
        mMcaManager.ClearPreviewArea();
        mMcaManager.ClearFeedbackArea();
 
        // Blank input still clears the areas, then stops here.
        if (string.IsNullOrWhiteSpace(rawMessage))
        {
            return;
        }
 
        // Alias expansion can return either another dot command or a normal message, so the second
        // '.' check runs on the expanded text.
        if (rawMessage.StartsWith('.'))
        {
            try
            {
                rawMessage = await mAliasParser.Parse(rawMessage);
            }
            catch (Exception e)
            {
                mMcaManager.SetFeedbackArea(true, e.Message);
                return;
            }
        }
 
        if (rawMessage.StartsWith('.'))
        {
            await PreParseDotCommand(rawMessage);
            return;
        }
 
        // Ground-target leader settings are tried first, and only in top-down mode; tokens that
        // are not a leader setting fall through to the switch.
        string[] tokens = rawMessage.Tokenize();
 
        try
        {
            if (DisplaySettings.TopDownModeEnabled && TryProcessGroundTargetDataBlockSettings(tokens))
            {
                return;
            }
 
            bool processed = false;
            // Handlers get the tokens after the command word; any other command word, or a handler
            // returning false, sends the message to the server.
            switch (tokens[0])
            {
                case "SR":
                    processed = await ProcessSR(tokens[1..]);
                    break;
                case "QD":
                    processed = ProcessQD(tokens[1..]);
                    break;
                case "WR":
                    processed = await ProcessWR(tokens[1..]);
                    break;
                case "MR":
                    processed = ProcessMR(tokens[1..]);
                    break;
                case "QB":
                    processed = ProcessQB(tokens[1..]);
                    break;
                case "AR":
                    processed = ProcessAR(tokens[1..]);
                    break;
            }

            if (!processed)
            {
                await SendMessageToServer(messageProcessingDto);
            }
        }
        catch (Exception e)
        {
            mMcaManager.SetFeedbackArea(true, e.Message);
        }
    }
 
    /// <summary>
    /// Command names match case-insensitively; anything not listed goes to the dot-command
    /// processor.
    /// </summary>
    private async Task PreParseDotCommand(string rawMessage)
    {
        string[] tokens = rawMessage.Tokenize();
 
        switch (tokens[0].ToLower())
        {
            case ".find":
                if (tokens.Length < 2)
                {
                    mMcaManager.SetFeedbackArea(true, "NOT ENOUGH PARAMETERS");
                    break;
                }
 
                // Fix or airport id is uppercased before lookup; the result highlights the
                // location without moving the view.
                var findLoc = Locate(tokens[1].ToUpper());
                if (findLoc is null)
                {
                    mMcaManager.SetFeedbackArea(true, "NOT FOUND: " + tokens[1].ToUpper());
                    break;
                }
 
                EventBus.Publish(this, new LocationHighlighted(findLoc), EventScope);
                break;
            case ".center":
                if (tokens.Length < 2)
                {
                    mMcaManager.SetFeedbackArea(true, "NOT ENOUGH PARAMETERS");
                    break;
                }
 
                var centerLoc = Locate(tokens[1].ToUpper());
                if (centerLoc is null)
                {
                    mMcaManager.SetFeedbackArea(true, "NOT FOUND: " + tokens[1].ToUpper());
                    break;
                }
 
                EventBus.Publish(this, new RecenterRequested(centerLoc), EventScope);
                break;
            case ".marker":
            case ".ff":
            case ".markers":
                if (tokens.Length < 2)
                {
                    mMcaManager.SetFeedbackArea(true, "NOT ENOUGH PARAMETERS");
                    break;
                }
 
                // All identifiers are checked for 2–5 characters before any change, so one bad
                // identifier leaves the marker set unchanged.
                if (tokens.Skip(1).Any(t => t.Length < 2 || t.Length > 5))
                {
                    mMcaManager.SetFeedbackArea(true, "IDENTIFIERS MUST BE BETWEEN 2 AND 5 CHARACTERS IN LENGTH");
                    break;
                }
 
                // Each identifier toggles; ".ff ABC DEF" shows ABC and hides DEF if only DEF was
                // visible before.
                foreach (string marker in tokens.Skip(1))
                {
                    if (DisplaySettings.VisibleMarkers.Contains(marker.ToUpper()))
                    {
                        DisplaySettings.VisibleMarkers.Remove(marker.ToUpper());
                    }
                    else
                    {
                        DisplaySettings.VisibleMarkers.Add(marker.ToUpper());
                    }
                }
 
                EventBus.Publish(this, ScopeMarkersUpdated.Instance, EventScope);
                break;
            case ".nomarkers":
                DisplaySettings.VisibleMarkers.Clear();
                EventBus.Publish(this, ScopeMarkersUpdated.Instance, EventScope);
                break;
            case ".fc":
                if (tokens.Length < 3)
                {
                    mMcaManager.SetFeedbackArea(true, "NOT ENOUGH PARAMETERS");
                    break;
                }
 
                if (!AirportIdRegex().IsMatch(tokens[1].ToUpper()))
                {
                    mMcaManager.SetFeedbackArea(true, "INVALID AIRPORT ID");
                    break;
                }
 
                if (!RunwayIdRegex().IsMatch(tokens[2].ToUpper()))
                {
                    mMcaManager.SetFeedbackArea(true, "INVALID RUNWAY ID. BE SURE TO ENTER THE LEADING ZERO FOR SINGLE-DIGIT RUNWAYS");
                    break;
                }
 
                // Toggles one centerline: RemoveAll compares case-insensitively, and only when it
                // removed nothing is a new uppercased entry added, so "KXYZ 09L" twice leaves
                // none.
                if (DisplaySettings.VisibleCenterlines.RemoveAll(c =>
                        c.AirportId.Equals(tokens[1], StringComparison.CurrentCultureIgnoreCase) &&
                        c.RunwayId.Equals(tokens[2], StringComparison.CurrentCultureIgnoreCase)) == 0)
                {
                    DisplaySettings.VisibleCenterlines.Add(
                        new CenterlineInfo(tokens[1].ToUpper(), tokens[2].ToUpper()));
                }
 
                EventBus.Publish(this, ScopeMarkersUpdated.Instance, EventScope);
                break;
            case ".nocenterlines":
                DisplaySettings.VisibleCenterlines.Clear();
 
                EventBus.Publish(this, ScopeMarkersUpdated.Instance, EventScope);
                break;
            case ".showasrsites":
                // Toggles ASR sites without publishing any update event.
                DisplaySettings.ShowAsrSites = !DisplaySettings.ShowAsrSites;
                break;
            default:
                // Each result the processor reports is sent as a radio message through the command
                // bus.
                await mDotCommandProcessor.Process(rawMessage, result => mCommandBus.Handle(new SendRadioMessage.Command(result)));
                break;
        }
    }
 
    /// <summary>
    /// Fixes win over airports: the closest matching fix to the current display center is used
    /// first. The result is null when neither matches.
    /// </summary>
    private GeoPoint Locate(string fixOrAirportId)
    {
        var fix = mNavDataRepository.GetClosestMatchingFix(fixOrAirportId, DisplaySettings.Center);
        if (fix is not null)
        {
            return fix.Location;
        }
 
        var airport = mNavDataRepository.GetAirport(fixOrAirportId);
        if (airport is not null)
        {
            return airport.Location;
        }
 
        return null;
    }
 
    private void CycleRdbOffset()
    {
        // IndexOf returns -1 when the current offset is not in the list, which wraps to index 0
        // (D45). From the last entry, (6 + 1) % 7 = 0 also returns to D45.
        int previousOffsetIndex = sRdbOffsets.IndexOf(DisplaySettings.RdbOffset);
        int nextOffsetIndex = (previousOffsetIndex + 1) % sRdbOffsets.Count;
        DisplaySettings.RdbOffset = sRdbOffsets[nextOffsetIndex];
    }
 
    /// <summary>
    /// The defaults are copied into new dictionaries, so later edits to the settings do not change
    /// BcgExtensions.DEFAULTS; styles are then recalculated.
    /// </summary>
    private void ResetBcgs()
    {
        DisplaySettings.Bcgs = new Dictionary<Bcg, int>(BcgExtensions.DEFAULTS);
        DisplaySettings.BcgModifiers = new Dictionary<BcgModifier, int>(BcgExtensions.MODIFIER_DEFAULTS);
        EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
    }
 
    /// <summary>
    /// Exactly min parameters are required.
    /// </summary>
    private static void RequireParameterCount(string[] parameters, int min)
    {
        RequireParameterCount(parameters, min, min);
    }
 
    /// <summary>
    /// Too few parameters throws "MESSAGE TOO SHORT" and too many throws "MESSAGE TOO LONG";
    /// handlers pass 999 as the maximum for open-ended lists.
    /// </summary>
    private static void RequireParameterCount(string[] parameters, int min, int max)
    {
        if (parameters.Length < min)
        {
            throw new EramMessageException("MESSAGE TOO SHORT");
        }
 
        if (parameters.Length > max)
        {
            throw new EramMessageException("MESSAGE TOO LONG");
        }
    }
    
    /// <summary>
    /// Accepts "/N" (length), "N" (direction) or "D/N" (both), plus an optional target id.
    /// Returning false lets the message go on to the other handlers, for example "9/2 ABC1" sets
    /// direction 9 and length 2 for ground target ABC1.
    /// </summary>
    private bool TryProcessGroundTargetDataBlockSettings(string[] tokens)
    {
        if (tokens.Length is 0 or > 2)
        {
            return false;
        }
        
        LeaderDirection? direction = null;
        int? length = null;
        if (DataBlockLengthRegex().IsMatch(tokens[0]))
        {
            length = int.Parse(tokens[0].Substring(1));
        }
        else if (DataBlockDirectionRegex().IsMatch(tokens[0]))
        {
            direction = ParseLeaderDirection(tokens[0]);
        }
        else if (DataBlockLocationRegex().IsMatch(tokens[0]))
        {
            // For "3/2", [..1] is "3", the direction, and [2..] is "2", the length.
            direction = ParseLeaderDirection(tokens[0][..1]);
            length = int.Parse(tokens[0][2..]);
        }
        else
        {
            return false;
        }
 
        // Length is checked before the target lookup, so a bad length throws even when the target
        // id later fails to match.
        if (length is not null && !DraggableDataBlockHelper.IsValidLeaderLength(length.Value))
        {
            throw new EramMessageException("INVALID LENGTH");
        }
        
        // if a TID was provided then we are targeting a specific GT
        if (tokens.Length == 2)
        {
            // An unknown or badly formed target id returns false, passing the message on instead
            // of reporting an error.
            if (!AidRegex().IsMatch(tokens[1]))
            {
                return false;
            }
 
            var groundTarget = mGroundTargetRepository.Get(tokens[1]);
            if (groundTarget is null)
            {
                return false;
            }
            
            // Only the given parts change; a null direction or length is passed through for the
            // helper to keep from the existing offset.
            groundTarget.DataBlockOffset = DraggableDataBlockHelper.GetDataBlockOffset(groundTarget.DataBlockOffset, direction, length);
        }
        // otherwise, it applies to all GTs
        else
        {
            // Without a target id the values become the defaults for all ground targets, and each
            // current target's offset is recomputed as well.
            if (direction is not null)
            {
                DisplaySettings.GroundTargetLeaderDirection = direction.Value;
            }
        
            if (length is not null)
            {
                DisplaySettings.GroundTargetLeaderLength = length.Value;
            }

            mGroundTargetRepository.GetAll().ToList()
                .ForEach(gt => gt.DataBlockOffset = DraggableDataBlockHelper.GetDataBlockOffset(gt.DataBlockOffset, direction, length));
        }
 
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return true;
    }
 
    /// <summary>
    /// The digit is cast straight to LeaderDirection. The ERAM keyboard or the invert setting flips
    /// it, using the same condition BuildMessageProcessingDto sends to the server.
    /// </summary>
    private LeaderDirection ParseLeaderDirection(string input)
    {
        var inputDir = (LeaderDirection)int.Parse(input);
        if (mVcsKeyboardReader.IsEramKeyboardPresent || mGeneralSettings.InvertNumericKeypadEram)
        {
            return inputDir.Invert();
        }
        
        return inputDir;
    }

    /// <summary>
    /// Always reports handled, so SR never reaches the server-message path.
    /// </summary>
    private async Task<bool> ProcessSR(string[] parameters)
    {
        RequireParameterCount(parameters, 1);

        // SR ACID will retrieve a specific flight plan
        await mCommandBus.Handle(new RequestFlightPlan.Command(parameters[0].ToUpper()));

        return true;
    }

    private bool ProcessQD(string[] parameters)
    {
        RequireParameterCount(parameters, 1);

        // "QD 050B350" sets targets to a low of 50 and a high of 350 (as written, in the units
        // AltitudeBlock uses), and limited data blocks get a separately built block with the same
        // bounds.
        if (RegexUtils.IsMatch(parameters[0], @"^(\d\d\d)B(\d\d\d)$", out var match))
        {
            // QD ###b### will set the targets altitude to ### minimum and ### maximum
            AltitudeBlock altitudeLimits = new(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));

            if (!altitudeLimits.IsValid)
            {
                throw new EramMessageException("INVALID ALTITUDE LIMITS");
            }

            DisplaySettings.AltitudeLimitsTargets = altitudeLimits;
            DisplaySettings.AltitudeLimitsLdbs = new AltitudeBlock(altitudeLimits.Low, altitudeLimits.High);
            mMcaManager.SetFeedbackArea(false, "ACCEPT", "MODIFIED ALT LIMITS");
        }
        else
        {
            // Any other QD parameter is treated as an altimeter request; QD still reports handled
            // either way.
            ProcessAR(parameters);
        }

        return true;
    }
 
    /// <summary>
    /// Toggles an altimeter station: the id must be 3–4 uppercase letters or digits. The METAR key
    /// prefers the airport's ICAO id, then its FAA id, then the text as typed.
    /// </summary>
    private bool ProcessAR(string[] parameters)
    {
        RequireParameterCount(parameters, 1);
 
        string requestedAltimeterStation = parameters[0];
        if (!AirportIdRegex().IsMatch(requestedAltimeterStation))
        {
            throw new EramMessageException($"{requestedAltimeterStation} FORMAT");
        }
 
        var airport = mNavDataRepository.GetAirport(requestedAltimeterStation);
        string metarLookup = airport?.IcaoId ?? airport?.FaaId ?? requestedAltimeterStation;
        // Remove returning false means the station was not listed, so it is added and its METAR
        // monitored; a listed station is simply removed.
        if (!DisplaySettings.RequestedAltimeters.Remove(metarLookup))
        {
            DisplaySettings.RequestedAltimeters.Add(metarLookup);
 
            mMetarRepository.MonitorMetar(metarLookup);
        }
 
        mMcaManager.SetFeedbackArea(false, "ACCEPT", "ALTIMETER REQ");
 
        return true;
    }
 
    private async Task<bool> ProcessWR(string[] parameters)
    {
        RequireParameterCount(parameters, 1, 999);

        // A single parameter whose first character names a keyboard sector switches control to
        // that sector, except for the one already in use.
        if (parameters.Length == 1)
        {
            // check if this is a shortcut to switch areas
            if (EramKeyboardSector.TryGet(parameters[0][0], out var keyboardSector))
            {
                if (mSessionManager.CurrentSession.Profile.EramConfiguration.KeyboardSector == keyboardSector)
                {
                    throw new EramMessageException("CANNOT MODIFY CURRENT");
                }

                await mCommandBus.Handle(new TransferControl.Command(keyboardSector.GetBorderLine()));
                return true;
            }
        }
        
        // assume that this is in the format of 140.15 SP
        if (FrequencyHandoff.TryParse(parameters, out var result, out var failReason))
        {
            await mCommandBus.Handle(new ContactOtherSectorFrequency.Command(result.Frequency, result.SectorId));
            return true;
        }
        
        switch (failReason)
        {
            case FrequencyHandoff.ParseFailReason.NotEnoughParameters:
                throw new EramMessageException("MESSAGE TOO SHORT");
            case FrequencyHandoff.ParseFailReason.InvalidFrequencyFormat:
                throw new EramMessageException("FREQ FORMAT");
            case FrequencyHandoff.ParseFailReason.InvalidSectorId:
                throw new EramMessageException("INVALID SECTOR");
            default:
                throw new EramMessageException("PARSE ERROR");
        }
    }

    /// <summary>
    /// With no parameter, lists the facility's geomaps in the response area; with one, selects that
    /// map by case-insensitive name and resets map filters.
    /// </summary>
    private bool ProcessMR(string[] parameters)
    {
        RequireParameterCount(parameters, 0, 1);
        if (parameters.Length == 0)
        {
            if (mDisplayContext.Facility.EramConfiguration.GeoMaps.Count == 0)
            {
                EventBus.Publish(this, new ResponseAreaUpdateRequested("NO MAPS DEFINED"), EventScope);
            }
            else
            {
                string resultBuilder = "AVAILABLE GEOMAPS: " + string.Join(" ", mDisplayContext.Facility.EramConfiguration.GeoMaps.Select(m => m.Name));
                EventBus.Publish(this, new ResponseAreaUpdateRequested(resultBuilder), EventScope);
            }
        }
        else
        {
            string requestedMap = parameters[0];
            GeoMap map = mDisplayContext.Facility.EramConfiguration.GeoMaps.Find(m =>
                m.Name.Equals(requestedMap, StringComparison.CurrentCultureIgnoreCase));
            if (map is null)
            {
                throw new EramMessageException("MAP UNAVAILABLE");
            }
 
            DisplaySettings.ActiveGeoMap = map.Name;
            DisplaySettings.MapFilters = MapFilters.None;
            EventBus.Publish(this, ActiveGeoMapChanged.Instance, EventScope);
            mMcaManager.SetFeedbackArea(false, "ACCEPT", "MAP REQUEST", map.Name);
        }
 
        return true;
    }
 
    /// <summary>
    /// Handled locally only when every parameter is four digits; anything else returns false and
    /// goes to the server.
    /// </summary>
    private bool ProcessQB(string[] parameters)
    {
        RequireParameterCount(parameters, 1, 999);
        // to process QB, DT needs to see if it's a part of the QB BCN code list feature
        // or if it's setting the label bank
        foreach (var param in parameters)
        {
            if (!BeaconCodeTypeRegex().IsMatch(param))
            {
                return false;
            }
        }
 
        return ProcessBeaconCodeSelectionListUpdate(parameters);
    }
 
    /// <summary>
    /// Digits 8 and 9 pass the four-digit check in ProcessQB but fail here, so "QB 1200 8000"
    /// throws "BCN CODE FORMAT" and changes nothing.
    /// </summary>
    private bool ProcessBeaconCodeSelectionListUpdate(string[] parameters)
    {
        List<int> codes = new();
        foreach (string param in parameters)
        {
            if (!BeaconRegex().IsMatch(param))
            {
                throw new EramMessageException("BCN CODE FORMAT");
            }
 
            // Codes are stored as the decimal value of their digits, so "0400" is stored as 400.
            codes.Add(int.Parse(param));
        }
 
        if (codes.Count == 0)
        {
            throw new EramMessageException("MESSAGE TOO SHORT");
        }
 
        // At most nine codes are accepted per message.
        if (codes.Count > 9)
        {
            throw new EramMessageException("MESSAGE TOO LONG");
        }
 
        // Each code toggles in order, so a code given twice in one message ends where it started.
        foreach (var code in codes)
        {
            if (!mSessionManager.CurrentSession.Profile.SelectedBeaconCodes.Remove(code))
            {
                mSessionManager.CurrentSession.Profile.SelectedBeaconCodes.Add(code);
            }
        }
 
        mMcaManager.SetFeedbackArea(false, "ACCEPT", "BC LIST UPDATE");
        return true;
    }
 
    /// <summary>
    /// Requires a connection; server feedback is shown as an error when the result is not a
    /// success, and any response text goes to the response area.
    /// </summary>
    private async Task SendMessageToServer(ProcessEramMessageDto messageProcessingDto)
    {
        if (!mNetworkClient.IsConnected)
        {
            throw new EramMessageException("NOT CONNECTED");
        }

        var result = await mNetworkClient.Hub.ProcessEramMessage(messageProcessingDto);
        mMcaManager.SetFeedbackArea(!result.IsSuccess, result.Feedback.ToArray());

        if (result.Response is not null)
        {
            EventBus.Publish(this, new ResponseAreaUpdateRequested(result.Response), EventScope);
        }
    }
 
    /// <summary>
    /// Consecutive characters are joined into one text element, while spaces and picks end the
    /// current run. Spaces are dropped, so Q,T,space,D,space,pick,A,A,L,1 gives "QT", "D", pick,
    /// "AAL1".
    /// </summary>
    private ProcessEramMessageDto BuildMessageProcessingDto()
    {
        var elements = new List<EramMessageElement>();
        var chars = new StringBuilder();
        foreach (var element in mMcaManager.InputElements)
        {
            if (element.ToString() == " " || element is not InputElementChar)
            {
                if (chars.Length > 0)
                {
                    elements.Add(new EramMessageElement(chars.ToString(), null, null, null, null, null, null));
                    chars.Clear();
                }
 
                if (element.ToString() == " ")
                {
                    continue;
                }
            }
 
            if (element is InputElementChar inputElementChar)
            {
                chars.Append(inputElementChar.ToString());
            }
            else if (element is InputElementPick inputElementPick)
            {
                elements.Add(new EramMessageElement(null, inputElementPick.FdbTrack, inputElementPick.CdbTrack, inputElementPick.PairedBeaconTarget, inputElementPick.UnpairedBeaconTarget, inputElementPick.PrimaryTargetSymbol, inputElementPick.Location));
            }
        }
 
        // Flushes the trailing run of characters, which has no space or pick after it to end it.
        if (chars.Length > 0)
        {
            elements.Add(new EramMessageElement(chars.ToString(), null, null, null, null, null, null));
        }
 
        return new ProcessEramMessageDto(EramPositionTypeDto.Other, elements, mVcsKeyboardReader.IsEramKeyboardPresent || mGeneralSettings.InvertNumericKeypadEram);
    }
 
    /// <summary>
    /// Steps the velocity vector length through 0, 1, 2, 4, 8; stepping past either end plays the
    /// error sound. Any other current value returns silently without a change.
    /// </summary>
    public async Task ModifyVelocityVectorLength(bool decrease)
    {
        if (mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive)
        {
            mSoundManager.Play(SoundEvent.Error);
            return;
        }
 
        int newLength;
        switch (SectorConfiguration.VelocityVectorLength)
        {
            case 0:
                if (decrease)
                {
                    mSoundManager.Play(SoundEvent.Error);
                    return;
                }
 
                newLength = 1;
                break;
            case 1:
                newLength = decrease ? 0 : 2;
                break;
            case 2:
                newLength = decrease ? 1 : 4;
                break;
            case 4:
                newLength = decrease ? 2 : 8;
                break;
            case 8:
                if (decrease)
                {
                    newLength = 4;
                }
                else
                {
                    mSoundManager.Play(SoundEvent.Error);
                    return;
                }
 
                break;
            default:
                return;
        }

        await mSectorConfigurationManager.SetVelocityVectorLength(newLength);
    }
 
    /// <summary>
    /// Standard dispose pattern: the event bus registration is released only when called from
    /// Dispose().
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
    /// Three or four uppercase letters or digits; lowercase fails, so callers uppercase first where
    /// needed.
    /// </summary>
    [GeneratedRegex("^[\\dA-Z]{3,4}$")]
    private static partial Regex AirportIdRegex();
 
    /// <summary>
    /// Two digits, the first 0–3, then an optional L, R or C: "09L" matches, "9L" does not.
    /// </summary>
    [GeneratedRegex("^[0-3]\\d(L|R|C)?$")]
    private static partial Regex RunwayIdRegex();
    
    /// <summary>
    /// A slash and one digit, such as "/3".
    /// </summary>
    [GeneratedRegex("^/[0-9]$")]
    private static partial Regex DataBlockLengthRegex();
 
    /// <summary>
    /// A single digit 1–9; 0 is not a direction.
    /// </summary>
    [GeneratedRegex("^[1-9]$")]
    private static partial Regex DataBlockDirectionRegex();
    
    /// <summary>
    /// Direction digit 1–9, slash, length digit, such as "3/2".
    /// </summary>
    [GeneratedRegex("^[1-9]/[0-9]$")]
    private static partial Regex DataBlockLocationRegex();
    
    /// <summary>
    /// Two to ten uppercase letters or digits.
    /// </summary>
    [GeneratedRegex("^[A-Z0-9]{2,10}$")]
    private static partial Regex AidRegex();

    /// <summary>
    /// Any four digits, used only to decide whether QB is handled locally.
    /// </summary>
    [GeneratedRegex("^\\d\\d\\d\\d$")]
    private static partial Regex BeaconCodeTypeRegex();
 
    /// <summary>
    /// Exactly four digits 0–7.
    /// </summary>
    [GeneratedRegex("^[0-7]{4}$")]
    private static partial Regex BeaconRegex();
}
