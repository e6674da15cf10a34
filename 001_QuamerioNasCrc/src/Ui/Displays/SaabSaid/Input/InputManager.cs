/*
 * Turns keyboard, mouse and slew input into a single current SaabSaidCommand, checks its entries
 * when it completes, and applies the result to window settings, the current preference set, local
 * track state or hub calls. Key and slew handlers fill in the command, and HandleEnter or a slew
 * whose ProcessOn flag is set leads to ProcessCommand, which picks a Process method by
 * Command.Type. Most Process methods end with SetCommand, which builds a fresh command, carries
 * selections over when asked, updates cursor visibility and clipping, and publishes change and
 * redraw events. Changes to adjustable values first hand the old value to
 * mUndoManager.SetStoredSetting, and other actions clear the stored setting. CaptureMouse and
 * ReleaseMouse share clip state, so the clip that was in force before the first capture comes back
 * when the mouse is released.
 */
#pragma warning disable CA1416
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
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine;
using RequestFlightPlanCommand = Quamerio.Nas.Crc.Commands.RequestFlightPlan.Command;
using SendRadioMessageCommand = Quamerio.Nas.Crc.Commands.SendRadioMessage.Command;
using SetVoiceTypeCommand = Quamerio.Nas.Crc.Commands.SetVoiceType.Command;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;

public partial class InputManager : IInputManager, IClipsMouse, IDisposable
{
	/// <summary>
	/// The fields below are the collaborators passed to the constructor. The instance keeps them
	/// for its whole life and never reassigns them.
	/// </summary>
	private readonly SaabSaidDisplayContext mDisplayContext;
	private readonly GeneralSettings mGeneralSettings;
	private readonly ICommandBus mCommandBus;
	private readonly ISaabSaidTrackRepository mTrackRepository;
	private readonly ISaabSaidTempDataRepository mTempDataRepository;
	private readonly ISaabSaidTempDataPresetRepository mPresetRepository;
	private readonly IDotCommandProcessor mDotCommandProcessor;
	private readonly INetworkClient mNetworkClient;
	private readonly ISessionManager mSessionManager;
	private readonly ISaabSaidWindowManager mWindowManager;
	private readonly ISaabSaidUndoManager mUndoManager;
	private readonly IPrefSetManager mPrefSetManager;

	/// <summary>
	/// Holds the cursor clip that was in force before the first CaptureMouse since the last
	/// release. Later captures leave it alone through ??=, so nested captures still return to the
	/// oldest clip. ReleaseMouse restores it and sets it back to null.
	/// </summary>
	private Rectangle? mPreviousMouseClipRect;
	/// <summary>
	/// Holds the screen rectangle of the latest capture, so RestoreMouseCapture can apply it again
	/// after something else changes the clip.
	/// </summary>
	private Rectangle mCurrentMouseClipRect;
	/// <summary>
	/// Holds the cursor position saved when a Box capture starts. ResetMouse moves the cursor back
	/// to it and clears it, so the cursor ends where it was before the drag.
	/// </summary>
	private Point? mMouseClickLoc;
	/// <summary>
	/// Holds the screen point of client (50,50), which is the centre of the 100x100 box used by Box
	/// captures. HandleMouseMove measures each move from this point and then puts the cursor back
	/// on it.
	/// </summary>
	private Point mCursorBoxCenter;
	/// <summary>
	/// Records whether the cursor is hidden, so HideCursor and ShowCursor never call GCursor.Hide
	/// or GCursor.Show twice in a row.
	/// </summary>
	private bool mCursorIsHidden;

	private bool mIsDisposed;

	/// <summary>
	/// True for observers and when no server session is active. Process methods that send to the
	/// hub or change shared data check it and answer NOT ALLOWED IN CURRENT STATE instead of
	/// acting.
	/// </summary>
	public bool IsReadonly => mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive;

	private SaabSaidDisplaySettings DisplaySettings => mDisplayContext.Settings;
	private int EventScope => DisplaySettings.EventScope;
	private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

	/// <summary>
	/// The null-forgiving operators assume the window manager always has an active window and a
	/// main window whenever these properties are read.
	/// </summary>
	private SaabSaidWindow ActiveWindow => mWindowManager.ActiveWindow!;
	private SaabSaidWindowSettings ActiveWindowSettings => mWindowManager.ActiveWindow!.Settings;
	/// <summary>
	/// Converts between main-window client coordinates and screen coordinates for every clip
	/// rectangle and cursor move.
	/// </summary>
	private DisplayEngine MainEngine => mWindowManager.MainWindow!.Engine;

	private string FacilityId => mDisplayContext.Facility.Id;

	public bool IsMouseClipped { get; private set; }

	/// <summary>
	/// Starts as an idle None command with no stored setting and no entries. SetCommand replaces
	/// the whole object instead of changing its type, so per-command state such as entries and
	/// selections resets unless it is carried over on purpose.
	/// </summary>
	public SaabSaidCommand Command { get; private set; } = new SaabSaidCommand(SaabSaidCommandType.None, null, null);

	/// <summary>
	/// Always stored upper-cased by ShowSystemResponse. An empty string means no response is shown.
	/// </summary>
	public string SystemResponse { get; private set; } = "";

	// Cursor Button Properties
	private Rectangle mDcbMenuBounds = Rectangle.Empty;
	/// <summary>
	/// This field and mDcbMenuBounds are set only by SaabSaidDcbResized. Until that event arrives
	/// they are empty, so a Dcb, TempDataPresets or PrefSets capture before then clips to an empty
	/// rectangle at the origin.
	/// </summary>
	private Size mDcbButtonSize = Size.Empty;

	/// <summary>
	/// Holds the window centre from before the first drag of a map reposition. A left click hands
	/// it to the undo manager and clears it, so the whole drag undoes as one step.
	/// </summary>
	private GeoPoint? mOriginalCenter;

	public InputManager(
		SaabSaidDisplayContext displayContext,
		GeneralSettings generalSettings,
		ICommandBus commandBus,
		ISaabSaidTrackRepository trackRepository,
		IDotCommandProcessor dotCommandProcessor,
		INetworkClient networkClient,
		ISaabSaidTempDataRepository tempDataRepository,
		ISaabSaidTempDataPresetRepository presetRepository,
		ISessionManager sessionManager,
		ISaabSaidWindowManager windowManager,
		ISaabSaidUndoManager undoManager,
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
		mWindowManager = windowManager;
		mUndoManager = undoManager;
		mPrefSetManager = prefSetManager;

		// Subscribes this instance to the display's event scope so the HandleEvent overloads
		// receive events. Dispose unregisters it.
		EventBus.Register(this, EventScope);

		// If MSDP (QUAMERIO) is not connected when starting, show the MSDP failure text.
		if (!mNetworkClient.IsConnected)
		{
			ShowSystemResponse("MSDP COMMS FAIL START");
		}
	}

	/*
	 Event Handling
	*/

	public async Task HandleEvent(DisplayClicked evt)
	{
		// The slewed location is always stored, even when the command does not act on display
		// slews, so a later Enter or reposition can still read Command.SlewedLocation.
		Command.SlewedLocation = evt.Location;

		if (Command.ProcessOnDisplaySlew)
		{
			// Passes the positional flag for fromDisplaySlew, so ProcessCommand checks
			// ProcessOnDisplaySlew against the same command.
			await ProcessCommand(false, false, false, true);
		}
	}

	public void HandleEvent(SaabSaidDcbResized evt)
	{
		// Keeps the latest DCB geometry for CaptureCursor, which works out the Dcb, preset and
		// pref set clip rectangles from it.
		mDcbMenuBounds = evt.CurrentMenuBounds;
		mDcbButtonSize = evt.ButtonSize;
	}

	public void HandleEvent(ConnectionStateChanged evt)
	{
		// Disconnecting shows the start text again and Connected shows the end text. All other
		// connection states leave the response unchanged.
		if (evt.ConnectionState == ConnectionState.Disconnecting)
		{
			ShowSystemResponse("MSDP COMMS FAIL START");
			return;
		}

		if (evt.ConnectionState == ConnectionState.Connected)
		{
			ShowSystemResponse("MSDP COMMS FAIL END");
		}
	}

	public async Task HandleIconSlew(ISelectableIcon selectableIcon, bool fromCoastList = false, bool isRightClick = false)
	{
		// The slewed icon is stored before anything else, so GetSelectedTrack and any Process
		// method that runs later read this icon.
		Command.SelectedIcon = selectableIcon;

		var track = GetSelectedTrack();

		// A right click on an editable track while no command is active opens EditDatablockFields
		// with seven entries in a fixed order: callsign, beacon, category, type, fix, scratchpad 1
		// and scratchpad 2. ProcessEditDbFields reads them by index 0 to 6, so the order must
		// match. The beacon is padded to four digits, so 42 becomes "0042", and a missing beacon
		// becomes "".
		if (track != null && isRightClick && track.CanEditDbFields && Command.Type == SaabSaidCommandType.None)
		{
			SetCommand(SaabSaidCommandType.EditDatablockFields,
				new[]
				{
					track.Callsign,
					track.BeaconCode.HasValue ? $"{track.BeaconCode:0000}" : "",
					track.Category,
					track.AircraftType,
					track.Fix,
					track.Scratchpad1,
					track.Scratchpad2
				});
			return;
		}

		// A right click that did not open field editing does nothing more. Only left-button slews
		// can process a command.
		if (!isRightClick && Command.ProcessOnIconSlew)
		{
			// Passes fromIconSlew, plus fromCoastList when the slew came from the coast list, so
			// ProcessCommand can also check ProcessOnCoastListSlew.
			await ProcessCommand(false, true, fromCoastList);
		}
	}

	public async Task HandleTempDataSlew(ITempDataObject tempData)
	{
		// The temp data is stored even when the command does not process on this slew, so commands
		// such as SaveTempDataPreset can use it later or carry it into the next command.
		Command.SelectedTempData = tempData;

		if (Command.ProcessOnTempDataSlew)
		{
			// Sets only the fromTempDataSlew flag.
			await ProcessCommand(false, false, false, false, true);
		}
	}

	public void HandlePrefSetSlew(string id)
	{
		// DeletePrefSet takes only the slewed id as its first entry. ModifyPrefSet also fills the
		// second entry with the set's title when the manager knows it. Any other command type
		// ignores pref set slews.
		if (Command.Type == SaabSaidCommandType.DeletePrefSet)
		{
			Command.SetEntry(0, id);
			return;
		}

		if (Command.Type == SaabSaidCommandType.ModifyPrefSet)
		{
			Command.SetEntry(0, id);
			var title = mPrefSetManager.GetTitle(id);
			if (title != null)
			{
				Command.SetEntry(1, title);
			}
		}
	}

	public async Task HandleTempDataPresetSlew(SaabSaidTempDataPresetDto tempDataPreset)
	{
		// The preset is stored first, so ProcessDeleteTempDataPreset can use it when the slew
		// triggers processing.
		Command.SelectedTempDataPreset = tempDataPreset;

		if (Command.ProcessOnTempDataPresetSlew)
		{
			// Sets only the fromTempDataPresetSlew flag.
			await ProcessCommand(false, false, false, false, false, true);
		}
	}

	public async Task HandleWindowSlew(SaabSaidWindow window)
	{
		// The slewed window is stored for ProcessDeleteWindow, which reads it with a
		// null-forgiving operator.
		Command.SlewedWindow = window;

		if (Command.ProcessOnWindowSlew)
		{
			// Sets only the fromWindowSlew flag.
			await ProcessCommand(false, false, false, false, false, false, true);
		}
	}

	/*
	 Key Events
	*/

	public void HandlePreviewKeyDown(KeyEventArgs e)
	{
		// Arrow keys are left unhandled at the preview stage, so the later key-down handling still
		// receives them and HandleKeyDown can pass them to Command.HandleArrow.
		if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Left)
		{
			e.Handled = false;
		}
	}

	public async Task HandleKeyDown(KeyEventArgs e)
	{
		// Control alone counts only while no command is active. Ctrl+F6, Ctrl+F9 and Ctrl+Home
		// start their actions, and every other Ctrl key is consumed here without effect.
		if (e.KeyModifiers == KeyModifiers.Control)
		{
			if (Command.Type != SaabSaidCommandType.None)
			{
				return;
			}

			switch (e.Key)
			{
				case Key.F6:
					SetCommand(SaabSaidCommandType.RecallFlightPlan, (string[])null, null, true);
					break;
				case Key.F9:
					SetCommand(SaabSaidCommandType.SetVoiceType, (string[])null, null, true);
					break;
				case Key.Home:
					ResetDefaultsRequested();
					break;
			}

			return;
		}

		// Ctrl+Shift+C is checked before the general modifier filter below, because that filter
		// would otherwise drop it.
		if (Command.Type == SaabSaidCommandType.None && e.Key == Key.C && e.KeyModifiers == (KeyModifiers.Control | KeyModifiers.Shift))
		{
			SetCommand(SaabSaidCommandType.CursorLocation);
			return;
		}

		// Any other modifier combination, such as Shift or Alt, is ignored from here on.
		if (e.KeyModifiers != KeyModifiers.None)
		{
			return;
		}

		// F-key accelerators work only from the idle state. After this switch control falls
		// through to the checks below, but those act only on Tools, Prefs or non-F keys, so an
		// accelerator is not processed twice.
		if (Command.Type == SaabSaidCommandType.None)
		{
			switch (e.Key)
			{
				case Key.F1:
					SetCommand(SaabSaidCommandType.SetPrefSet, (string[])null, null, true);
					break;
				case Key.F3:
					SetCommand(SaabSaidCommandType.InitiateControl, (string[])null, null, true);
					break;
				case Key.F4:
					SetCommand(SaabSaidCommandType.SuspendTrack, (string[])null, null, true);
					break;
				case Key.F5:
					SetCommand(SaabSaidCommandType.TerminateTrack, (string[])null, null, true);
					break;
				case Key.F6:
					// F6 saves the current data-block flag for undo, flips it for the active
					// window, and clears each track's and text's own override for that window, so
					// every data block follows the new window setting.
					mUndoManager.SetStoredSetting(SettingType.ShowDataBlocks, ActiveWindowSettings.ShowDataBlocks);
					ActiveWindowSettings.ShowDataBlocks = !ActiveWindowSettings.ShowDataBlocks;
					mTrackRepository.GetAll().ToList()
						.ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id, null));
					mTempDataRepository.GetAllText().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id, null));
					EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
					break;
				case Key.F7:
					SetCommand(SaabSaidCommandType.MultiCommand, (string[])null, null, true);
					break;
				case Key.F8:
					// F8 saves the current centre before reposition starts, so undo returns the
					// map to where it was before the drag.
					mUndoManager.SetStoredSetting(SettingType.MapReposition, ActiveWindowSettings.Center);
					SetCommand(SaabSaidCommandType.MapReposition, (string[])null, null, true);
					break;
				case Key.F9:
					HandleUndoRequested();
					break;
				case Key.F10:
					// F10 toggles night mode. It clears the stored setting, so a later undo does
					// not revert an older, unrelated change.
					mUndoManager.ClearStoredSetting();
					e.Handled = true;
					DisplaySettings.NightMode = !DisplaySettings.NightMode;
					EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
					break;
				case Key.F11:
					// The window count includes the main window, so subtracting one counts the
					// insets. For example, with a limit of 2 and three windows, 2 >= 2 and F11
					// does nothing.
					if (CurrentPrefSet.Windows.Count - 1 >= SaabSaidDisplayContext.MAX_NUM_INSET_WINDOWS)
					{
						break;
					}

					SetCommand(SaabSaidCommandType.NewWindow, (string[])null, null, true);
					EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);

					break;
			}
		}

		// Inside the Tools menu, F8 opens the tools version of map reposition. fromAccelerator is
		// false here, so PreviousCommand is not forced to None.
		if (Command.Type == SaabSaidCommandType.Tools && e.Key == Key.F8)
		{
			SetCommand(SaabSaidCommandType.ToolsMapReposition, (string[])null, null, false);
			return;
		}

		// Inside the Prefs menu, F1 opens SetPrefSet without resetting PreviousCommand, unlike the
		// idle F1 accelerator.
		if (Command.Type == SaabSaidCommandType.Prefs && e.Key == Key.F1)
		{
			SetCommand(SaabSaidCommandType.SetPrefSet, (string[])null, null, false);
			return;
		}

		switch (e.Key)
		{
			// Escape first restores any value the command changed live from its stored setting,
			// then returns to the previous command.
			case Key.Escape:
				RevertSetting();
				SetCommand(Command.PreviousCommand);
				break;
			// Backspace reverts the live change and clears the response before editing, so a stale
			// error does not stay on screen while the user corrects the entry.
			case Key.Back:
				RevertSetting();
				ClearSystemResponse();
				//backspace returns a bool for whether to revert the command, return to the previous command
				if (Command.HandleBackspace())
				{
					SetCommand(Command.PreviousCommand);
				}

				break;
			// Delete edits the entry in place and never leaves the command.
			case Key.Delete:
				ClearSystemResponse();
				Command.HandleDelete();
				break;
			// Arrow keys move within the command's entries or values, and the display is redrawn
			// so the change shows at once.
			case Key.Down:
			case Key.Left:
			case Key.Right:
			case Key.Up:
				Command.HandleArrow(e.Key);
				EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
				break;
			// Enter always asks for a redraw, whether or not the command was processed.
			case Key.Enter:

				//handle enter returns a bool for whether to process the command
				if (Command.HandleEnter())
				{
					await ProcessCommand(true);
				}

				EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
				break;
			case Key.Home:
				// Home while idle opens a dot command with CONTACTME already entered.
				if (Command.Type == SaabSaidCommandType.None)
				{
					SetCommand(SaabSaidCommandType.DotCommand, new[] { "CONTACTME" });
				}

				break;
		}
	}

	public void HandleKeyPress(TextInputEventArgs e)
	{
		// Input is upper-cased and then filtered by CommandTypeRegex, which admits letters,
		// digits, space, '.' and '/'. Any other character is dropped before the system response is
		// cleared, so the current response stays on screen.
		var keyChar = char.ToUpper(e.KeyChar());

		if (!CommandTypeRegex().IsMatch(keyChar.ToString()))
		{
			return;
		}

		ClearSystemResponse();

		// The first key typed while idle picks the command type. A digit starts
		// ChangeLeaderDirection with that digit, '/' starts ChangeLeaderLengths and '.' starts
		// DotCommand. A letter or a space starts TagTarget with the character as its first entry.
		if (Command.Type == SaabSaidCommandType.None)
		{
			if (char.IsNumber(keyChar))
			{
				SetCommand(SaabSaidCommandType.ChangeLeaderDirection, new[] { keyChar.ToString() });
			}
			else if (keyChar == '/')
			{
				SetCommand(SaabSaidCommandType.ChangeLeaderLengths);
			}
			else if (keyChar == '.')
			{
				SetCommand(SaabSaidCommandType.DotCommand);
			}
			else
			{
				SetCommand(SaabSaidCommandType.TagTarget, new[] { keyChar.ToString() });
			}
		}
		else if (Command.Type == SaabSaidCommandType.MultiCommand && string.IsNullOrEmpty(Command.FirstEntry))
		{
			switch (keyChar)
			{
				case 'C':
					SetCommand(SaabSaidCommandType.MultiCoastReposition);
					break;
				case 'P':
					SetCommand(SaabSaidCommandType.MultiPreviewReposition);
					break;
				default:
					Command.HandleTextEntry(char.ToUpper(e.KeyChar()));
					break;
			}
		}
		else
		{
			Command.HandleTextEntry(char.ToUpper(e.KeyChar()));
		}
	}

	public void HandleMouseDown(CRCMouseEventArgs e)
	{
		// Only the left button matters. Other buttons are ignored even during map reposition.
		if (e.Button != MouseButton.Left)
		{
			return;
		}

		// A left click ends map reposition. The centre from before the first drag goes to the undo
		// manager once and is then cleared, so the next reposition records a fresh original.
		if (Command.Type.IsMapRpos())
		{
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
		// Outside map reposition, or when the cursor already sits on the box centre (for example
		// right after being put back), there is nothing to pan.
		if (!Command.Type.IsMapRpos() || GCursor.Position == mCursorBoxCenter)
		{
			return;
		}

		if (mOriginalCenter == null)
		{
			// Saves the centre only on the first move of a drag, so the undo value is the starting
			// position and not an intermediate one.
			mOriginalCenter = ActiveWindowSettings.Center;
		}

		// The offset from the box centre is read, the cursor is put back on the centre, and the
		// map centre moves the opposite way. For example, with centre (500,300), the cursor at
		// (510,295) gives an offset of (10,-5). A current centre point of (400,400) then becomes
		// (390,405), so the content follows the cursor.
		var originalPosition = GCursor.Position;
		GCursor.Position = mCursorBoxCenter;

		var currentCenter = ActiveWindow.Engine.GeoPointToPoint(ActiveWindowSettings.Center);
		var xDiff = originalPosition.X - mCursorBoxCenter.X;
		var yDiff = originalPosition.Y - mCursorBoxCenter.Y;
		var newCenter = new Point(currentCenter.X - xDiff, currentCenter.Y - yDiff);

		ActiveWindow.Engine.SetCenter(ActiveWindowSettings, newCenter);
	}

	public void HandleMouseWheel(CRCMouseWheelEventArgs e)
	{
		// Passes true when the wheel moves down (negative Y delta) and false otherwise. The
		// command decides what to change, and a redraw follows.
		Command.HandleMouseWheel(e.Delta.Y < 0);
		EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
	}

	public void ShowSystemResponse(string response)
	{
		// Upper-cases the text and asks for a redraw, so every caller's message appears at once in
		// a consistent case.
		SystemResponse = response.ToUpper();

		EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
	}

	public void ClearSystemResponse()
	{
		// Clearing is the same as showing an empty response, so it also triggers a redraw.
		ShowSystemResponse(string.Empty);
	}

	public void SetCommand(SaabSaidCommandType newCommandType, string response)
	{
		// Shortcut for changing command with a response and no entries. The string is passed as
		// the response, not as an entry.
		SetCommand(newCommandType, null, response);
	}

	public void SetCommand(
		SaabSaidCommandType newCommandType,
		string[]? entries = null,
		string? response = null,
		bool fromAccelerator = false)
	{
		// The old command is kept for carrying selections over and for the SaabSaidCommandChanged
		// event, which receives both old and new.
		var prevCommand = Command;
		// A given response replaces the current text. Without one the text is cleared, so each
		// command change either shows its own message or none.
		if (response != null)
		{
			ShowSystemResponse(response);
		}
		else
		{
			ClearSystemResponse();
		}

		// The new command gets a snapshot of the value it may change, taken now from
		// GetStoredSetting, so Escape and Backspace can revert to the value in place before the
		// command started.
		Command = new SaabSaidCommand(newCommandType, GetStoredSetting(newCommandType), entries);

		// Only commands that ask for it inherit the previous slewed temp data, icon and preset.
		// Other commands start with no selection.
		if (Command.TransferSelectedData)
		{
			Command.SelectedTempData = prevCommand.SelectedTempData;
			Command.SelectedIcon = prevCommand.SelectedIcon;
			Command.SelectedTempDataPreset = prevCommand.SelectedTempDataPreset;
		}

		// Accelerator-started commands return to idle when they finish or are cancelled, instead
		// of to whatever was active before.
		if (fromAccelerator)
		{
			//setting the command from an accelerator should reset the previous command to NONE
			Command.PreviousCommand = SaabSaidCommandType.None;
		}

		// The order matters. UpdateCursor releases the clip for every capture type except Point
		// and Box, and CaptureCursor then captures again for the DCB, list, screen and window
		// types. A Dcb command is therefore first released to the original clip and then clipped
		// to the menu.
		UpdateCursor();
		CaptureCursor();

		// Listeners get the change before the redraw request, so the redraw sees the new command.
		EventBus.Publish(this, new SaabSaidCommandChanged(prevCommand, Command), EventScope);
		EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
	}

	private StoredSetting? GetStoredSetting(SaabSaidCommandType commandType)
	{
		// Maps each command that adjusts a value to a snapshot of that value tagged with the
		// active window's id. Tools variants share the plain setting types. Trait-area commands
		// read mDisplayContext.SelectedDbArea with a null-forgiving operator, so an area must be
		// selected before such a command is set. Every other type gets null and cannot be
		// reverted.
		var storable = commandType switch
		{
			SaabSaidCommandType.Range => new StoredSetting(
				SettingType.Range, ActiveWindowSettings.Range,
				ActiveWindow.Id),
			SaabSaidCommandType.MapReposition => new StoredSetting(
				SettingType.MapReposition,
				ActiveWindowSettings.Center, ActiveWindow.Id),
			SaabSaidCommandType.Rotate => new StoredSetting(
				SettingType.Rotation, ActiveWindowSettings.Rotation,
				ActiveWindow.Id),
			SaabSaidCommandType.HoldBarsBrightness => new StoredSetting(
				SettingType.HoldBarsBrightness, ActiveWindowSettings.HoldBarsBrightness, ActiveWindow.Id),
			SaabSaidCommandType.MovementAreasBrightness => new StoredSetting(
				SettingType.MovementAreasBrightness, ActiveWindowSettings.MovementAreasBrightness, ActiveWindow.Id),
			SaabSaidCommandType.BackgroundBrightness => new StoredSetting(
				SettingType.BackgroundBrightness, ActiveWindowSettings.BackgroundBrightness, ActiveWindow.Id),
			SaabSaidCommandType.TrackBrightness => new StoredSetting(
				SettingType.TrackBrightness, ActiveWindowSettings.TrackBrightness, ActiveWindow.Id),
			SaabSaidCommandType.DataBlocksBrightness => new StoredSetting(
				SettingType.DataBlocksBrightness, ActiveWindowSettings.DataBlocksBrightness, ActiveWindow.Id),
			SaabSaidCommandType.ListsBrightness => new StoredSetting(
				SettingType.ListsBrightness, CurrentPrefSet.ListsBrightness, ActiveWindow.Id),
			SaabSaidCommandType.TempMapAreasBrightness => new StoredSetting(
				SettingType.TempMapAreasBrightness, ActiveWindowSettings.TempMapAreasBrightness, ActiveWindow.Id),
			SaabSaidCommandType.TempMapTextBrightness => new StoredSetting(
				SettingType.TempMapTextBrightness, ActiveWindowSettings.TempMapTextBrightness, ActiveWindow.Id),
			SaabSaidCommandType.DcbBrightness => new StoredSetting(
				SettingType.DcbBrightness, CurrentPrefSet.DcbBrightness, ActiveWindow.Id),
			SaabSaidCommandType.DataBlockCharSize => new StoredSetting(
				SettingType.DataBlockCharSize, ActiveWindowSettings.DataBlockCharSize, ActiveWindow.Id),
			SaabSaidCommandType.DcbCharSize => new StoredSetting(
				SettingType.DcbCharSize, CurrentPrefSet.DcbCharSize, ActiveWindow.Id),
			SaabSaidCommandType.CoastSuspendCharSize => new StoredSetting(
				SettingType.CoastSuspendCharSize, CurrentPrefSet.CoastSuspendCharSize, ActiveWindow.Id),
			SaabSaidCommandType.TempDataCharSize => new StoredSetting(
				SettingType.TempDataCharSize, ActiveWindowSettings.TempDataCharSize, ActiveWindow.Id),
			SaabSaidCommandType.PreviewAreaCharSize => new StoredSetting(
				SettingType.PreviewAreaCharSize, CurrentPrefSet.PreviewAreaCharSize, ActiveWindow.Id),
			SaabSaidCommandType.ToolsRange => new StoredSetting(
				SettingType.Range, ActiveWindowSettings.Range,
				ActiveWindow.Id),
			SaabSaidCommandType.ToolsMapReposition => new StoredSetting(
				SettingType.MapReposition, ActiveWindowSettings.Center,
				ActiveWindow.Id),
			SaabSaidCommandType.ToolsRotate => new StoredSetting(
				SettingType.Rotation, ActiveWindowSettings.Rotation,
				ActiveWindow.Id),
			SaabSaidCommandType.History => new StoredSetting(
				SettingType.HistoryLength, ActiveWindowSettings.HistoryLength, ActiveWindow.Id),
			SaabSaidCommandType.VectorLength => new StoredSetting(
				SettingType.VectorLength, CurrentPrefSet.VectorLength, ActiveWindow.Id),
			SaabSaidCommandType.LeaderLength => new StoredSetting(
				SettingType.LeaderLength, ActiveWindowSettings.LeaderLength, ActiveWindow.Id),
			SaabSaidCommandType.DefineTraitAreaDbCharSize => new StoredSetting(
				SettingType.DbAreaDbCharSize, mDisplayContext.SelectedDbArea!.Traits.DataBlocksCharSize,
				ActiveWindow.Id),
			SaabSaidCommandType.DefineTraitAreaDbBrightness => new StoredSetting(
				SettingType.DbAreaDbBrightness, mDisplayContext.SelectedDbArea!.Traits.DataBlocksBrightness,
				ActiveWindow.Id),
			SaabSaidCommandType.DefineTraitAreaLeaderLength => new StoredSetting(
				SettingType.DbAreaLeaderLength, mDisplayContext.SelectedDbArea!.Traits.LeaderLength,
				ActiveWindow.Id),
			SaabSaidCommandType.DefineTraitAreaLeaderDirection => new StoredSetting(
				SettingType.DbAreaLeaderDirection, mDisplayContext.SelectedDbArea!.Traits.LeaderDirection,
				ActiveWindow.Id),
			SaabSaidCommandType.ModifyTraitAreaDbCharSize => new StoredSetting(
				SettingType.DbAreaDbCharSize, mDisplayContext.SelectedDbArea!.Traits.DataBlocksCharSize,
				ActiveWindow.Id),
			SaabSaidCommandType.ModifyTraitAreaDbBrightness => new StoredSetting(
				SettingType.DbAreaDbBrightness,
				mDisplayContext.SelectedDbArea!.Traits.DataBlocksBrightness, ActiveWindow.Id),
			SaabSaidCommandType.ModifyTraitAreaLeaderLength => new StoredSetting(
				SettingType.DbAreaLeaderLength, mDisplayContext.SelectedDbArea!.Traits.LeaderLength,
				ActiveWindow.Id),
			SaabSaidCommandType.ModifyTraitAreaLeaderDirection => new StoredSetting(
				SettingType.DbAreaLeaderDirection,
				mDisplayContext.SelectedDbArea!.Traits.LeaderDirection, ActiveWindow.Id),
			_ => (StoredSetting?)null
		};

		return storable;
	}

	private void RevertSetting()
	{
		// Commands without a snapshot have nothing to revert, so Escape and Backspace just leave
		// them.
		if (Command.StoredSetting == null)
		{
			return;
		}

		mUndoManager.RevertSetting(Command.StoredSetting);
	}

	private void CaptureCursor()
	{
		// The origin and full display size are the default clip, and some capture types shrink or
		// inset it below.
		var x = 0;
		var y = 0;

		var width = mWindowManager.DisplaySize.Width;
		var height = mWindowManager.DisplaySize.Height;

		// Each capture type gets its own clip rectangle. Point and Box are not listed here because
		// UpdateCursor handles them, and any other type keeps whatever UpdateCursor left.
		switch (Command.MouseCapture)
		{
			case MouseCaptureType.Dcb:
				CaptureMouse(mDcbMenuBounds);
				return;
			case MouseCaptureType.TempDataPresets:
				// Keeps the menu's height and position but limits the width to 12 button widths
				// plus 39. For example, 60-pixel buttons give 12*60+39 = 759.
				var size = new Size(mDcbButtonSize.Width * 12 + 39, mDcbMenuBounds.Height);
				CaptureMouse(new Rectangle(mDcbMenuBounds.Location, size));
				return;
			case MouseCaptureType.PrefSets:
				// The same idea with 9 buttons plus 30. For example, 60-pixel buttons give 9*60+30
				// = 570 pixels wide.
				var prefSetBoxSize = new Size(mDcbButtonSize.Width * 9 + 30, mDcbMenuBounds.Height);
				CaptureMouse(new Rectangle(mDcbMenuBounds.Location, prefSetBoxSize));
				return;
			case MouseCaptureType.ListPosition:
				// The reachable area shrinks by LIST_REPOSITION_SIZE. For example, a 1920x1080
				// display and a 300x200 size give a 1620x880 clip. A display smaller than the size
				// would make a negative dimension, so that dimension is forced to 1.
				width -= SaabSaidDisplayContext.LIST_REPOSITION_SIZE.Width;
				height -= SaabSaidDisplayContext.LIST_REPOSITION_SIZE.Height;

				if (mWindowManager.DisplaySize.Width < SaabSaidDisplayContext.LIST_REPOSITION_SIZE.Width)
				{
					width = 1;
				}

				if (mWindowManager.DisplaySize.Height < SaabSaidDisplayContext.LIST_REPOSITION_SIZE.Height)
				{
					height = 1;
				}

				CaptureMouse(new Rectangle(x, y, width, height));

				return;
			case MouseCaptureType.Screen:
				// The whole display can be reached.
				CaptureMouse(new Rectangle(x, y, width, height));
				return;
			case MouseCaptureType.ResizeWindow:
				// A 4-pixel border is kept on each side. For example, 1920x1080 becomes a
				// 1912x1072 rectangle starting at (4,4).
				width -= 8;
				height -= 8;
				CaptureMouse(new Rectangle(4, 4, width, height));
				return;
			case MouseCaptureType.WindowPosition:
				// The window's bounds are resolved for the current display size and scale. Their
				// scaled size plus 4 is then taken off the reachable area, so a 400-wide window at
				// scale 1 removes 404 pixels of width.
				var bounds = ActiveWindowSettings.Bounds.GetBounds(mWindowManager.DisplaySize,
					mWindowManager.ScaleFactor);
				width -= (int)(bounds.Width * MainEngine.WindowScaleFactor + 4);
				height -= (int)(bounds.Height * MainEngine.WindowScaleFactor + 4);
				CaptureMouse(new Rectangle(x, y, width, height));
				return;
		}
	}

	private void UpdateCursor()
	{
		// A hidden cursor is hidden before any capture happens, so the cursor is never seen
		// jumping to the box centre.
		if (Command.CursorType == CursorTypeOverride.Hidden)
		{
			HideCursor();
		}

		switch (Command.MouseCapture)
		{
			// A zero-size rectangle at the cursor's current client position holds the cursor in
			// place.
			case MouseCaptureType.Point:
				CaptureMouse(new Rectangle(MainEngine.PointToClient(GCursor.Position), default));
				break;
			// The click position is saved for ResetMouse and the cursor is held in place. The box
			// centre is then computed, the clip widened to the 100x100 box at the client origin,
			// and the cursor moved to the centre. The first CaptureMouse is the one that records
			// the clip from before the capture.
			case MouseCaptureType.Box:
				mMouseClickLoc = GCursor.Position;
				CaptureMouse(new Rectangle(MainEngine.PointToClient(GCursor.Position), default));
				mCursorBoxCenter = MainEngine.PointToScreen(new Point(50, 50));
				CaptureMouse(new Rectangle(0, 0, 100, 100));

				GCursor.Position = mCursorBoxCenter;

				break;
			// Every other capture type first drops any clip and returns the cursor to where a Box
			// drag began. CaptureCursor may then apply a new clip.
			default:
				ReleaseMouse();
				ResetMouse();
				break;
		}

		// Only the Move and Scope overrides change the cursor shape, and the request is published
		// only when it differs from the current shape. Any non-hidden command makes the cursor
		// visible again.
		if (Command.CursorType != CursorTypeOverride.Hidden)
		{
			CursorType? newCursorType = null;
			switch (Command.CursorType)
			{
				case CursorTypeOverride.Move:
					newCursorType = CursorType.Move;
					break;
				case CursorTypeOverride.Scope:
					newCursorType = CursorType.Scope;
					break;
			}

			if (newCursorType is { } ct && mWindowManager.CurrentCursorType != ct)
			{
				EventBus.Publish(this, new SaabSaidCursorChangeRequested(ct), EventScope);
			}

			ShowCursor();
		}
	}

	/// <summary>
	/// Any processing first checks for a suspended selected track, which is unsuspended instead.
	/// Each source flag must then match the command's matching ProcessOn property, so an Enter on a
	/// command with ProcessOnEnter false does nothing. Command types without a case here are
	/// ignored.
	/// </summary>
	private async Task ProcessCommand(bool fromEnter = false,
		bool fromIconSlew = false,
		bool fromCoastList = false,
		bool fromDisplaySlew = false,
		bool fromTempDataSlew = false,
		bool fromTempDataPresetSlew = false,
		bool fromWindowSlew = false)
	{
		// don't process commands if we are unsuspending a track in this same command
		if (await ProcessUnsuspendTrack())
		{
			return;
		}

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

		switch (Command.Type)
		{
			// With no command active, a slew toggles the slewed item's data block.
			case SaabSaidCommandType.None:
				ProcessToggleDataBlock();
				break;
			case SaabSaidCommandType.EditDatablockFields:
				await ProcessEditDbFields();
				break;
			case SaabSaidCommandType.TagTarget:
				await ProcessTagTarget();
				break;
			case SaabSaidCommandType.ChangeLeaderDirection:
				ProcessChangeLeaderDirection(fromIconSlew, fromTempDataSlew);
				break;
			case SaabSaidCommandType.ChangeLeaderLengths:
				ProcessChangeLeaderLengths();
				break;
			case SaabSaidCommandType.DotCommand:
				await ProcessDotCommand();
				break;
			case SaabSaidCommandType.RecallFlightPlan:
				await ProcessRecallFlightPlan();
				break;
			case SaabSaidCommandType.SetVoiceType:
				await ProcessSetVoiceType();
				break;
			case SaabSaidCommandType.MultiCommand:
				ProcessMultiCommand(fromIconSlew);
				break;
			case SaabSaidCommandType.SetScratchpad1:
				await ProcessSetScratchpad(true);
				break;
			case SaabSaidCommandType.SetScratchpad2:
				await ProcessSetScratchpad(false);
				break;
			case SaabSaidCommandType.Range:
			case SaabSaidCommandType.ToolsRange:
				ProcessRange();
				break;
			case SaabSaidCommandType.RangeRingScale:
				ProcessRangeRingScale();
				break;
			case SaabSaidCommandType.Rotate:
			case SaabSaidCommandType.ToolsRotate:
				ProcessRotate();
				break;
			case SaabSaidCommandType.DeleteWindow:
				ProcessDeleteWindow();
				break;
			case SaabSaidCommandType.HoldBarsBrightness:
			case SaabSaidCommandType.MovementAreasBrightness:
			case SaabSaidCommandType.BackgroundBrightness:
			case SaabSaidCommandType.TrackBrightness:
			case SaabSaidCommandType.DataBlocksBrightness:
			case SaabSaidCommandType.ListsBrightness:
			case SaabSaidCommandType.TempMapAreasBrightness:
			case SaabSaidCommandType.TempMapTextBrightness:
			case SaabSaidCommandType.DcbBrightness:
				ProcessBrightness();
				break;
			case SaabSaidCommandType.DataBlockCharSize:
			case SaabSaidCommandType.DcbCharSize:
			case SaabSaidCommandType.CoastSuspendCharSize:
			case SaabSaidCommandType.TempDataCharSize:
			case SaabSaidCommandType.PreviewAreaCharSize:
				ProcessCharSize();
				break;
			case SaabSaidCommandType.History:
				ProcessHistory();
				break;
			case SaabSaidCommandType.PreviewReposition:
			case SaabSaidCommandType.MultiPreviewReposition:
				ProcessPreviewReposition();
				break;
			case SaabSaidCommandType.CoastReposition:
			case SaabSaidCommandType.ToolsCoastReposition:
			case SaabSaidCommandType.MultiCoastReposition:
				ProcessCoastReposition(fromEnter);
				break;
			case SaabSaidCommandType.CursorSpeed:
				ProcessCursorSpeed();
				break;
			case SaabSaidCommandType.VectorLength:
				ProcessVectorLength();
				break;
			case SaabSaidCommandType.SaveTempDataPreset:
				ProcessSaveTempDataPreset();
				break;
			case SaabSaidCommandType.SaveTempDataPresetText:
				await ProcessSaveTempDataPresetText();
				break;
			case SaabSaidCommandType.DeleteTempDataPreset:
				ProcessDeleteTempDataPreset(fromTempDataPresetSlew);
				break;
			case SaabSaidCommandType.ConfirmDeleteTempDataPreset:
				await ProcessConfirmDeleteTempDataPreset();
				break;
			case SaabSaidCommandType.DefineTempText:
				ProcessTempMapText();
				break;
			case SaabSaidCommandType.DefineTempTextLocation:
				await ProcessTempMapTextLocation();
				break;
			case SaabSaidCommandType.LeaderLength:
				ProcessChangeLeaderLengths();
				break;
			case SaabSaidCommandType.DefineTraitAreaDbCharSize:
			case SaabSaidCommandType.ModifyTraitAreaDbCharSize:
				ProcessTraitAreaCharSize();
				break;
			case SaabSaidCommandType.DefineTraitAreaDbBrightness:
			case SaabSaidCommandType.ModifyTraitAreaDbBrightness:
				ProcessTraitAreaDbBrightness();
				break;
			case SaabSaidCommandType.DefineTraitAreaLeaderLength:
			case SaabSaidCommandType.ModifyTraitAreaLeaderLength:
				ProcessTraitAreaLeaderLength();
				break;
			case SaabSaidCommandType.DefineTraitAreaLeaderDirection:
			case SaabSaidCommandType.ModifyTraitAreaLeaderDirection:
				ProcessTraitAreaLeaderDirection();
				break;
			case SaabSaidCommandType.DeleteAllDbAreas:
				ProcessDeleteAllDbAreas();
				break;
			case SaabSaidCommandType.TerminateTrack:
				await ProcessTerminateTrack();
				break;
			case SaabSaidCommandType.InitiateControl:
				await ProcessInitiateControl();
				break;
			case SaabSaidCommandType.SuspendTrack:
				await ProcessSuspendTrack();
				break;
			case SaabSaidCommandType.SetOperatingInitials:
				ProcessSetOperatingInitials();
				break;
			case SaabSaidCommandType.SetPrefSet:
				ProcessSetPrefset();
				break;
			case SaabSaidCommandType.ChangePin:
				ProcessChangePin();
				break;
			case SaabSaidCommandType.SavePrefSet:
				ProcessSavePrefSet();
				break;
			case SaabSaidCommandType.ModifyPrefSet:
				ProcessModifyPrefSet();
				break;
			case SaabSaidCommandType.DeletePrefSet:
				ProcessDeletePrefSet();
				break;
		}
	}

	private void ProcessToggleDataBlock()
	{
		// A track, either slewed directly or correlated with the slewed target, takes priority
		// over slewed temp text. Anything else is ignored.
		HasDataBlock? icon = null;

		var track = GetSelectedTrack();
		if (track != null)
		{
			icon = track;
		}
		else if (Command.SelectedTempData is TempText t)
		{
			icon = t;
		}

		if (icon == null)
		{
			return;
		}

		// Toggling a data block is not undoable, so the stored setting is cleared to keep undo
		// from reverting an older change.
		mUndoManager.ClearStoredSetting();

		// Null means the item follows the defaults. The first toggle works out its shown state
		// from its trait area (visible unless DataBlocksOff) or else from the window flag, and
		// stores the opposite. For example, a window showing blocks and no traits gives showDb
		// true, so false is stored. After that the stored override is simply flipped.
		if (icon.GetShowDataBlock(ActiveWindowSettings.Id) == null)
		{
			var dbTraits = icon.GetDbTraits(ActiveWindowSettings.Id);
			var showDb = dbTraits == null ? ActiveWindowSettings.ShowDataBlocks : !dbTraits.DataBlocksOff;
			icon.SetShowDataBlock(ActiveWindowSettings.Id, !showDb);
		}
		else
		{
			icon.SetShowDataBlock(ActiveWindowSettings.Id,
				icon.GetShowDataBlock(ActiveWindowSettings.Id) is { } sdb ? !sdb : null);
		}

		EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);

		// After toggling, the command returns to whatever was active before the slew.
		SetCommand(Command.PreviousCommand);
	}

	private async Task<bool> ProcessUnsuspendTrack()
	{
		var track = GetSelectedTrack();
		// A suspended track is unsuspended by any processed slew or Enter, and the active command
		// is left without running. The return value tells ProcessCommand to stop.
		if (track is { Status: SaabSaidTrackStatus.Suspended })
		{
			if (IsReadonly)
			{
				SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
				return true;
			}

			mUndoManager.ClearStoredSetting();
			await mNetworkClient.Hub.UnsuspendSaabSaidTrack(FacilityId, track.Id);
			SetCommand(Command.PreviousCommand);
			return true;
		}

		return false;
	}

	private async Task ProcessEditDbFields()
	{
		// The track is assumed present, because this command is opened only from a right click on
		// a track. Entries are indexed in the order HandleIconSlew filled them.
		var track = GetSelectedTrack()!;
		var entries = Command.Entries.ToList();

		// The callsign entry must equal the slewed icon's AircraftId, unless both the track's
		// callsign and the entry are blank. A blank callsign therefore cannot be set to a new
		// value here.
		if (entries[0] != Command.SelectedIcon!.AircraftId &&
		    (!string.IsNullOrWhiteSpace(track.Callsign) || !string.IsNullOrWhiteSpace(entries[0])))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		// Each field is checked against its regex, and the first failure stops with INVALID ENTRY
		// while the command stays open for correction. For example, a beacon of "1278" fails
		// because 8 is not an octal digit.
		if (!BeaconCodeRegex().IsMatch(entries[1]))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (!CategoryRegex().IsMatch(entries[2]))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (!AircraftTypeRegex().IsMatch(entries[3]))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (!FixRegex().IsMatch(entries[4]))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (!ScratchpadRegex().IsMatch(entries[5]))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (!ScratchpadRegex().IsMatch(entries[6]))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		// The read-only check comes after validation, so observers still see INVALID ENTRY for bad
		// input.
		if (IsReadonly)
		{
			SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
			return;
		}

		mUndoManager.ClearStoredSetting();

		await mNetworkClient.Hub.EditSaabSaidDbFields(new EditSaabSaidDbFieldsDto(FacilityId, track.Id, entries[0],
			entries[1], entries[2], entries[3], entries[4], entries[5], entries[6]));
		// A successful edit always returns to idle, not to the previous command.
		SetCommand(SaabSaidCommandType.None);
	}

	private async Task ProcessTagTarget()
	{
		// TagTarget needs a slewed icon. Typing alone is not enough.
		if (Command.SelectedIcon == null)
		{
			SetCommand(Command.PreviousCommand, "NO SLEW");
			return;
		}

		// The entry is an id, optionally followed by "A". For example, "AAL123 A" passes. Three
		// tokens, a second token other than "A", or an id longer than eight characters is
		// rejected.
		var tokens = Command.FirstEntry.Tokenize();
		if (tokens.Length > 2)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		if (tokens.Length == 2 && tokens[1] != "A")
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		if (tokens[0].Length > 8)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// When the typed id differs from the slewed icon, the method returns without a response
		// and the command stays active.
		if (Command.SelectedIcon.AircraftId != tokens[0])
		{
			return;
		}

		if (IsReadonly)
		{
			SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
			return;
		}

		mUndoManager.ClearStoredSetting();
		// The tag goes to the hub by aircraft id. Local track state changes only through the hub's
		// later updates.
		await mNetworkClient.Hub.TagSaabSaidTarget(FacilityId, Command.SelectedIcon.AircraftId);
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessChangeLeaderLengths()
	{
		// Used both for the '/' command and for LeaderLength. The entry must parse and fall
		// between MIN_LEADER_LENGTH and MAX_LEADER_LENGTH inclusive, and only the active window's
		// length changes, with its old value kept for undo.
		if (!int.TryParse(Command.FirstEntry, out var length))
		{
			SetCommand(Command.PreviousCommand, "INVALID LNG");
			return;
		}

		if (length is < SaabSaidDisplayContext.MIN_LEADER_LENGTH or > SaabSaidDisplayContext.MAX_LEADER_LENGTH)
		{
			SetCommand(Command.PreviousCommand, "INVALID LNG");
			return;
		}

		mUndoManager.SetStoredSetting(SettingType.LeaderLength, ActiveWindowSettings.LeaderLength);
		ActiveWindowSettings.LeaderLength = length;

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessChangeLeaderDirection(bool fromIconSlew, bool fromTempDataSlew)
	{
		if (!int.TryParse(Command.FirstEntry, out var direction))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Only 1 to 4 and 6 to 9 are accepted; 0, 5 and anything above 9 are rejected.
		if (direction < 1 || direction > 9 || direction == 5)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		var leaderDirection = ParseLeaderDirection(direction);

		mUndoManager.ClearStoredSetting();

		// The change's scope depends on how the command was triggered. An icon slew sets only that
		// track's direction and a temp-data slew only that text's. Otherwise the window default
		// changes and every track's and text's override for this window is cleared, so the new
		// default applies everywhere.
		if (fromIconSlew && GetSelectedTrack() is { } t)
		{
			t.SetLeaderDirection(ActiveWindowSettings.Id, leaderDirection);
		}
		else if (fromTempDataSlew && Command.SelectedTempData is TempText tmt)
		{
			tmt.SetLeaderDirection(ActiveWindowSettings.Id, leaderDirection);
		}
		else
		{
			ActiveWindowSettings.LeaderDirection = leaderDirection;
			mTrackRepository.GetAll().ToList()
				.ForEach(t => t.SetLeaderDirection(ActiveWindowSettings.Id, null));
			mTempDataRepository.GetAllText().ToList()
				.ForEach(t => t.SetLeaderDirection(ActiveWindowSettings.Id, null));
		}

		EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);

		SetCommand(Command.PreviousCommand);
	}

	private LeaderDirection ParseLeaderDirection(int input)
	{
		// The number is cast straight to LeaderDirection. When the user's general setting asks for
		// it, the result is inverted before use.
		var dir = (LeaderDirection)input;

		return mGeneralSettings.InvertNumericKeypadSaid ? dir.Invert() : dir;
	}

	private async Task ProcessDotCommand()
	{
		// Uses the first line of the command text. A slewed target adds its aircraft id as a
		// trailing argument, so ".CMD" with a target becomes ".CMD AAL123".
		var command = Command.ToLineStrings(false)[0];
		if (Command.SelectedIcon is SaabSaidTarget t)
		{
			command = $"{command} {t.AircraftId}";
		}

		mUndoManager.ClearStoredSetting();

		// Each result the processor reports is sent as a radio message through the command bus.
		await mDotCommandProcessor.Process(command,
			result => { return mCommandBus.Handle(new SendRadioMessageCommand(result)); }, null);

		SetCommand(Command.PreviousCommand);
	}

	private async Task ProcessRecallFlightPlan()
	{
		// Without a slew the typed entry names the flight plan. With a slew the correlated track's
		// callsign is used, and a target with no track or no callsign gives NO STORED DATA.
		if (Command.SelectedIcon == null)
		{
			await mCommandBus.Handle(new RequestFlightPlanCommand(Command.FirstEntry));
			SetCommand(Command.PreviousCommand);
			return;
		}

		var track = GetSelectedTrack();
		if (track != null)
		{
			if (track.Callsign != null)
			{
				await mCommandBus.Handle(new RequestFlightPlanCommand(track.Callsign));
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
		// The first token must be V, T or R, optionally after '/'. Only its last character goes to
		// ToVoiceType, so "/T" and "T" behave the same.
		var entries = Command.FirstEntry.Tokenize();

		if (!VoiceTypeRegex().IsMatch(entries[0]))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// With a slewed track its callsign is the target. Without one the second token names the
		// callsign, so "V AAL123" is needed and a lone "V" is rejected.
		var track = GetSelectedTrack();
		if (track != null)
		{
			if (track.Callsign != null)
			{
				await mCommandBus.Handle(new SetVoiceTypeCommand(track.Callsign,
					entries[0][^1..].ToVoiceType()));
				SetCommand(Command.PreviousCommand);
			}
			else
			{
				SetCommand(Command.PreviousCommand, "NO STORED DATA");
			}
		}
		else
		{
			// The read-only check applies only when a callsign is typed. The slewed-track path
			// above does not check it.
			if (IsReadonly)
			{
				SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
				return;
			}

			if (entries.Length < 2)
			{
				SetCommand(Command.PreviousCommand, "INVALID ENTRY");
				return;
			}

			mUndoManager.ClearStoredSetting();
			await mCommandBus.Handle(new SetVoiceTypeCommand(entries[1],
				entries[0][^1..].ToVoiceType()));
			SetCommand(Command.PreviousCommand);
		}
	}

	private void ProcessMultiCommand(bool fromIconSlew)
	{
		// MultiCommand takes a single-letter token. B toggles the beacon display but only from an
		// icon slew. H and Y open scratchpad 2 and scratchpad 1 when the slewed track has a
		// callsign, and otherwise nothing changes and the command stays. Any other token is
		// INVALID ENTRY.
		var tokens = Command.FirstEntry.Tokenize();

		var track = Command.SelectedIcon != null ? GetSelectedTrack() : null;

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
				if (fromIconSlew && track is { Callsign: not null })
				{
					SetCommand(SaabSaidCommandType.SetScratchpad2);
				}

				break;
			case "Y":
				if (fromIconSlew && track is { Callsign: not null })
				{
					SetCommand(SaabSaidCommandType.SetScratchpad1);
				}

				break;
			default:
				SetCommand(Command.PreviousCommand, "INVALID ENTRY");
				break;
		}
	}

	private void ProcessShowBeaconCode()
	{
		var track = GetSelectedTrack();
		if (track != null)
		{
			mUndoManager.ClearStoredSetting();

			// The first press shows the beacon until four seconds from now in UTC, and a second
			// press before that clears it at once.
			if (track.ShowBeaconCodeUntil == null)
			{
				track.ShowBeaconCodeUntil = DateTime.UtcNow.AddSeconds(4);
			}
			else
			{
				track.ShowBeaconCodeUntil = null;
			}

			SetCommand(Command.PreviousCommand);
		}
	}

	private async Task ProcessSetScratchpad(bool isScratchpad1)
	{
		var track = GetSelectedTrack();
		if (track != null)
		{
			// The scratchpad text may be at most seven characters. Failures and success all return
			// to idle, not to the previous command.
			if (Command.FirstEntry.Length > 7)
			{
				SetCommand(SaabSaidCommandType.None, "INVALID ENTRY");
				return;
			}

			if (IsReadonly)
			{
				SetCommand(SaabSaidCommandType.None, "NOT ALLOWED IN CURRENT STATE");
				return;
			}

			mUndoManager.ClearStoredSetting();

			var entry = Command.FirstEntry;

			if (isScratchpad1)
			{
				// The command goes back to idle before the hub call is awaited, so the display
				// responds right away. The DTO carries the entry in the chosen pad's slot and null
				// for the other.
				SetCommand(SaabSaidCommandType.None);
				await mNetworkClient.Hub.EditSaabSaidDbFields(track.ConstructDbFieldsDto(FacilityId, entry, null));
			}
			else
			{
				SetCommand(SaabSaidCommandType.None);
				await mNetworkClient.Hub.EditSaabSaidDbFields(track.ConstructDbFieldsDto(FacilityId, null, entry));
			}
		}
		else
		{
			SetCommand(SaabSaidCommandType.None);
		}
	}

	private void ProcessRange()
	{
		// The range is entered in hundreds of feet and must lie within the display's range limits.
		if (!int.TryParse(Command.FirstEntry, out var range) || range < DisplayType.SaabSaid.MinRange() || range > DisplayType.SaabSaid.MaxRange())
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// The old range is saved for undo before the engine applies the new one to the active
		// window's settings.
		mUndoManager.SetStoredSetting(SettingType.Range, ActiveWindowSettings.Range);

		ActiveWindow.Engine.SetRange(ActiveWindowSettings, range);
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessRangeRingScale()
	{
		if (!int.TryParse(Command.FirstEntry, out var scale))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// The scale must lie between MIN_RANGE_RING_SCALE and MAX_RANGE_RING_SCALE inclusive. It
		// is not stored for undo.
		if (scale < SaabSaidDisplayContext.MIN_RANGE_RING_SCALE || scale > SaabSaidDisplayContext.MAX_RANGE_RING_SCALE)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		ActiveWindowSettings.RangeRingsScale = scale;

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessRotate()
	{
		if (!int.TryParse(Command.FirstEntry, out var rotation))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Accepts whole degrees 0 to 359. For example, 360 is rejected rather than wrapped to 0.
		if (rotation < 0 || rotation > 359)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// The old rotation is saved for undo before the engine applies the new one.
		mUndoManager.SetStoredSetting(SettingType.Rotation, ActiveWindow.Settings.Rotation);

		ActiveWindow.Engine.SetRotation(ActiveWindowSettings, rotation);
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessDeleteWindow()
	{
		// SlewedWindow is assumed set by a window slew. The main window cannot be deleted, and
		// trying gives NO SLEW.
		if (Command.SlewedWindow!.IsMainWindow)
		{
			SetCommand(Command.PreviousCommand, "NO SLEW");
			return;
		}

		mUndoManager.ClearStoredSetting();

		mWindowManager.DeleteWindow(Command.SlewedWindow.Id);
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessBrightness()
	{
		if (!int.TryParse(Command.FirstEntry, out var brightness))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		if (brightness < SaabSaidDisplayContext.MIN_BRIGHTNESS || brightness > SaabSaidDisplayContext.MAX_BRIGHTNESS)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// All brightness commands share the range check, then save and set the value for their own
		// type. Lists and DCB brightness live on the current pref set, and the others on the
		// active window.
		switch (Command.Type)
		{
			case SaabSaidCommandType.HoldBarsBrightness:
				mUndoManager.SetStoredSetting(SettingType.HoldBarsBrightness, ActiveWindowSettings.HoldBarsBrightness);
				ActiveWindowSettings.HoldBarsBrightness = brightness;
				break;
			case SaabSaidCommandType.MovementAreasBrightness:
				mUndoManager.SetStoredSetting(SettingType.MovementAreasBrightness, ActiveWindowSettings.MovementAreasBrightness);
				ActiveWindowSettings.MovementAreasBrightness = brightness;
				break;
			case SaabSaidCommandType.BackgroundBrightness:
				mUndoManager.SetStoredSetting(SettingType.BackgroundBrightness, ActiveWindowSettings.BackgroundBrightness);
				ActiveWindowSettings.BackgroundBrightness = brightness;
				break;
			case SaabSaidCommandType.TrackBrightness:
				mUndoManager.SetStoredSetting(SettingType.TrackBrightness, ActiveWindowSettings.TrackBrightness);
				ActiveWindowSettings.TrackBrightness = brightness;
				break;
			case SaabSaidCommandType.DataBlocksBrightness:
				mUndoManager.SetStoredSetting(SettingType.DataBlocksBrightness, ActiveWindowSettings.DataBlocksBrightness);
				ActiveWindowSettings.DataBlocksBrightness = brightness;
				break;
			case SaabSaidCommandType.ListsBrightness:
				mUndoManager.SetStoredSetting(SettingType.ListsBrightness, CurrentPrefSet.ListsBrightness);
				CurrentPrefSet.ListsBrightness = brightness;
				break;
			case SaabSaidCommandType.TempMapAreasBrightness:
				mUndoManager.SetStoredSetting(SettingType.TempMapAreasBrightness, ActiveWindowSettings.TempMapAreasBrightness);
				ActiveWindowSettings.TempMapAreasBrightness = brightness;
				break;
			case SaabSaidCommandType.TempMapTextBrightness:
				mUndoManager.SetStoredSetting(SettingType.TempMapTextBrightness, ActiveWindowSettings.TempMapTextBrightness);
				ActiveWindowSettings.TempMapTextBrightness = brightness;
				break;
			case SaabSaidCommandType.DcbBrightness:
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

		// All sizes use MIN_CHAR_SIZE to MAX_CHAR_SIZE, and the DCB also has the lower cap
		// MAX_DCB_CHAR_SIZE. A value between the two caps is therefore fine for data blocks but
		// gives INVALID SIZE for the DCB.
		if (charSize < SaabSaidDisplayContext.MIN_CHAR_SIZE || charSize > SaabSaidDisplayContext.MAX_CHAR_SIZE ||
		    (charSize > SaabSaidDisplayContext.MAX_DCB_CHAR_SIZE && Command.Type == SaabSaidCommandType.DcbCharSize))
		{
			SetCommand(Command.PreviousCommand, "INVALID SIZE");
			return;
		}

		// DCB, coast/suspend and preview sizes are stored on the pref set, and data-block and
		// temp-data sizes on the active window. Each saves its old value for undo first.
		switch (Command.Type)
		{
			case SaabSaidCommandType.DataBlockCharSize:
				mUndoManager.SetStoredSetting(SettingType.DataBlockCharSize, ActiveWindowSettings.DataBlockCharSize);
				ActiveWindowSettings.DataBlockCharSize = charSize;
				break;
			case SaabSaidCommandType.DcbCharSize:
				mUndoManager.SetStoredSetting(SettingType.DcbCharSize, CurrentPrefSet.DcbCharSize);
				CurrentPrefSet.DcbCharSize = charSize;
				break;
			case SaabSaidCommandType.CoastSuspendCharSize:
				mUndoManager.SetStoredSetting(SettingType.CoastSuspendCharSize, CurrentPrefSet.CoastSuspendCharSize);
				CurrentPrefSet.CoastSuspendCharSize = charSize;
				break;

			case SaabSaidCommandType.TempDataCharSize:
				mUndoManager.SetStoredSetting(SettingType.TempDataCharSize, ActiveWindowSettings.TempDataCharSize);
				ActiveWindowSettings.TempDataCharSize = charSize;
				break;
			case SaabSaidCommandType.PreviewAreaCharSize:
				mUndoManager.SetStoredSetting(SettingType.PreviewAreaCharSize, CurrentPrefSet.PreviewAreaCharSize);
				CurrentPrefSet.PreviewAreaCharSize = charSize;
				break;
		}

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessHistory()
	{
		if (!int.TryParse(Command.FirstEntry, out var historyLength))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// The length must lie between MIN_HISTORY_LENGTH and MAX_HISTORY_LENGTH inclusive, and
		// only the active window changes.
		if (historyLength < SaabSaidDisplayContext.MIN_HISTORY_LENGTH || historyLength > SaabSaidDisplayContext.MAX_HISTORY_LENGTH)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		mUndoManager.SetStoredSetting(SettingType.HistoryLength, ActiveWindowSettings.HistoryLength);

		ActiveWindowSettings.HistoryLength = historyLength;
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessCursorSpeed()
	{
		if (!int.TryParse(Command.FirstEntry, out var speed))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Only a speed of 1 is accepted, and even that changes nothing before returning to the
		// previous command.
		if (speed != 1)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessPreviewReposition()
	{
		// The new location is built from the slewed screen point, the list size and the display
		// size, and the old location is kept for undo.
		mUndoManager.SetStoredSetting(SettingType.PreviewAreaLocation, CurrentPrefSet.PreviewAreaLocation);

		CurrentPrefSet.PreviewAreaLocation = new RelativeLocation(Command.SlewedLocation!.ScreenLocation,
			SaabSaidDisplayContext.LIST_REPOSITION_SIZE, mWindowManager.DisplaySize);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessCoastReposition(bool fromEnter)
	{
		// Enter toggles the coast list's visibility instead of moving it. A display slew moves the
		// list to the slewed point.
		if (fromEnter)
		{
			mUndoManager.SetStoredSetting(SettingType.ShowCoastList, CurrentPrefSet.ShowCoastList);

			CurrentPrefSet.ShowCoastList = !CurrentPrefSet.ShowCoastList;

			EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
			SetCommand(Command.PreviousCommand);
			return;
		}

		mUndoManager.SetStoredSetting(SettingType.CoastListLocation, CurrentPrefSet.CoastListLocation);

		CurrentPrefSet.CoastListLocation = new RelativeLocation(Command.SlewedLocation!.ScreenLocation,
			SaabSaidDisplayContext.LIST_REPOSITION_SIZE, mWindowManager.DisplaySize);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessVectorLength()
	{
		if (!int.TryParse(Command.FirstEntry, out var length))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Vector length is a pref-set value checked against MIN_VECTOR_LENGTH and
		// MAX_VECTOR_LENGTH inclusive.
		if (length < SaabSaidDisplayContext.MIN_VECTOR_LENGTH || length > SaabSaidDisplayContext.MAX_VECTOR_LENGTH)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		mUndoManager.SetStoredSetting(SettingType.VectorLength, CurrentPrefSet.VectorLength);
		CurrentPrefSet.VectorLength = length;

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessSaveTempDataPreset()
	{
		// A preset can only be saved from slewed temp data.
		if (Command.SelectedTempData == null)
		{
			SetCommand(Command.PreviousCommand, "NO SLEW");
			return;
		}

		// Finds the lowest unused preset id from 1 upward. For example, with ids 1, 2 and 4 in use
		// it picks 3. An id above MAX_NUM_TEMP_DATA_PRESETS is not offered, and the entry is left
		// blank for the user to fill.
		var newId = 1;
		while (mPresetRepository.GetAll().ToList().Exists(p => p.Id == newId))
		{
			newId++;
		}

		SetCommand(SaabSaidCommandType.SaveTempDataPresetText, new[] { newId <= SaabSaidDisplayContext.MAX_NUM_TEMP_DATA_PRESETS ? newId.ToString() : "" });
	}

	private async Task ProcessSaveTempDataPresetText()
	{
		// The set number must parse, lie between 1 and MAX_NUM_TEMP_DATA_PRESETS, and not be in
		// use. The name in the second entry must be 1 to 7 characters. Failures keep the command
		// open.
		if (!int.TryParse(Command.Entries.First(), out var setNumber) || setNumber is < 1 or > SaabSaidDisplayContext.MAX_NUM_TEMP_DATA_PRESETS ||
		    mPresetRepository.GetAll().ToList().Exists(p => p.Id == setNumber))
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		if (Command.Entries.Skip(1).First().Length < 1 || Command.Entries.Skip(1).First().Length > 7)
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		// Temp data that already belongs to a preset is refused, and the response names that
		// preset's number padded to two digits.
		if (Command.SelectedTempData.PresetId != null)
		{
			ShowSystemResponse($"DATA IN SET {Command.SelectedTempData.PresetId:00}");
			return;
		}

		if (IsReadonly)
		{
			SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
			return;
		}

		mUndoManager.ClearStoredSetting();

		// The hub's answer decides the reply. A positive value is shown as DATA IN SET with that
		// number, -1 means INVALID SET, and anything else confirms the save and returns to the
		// previous command.
		var dataInSets = await mNetworkClient.Hub.SaveSaabSaidTempDataPreset(FacilityId,
			new SaabSaidTempDataPresetDto(setNumber, Command.SelectedTempData.Id, Command.Entries.Skip(1).First(), true));

		if (dataInSets > 0)
		{
			ShowSystemResponse($"DATA IN SET {dataInSets:00}");
		}
		else if (dataInSets == -1)
		{
			ShowSystemResponse("INVALID SET");
		}
		else
		{
			SetCommand(Command.PreviousCommand, $"SET {setNumber:00} SAVED");
		}
	}

	private void ProcessDeleteTempDataPreset(bool fromTempDataPresetSlew)
	{
		// A preset can come from a slew or from a typed set number. Either way it ends up in
		// SelectedTempDataPreset before the confirm step.
		if (fromTempDataPresetSlew && Command.SelectedTempDataPreset == null)
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		if (!fromTempDataPresetSlew)
		{
			if (!int.TryParse(Command.FirstEntry, out var setNumber)
			    || mPresetRepository.GetById(setNumber) is not { } preset)
			{
				ShowSystemResponse("INVALID SET");
				return;
			}

			Command.SelectedTempDataPreset = preset;
		}

		// Moves on to a confirmation command. Nothing is deleted yet.
		SetCommand(SaabSaidCommandType.ConfirmDeleteTempDataPreset);
	}

	private async Task ProcessConfirmDeleteTempDataPreset()
	{
		// At confirmation, 1 cancels back to the previous command and 2 deletes. Anything else
		// shows INVALID ENTRY and waits.
		if (!int.TryParse(Command.FirstEntry, out var confirmNumber))
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (confirmNumber is < 1 or > 2)
		{
			ShowSystemResponse("INVALID ENTRY");
			return;
		}

		if (confirmNumber == 2)
		{
			if (IsReadonly)
			{
				SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
				return;
			}

			mUndoManager.ClearStoredSetting();
			await mNetworkClient.Hub.DeleteSaabSaidTempDataPreset(FacilityId, Command.SelectedTempDataPreset!.Id);
		}
		else
		{
			SetCommand(Command.PreviousCommand);
			return;
		}

		// The response pads the id to two digits, so preset 7 reads "07 DELETED".
		var setNumber = Command.SelectedTempDataPreset!.Id.ToString().PadLeft(2, '0');
		SetCommand(Command.PreviousCommand, $"{setNumber} DELETED");
	}

	private void ProcessTempMapText()
	{
		// Both text lines may be up to 16 characters, and the first must not be empty. The entries
		// then pass unchanged to the location step.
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

		SetCommand(SaabSaidCommandType.DefineTempTextLocation, Command.Entries.ToArray());
	}

	private async Task ProcessTempMapTextLocation()
	{
		// The text is built at the slewed geographic point. It takes the traits of the first trait
		// area in the active window that contains the point and does not switch data blocks off.
		var tempData = new TempText(Command.SlewedLocation!.GeoLocation, Command.Entries.First(),
			Command.Entries.Skip(1).First());

		foreach (var area in ActiveWindowSettings.DataBlockTraitAreas)
		{
			if (!area.Traits.DataBlocksOff && area.Area.Contains(tempData.Location))
			{
				tempData.SetDbTraits(ActiveWindowSettings.Id, area.Traits);
				break;
			}
		}

		// The read-only check comes after the text is built, so in read-only state nothing is sent
		// and the command is left.
		if (IsReadonly)
		{
			SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
			return;
		}

		mUndoManager.ClearStoredSetting();
		await mNetworkClient.Hub.AddSaabSaidTempData(FacilityId, tempData.ToDto());

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessTraitAreaCharSize()
	{
		// The trait-area commands below change the selected area's traits directly without undo
		// and publish SaabSaidDbTraitAreaEdited, so listeners update the area for the active
		// window.
		if (!int.TryParse(Command.FirstEntry, out var charSize))
		{
			SetCommand(Command.PreviousCommand, "INVALID SIZE");
			return;
		}

		if (charSize < SaabSaidDisplayContext.MIN_CHAR_SIZE || charSize > SaabSaidDisplayContext.MAX_CHAR_SIZE)
		{
			SetCommand(Command.PreviousCommand, "INVALID SIZE");
			return;
		}

		mUndoManager.ClearStoredSetting();

		mDisplayContext.SelectedDbArea!.Traits.DataBlocksCharSize = charSize;

		EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessTraitAreaDbBrightness()
	{
		if (!int.TryParse(Command.FirstEntry, out var brightness))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Uses the same brightness range as the display-wide brightness commands.
		if (brightness < SaabSaidDisplayContext.MIN_BRIGHTNESS || brightness > SaabSaidDisplayContext.MAX_BRIGHTNESS)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		mUndoManager.ClearStoredSetting();

		mDisplayContext.SelectedDbArea!.Traits.DataBlocksBrightness = brightness;

		EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessTraitAreaLeaderLength()
	{
		if (!int.TryParse(Command.FirstEntry, out var length))
		{
			SetCommand(Command.PreviousCommand, "INVALID LNG");
			return;
		}

		// Uses the same leader-length range as the window leader length.
		if (length is < SaabSaidDisplayContext.MIN_LEADER_LENGTH or > SaabSaidDisplayContext.MAX_LEADER_LENGTH)
		{
			SetCommand(Command.PreviousCommand, "INVALID LNG");
			return;
		}

		mUndoManager.ClearStoredSetting();
		mDisplayContext.SelectedDbArea!.Traits.LeaderLength = length;

		EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessTraitAreaLeaderDirection()
	{
		if (!int.TryParse(Command.FirstEntry, out var direction))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Accepts the same digits as ChangeLeaderDirection, but casts without the keypad inversion
		// that ParseLeaderDirection applies.
		if (direction < 1 || direction > 9 || direction == 5)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		mUndoManager.ClearStoredSetting();
		mDisplayContext.SelectedDbArea!.Traits.LeaderDirection = (LeaderDirection)direction;

		EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id, false), EventScope);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessDeleteAllDbAreas()
	{
		if (!int.TryParse(Command.FirstEntry, out var option))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		// Option 1 returns without deleting and 2 deletes all areas. Any other number is INVALID
		// ENTRY.
		if (option is < 1 or > 2)
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		if (option == 2)
		{
			mUndoManager.ClearStoredSetting();
			// The deleted event gets an array copy of the areas before the list is cleared, so
			// listeners still see what was removed.
			EventBus.Publish(this, new SaabSaidDbAreasDeleted(ActiveWindowSettings.DataBlockTraitAreas.Select(a => a.Area).ToArray()), EventScope);
			ActiveWindowSettings.DataBlockTraitAreas.Clear();
		}

		SetCommand(Command.PreviousCommand);
	}

	private async Task ProcessTerminateTrack()
	{
		// Without a slewed track, the typed entry is matched against each track's CoastListId, so
		// coast-list tracks can be ended by id. With a slewed track, that track is terminated.
		var track = GetSelectedTrack();
		if (track == null)
		{
			if (string.IsNullOrWhiteSpace(Command.FirstEntry))
			{
				SetCommand(Command.PreviousCommand, "INVALID ENTRY");
				return;
			}

			var coastTrack =
				mTrackRepository.GetAll().FirstOrDefault(t => t.CoastListId == Command.FirstEntry);
			if (coastTrack != null)
			{
				if (IsReadonly)
				{
					SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
					return;
				}

				mUndoManager.ClearStoredSetting();
				await mNetworkClient.Hub.TerminateSaabSaidTrack(FacilityId, coastTrack.Id);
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
			await mNetworkClient.Hub.TerminateSaabSaidTrack(FacilityId, track.Id);
			SetCommand(Command.PreviousCommand);
		}
	}

	private async Task ProcessInitiateControl()
	{
		// Initiate control needs a coast list id. The matching track is unsuspended when
		// suspended, and otherwise tagged when the slewed target has the same aircraft id.
		if (string.IsNullOrEmpty(Command.FirstEntry))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		var track =
			mTrackRepository.GetAll().FirstOrDefault(t => t.CoastListId == Command.FirstEntry);
		if (track == null)
		{
			SetCommand(Command.PreviousCommand, "NO STORED DATA");
			return;
		}

		if (track.Status == SaabSaidTrackStatus.Suspended)
		{
			if (IsReadonly)
			{
				SetCommand(Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
				return;
			}

			mUndoManager.ClearStoredSetting();

			await mNetworkClient.Hub.UnsuspendSaabSaidTrack(FacilityId, track.Id);
			SetCommand(Command.PreviousCommand);
		}
		else
		{
			if (Command.SelectedIcon == null)
			{
				SetCommand(Command.PreviousCommand, "NO SLEW");
				return;
			}

			// A non-target icon or a target with a different aircraft id leaves the command active
			// with no response.
			if (Command.SelectedIcon is not SaabSaidTarget target)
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
			await mNetworkClient.Hub.TagSaabSaidTarget(FacilityId, target.AircraftId);
			SetCommand(Command.PreviousCommand);
		}
	}

	private async Task ProcessSuspendTrack()
	{
		// A slewed target with no correlated track is ignored silently, and the command stays
		// active.
		if (Command.SelectedIcon is SaabSaidTarget && mTrackRepository.GetByCorrelatedAircraftId(Command.SelectedIcon.AircraftId) == null)
		{
			return;
		}

		var track = GetSelectedTrack();
		if (track == null)
		{
			SetCommand(Command.PreviousCommand, "NO SLEW");
			return;
		}

		// Tracks that are already suspended or coasting are ignored without a response.
		if (track.Status == SaabSaidTrackStatus.Suspended || track.Status.IsCoasting())
		{
			return;
		}

		var numSuspended =
			mTrackRepository.GetAll().Count(t => t.Status == SaabSaidTrackStatus.Suspended);
		// At most 26 tracks may be suspended at once. The 26th can still be suspended, but a 27th
		// is refused.
		if (numSuspended >= 26)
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
		await mNetworkClient.Hub.SuspendSaabSaidTrack(FacilityId, track.Id);
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessSetOperatingInitials()
	{
		// Initials are two letters or three digits, for example "AB" or "123".
		if (!OiRegex().IsMatch(Command.FirstEntry))
		{
			SetCommand(Command.PreviousCommand, "INVALID ENTRY");
			return;
		}

		DisplaySettings.OperatingInitials = Command.FirstEntry;
		EventBus.Publish(this, SaabSaidOperatingInitialsUpdated.Instance, EventScope);

		SetCommand(Command.PreviousCommand);
	}

	private void ProcessSetPrefset()
	{
		// Empty input opens the Prefs menu. Input that looks like operating initials only sets
		// them. Anything else must parse as a pref set id and name an existing set, which is then
		// loaded under the parsed initials.
		if (string.IsNullOrWhiteSpace(Command.FirstEntry))
		{
			SetCommand(SaabSaidCommandType.Prefs); //Opens to Prefs menu
			return;
		}

		//just set OIs and return
		if (OiRegex().IsMatch(Command.FirstEntry))
		{
			DisplaySettings.OperatingInitials = Command.FirstEntry;
			EventBus.Publish(this, SaabSaidOperatingInitialsUpdated.Instance, EventScope);
			SetCommand(Command.PreviousCommand);
			return;
		}

		if (!TryParsePrefSetId(Command.FirstEntry, out var setId, out var ois))
		{
			SetCommand(Command.PreviousCommand, "INVALID PREF");
			return;
		}

		if (!mPrefSetManager.DoesPrefSetExist(setId))
		{
			SetCommand(Command.PreviousCommand, "INVALID PREF");
			return;
		}

		DisplaySettings.OperatingInitials = ois;
		mPrefSetManager.LoadById(setId);
		SetCommand(Command.PreviousCommand);
	}

	private void ProcessChangePin()
	{
		// Entries are initials, old PIN, new PIN and the new PIN again. Each failure starts the
		// same command again with no entries, so the user retypes everything.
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

		if (entries[2] != entries[3])
		{
			SetCommand(Command.Type, "INVALID ENTRY");
			return;
		}

		var prefSet = entries[0];

		//is the old Pin correct?
		if (!mPrefSetManager.PinIsValid(entries[1]))
		{
			SetCommand(Command.Type, "CANNOT PROCESS MESSAGE");
			return;
		}

		mPrefSetManager.SetPin(entries[2]);
		SetCommand(Command.PreviousCommand, $"{prefSet} PIN CHANGED");
	}

	private void ProcessSavePrefSet()
	{
		// Entries are the set id, a title of at most seven characters, and a PIN. Saving does not
		// require the set to exist, so it can create or overwrite one.
		var entries = Command.Entries.ToList();

		if (!TryParsePrefSetId(entries[0], out var setId, out var ois))
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		if (entries[1].Length > 7)
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		//is the PIN incorrect? Message that we can't process it
		if (!mPrefSetManager.PinIsValid(entries[2]))
		{
			ShowSystemResponse("INVALID PIN");
			return;
		}

		mPrefSetManager.SaveCurrentAs(setId, entries[1]);
		SetCommand(Command.PreviousCommand, $"{entries[0]} SAVED");
	}

	private void ProcessModifyPrefSet()
	{
		// Like saving, but the set must already exist. Failures keep the command open for
		// correction.
		var entries = Command.Entries.ToList();

		if (!TryParsePrefSetId(entries[0], out var setId, out var ois))
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		//set doesn't exist?
		if (!mPrefSetManager.DoesPrefSetExist(setId))
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		if (entries[1].Length > 7)
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		//PIN incorrect? Message that we can't process message
		if (!mPrefSetManager.PinIsValid(entries[2]))
		{
			ShowSystemResponse("INVALID PIN");
			return;
		}

		mPrefSetManager.SaveCurrentAs(setId, entries[1]);
		SetCommand(Command.PreviousCommand, $"{entries[0]} MODIFIED");
	}

	private void ProcessDeletePrefSet()
	{
		// Entries are the set id and the PIN. The set must exist, and the response echoes the id
		// as typed.
		var entries = Command.Entries.ToList();

		if (!TryParsePrefSetId(entries[0], out var setId, out var ois))
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		//set doesn't exist?
		if (!mPrefSetManager.DoesPrefSetExist(setId))
		{
			ShowSystemResponse("INVALID SET");
			return;
		}

		//PIN incorrect? Message that we can't process the message
		if (!mPrefSetManager.PinIsValid(entries[1]))
		{
			ShowSystemResponse("INVALID PIN");
			return;
		}

		mPrefSetManager.Delete(setId);
		SetCommand(Command.PreviousCommand, $"{entries[0]} DELETED");
	}

	/// <summary>
	/// Parses optional initials and a set number into an id. For example, "AB5" gives "AB05". "12"
	/// uses the display's current initials with number 12, and "1234" gives "12304". "123" fails to
	/// match, and numbers outside 1 to 32 are rejected.
	/// </summary>
	private bool TryParsePrefSetId(string id, out string setId, out string operatingInitials)
	{
		setId = "";
		operatingInitials = "";

		var match = PrefRegex().Match(id);
		if (!match.Success)
		{
			return false;
		}

		operatingInitials = match.Groups["ois"].Success
			? match.Groups["ois"].Value
			: DisplaySettings.OperatingInitials;

		// The set group matched only one or two digits, so the parse always succeeds.
		var number = int.Parse(match.Groups["set"].Value);

		if (number is <= 0 or > 32)
		{
			return false;
		}

		setId = $"{operatingInitials}{number:D2}";
		return true;
	}

	/*
	 Public Methods
	*/

	public async void ToggleTempDataPresetRequested(int presetId)
	{
		// Read-only sessions get a response and no hub call is made.
		if (IsReadonly)
		{
			ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
			return;
		}

		await mNetworkClient.Hub.ToggleSaabSaidTempDataPreset(FacilityId, presetId);
	}

	public void ResetDefaultsRequested()
	{
		if (IsReadonly)
		{
			ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
			return;
		}

		// The undo manager performs the reset. This method only applies the read-only check.
		mUndoManager.ResetDefaults();
	}

	public async void HandleUndoRequested()
	{
		if (IsReadonly)
		{
			ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
			return;
		}

		// Undo reports false when nothing is stored, and the user is told so.
		if (!await mUndoManager.Undo())
		{
			ShowSystemResponse("NOTHING TO UNDO");
		}
	}

	public void CaptureMouse(Rectangle bounds)
	{
		// The first capture since the last release keeps the clip in force before it. Later
		// captures leave that saved value alone, so ReleaseMouse can always restore the original.
		var prevBounds = mPreviousMouseClipRect ?? GCursor.Clip;
		mPreviousMouseClipRect ??= prevBounds;

		// Bounds are in main-window client coordinates and are turned into screen coordinates
		// before clipping.
		mCurrentMouseClipRect = MainEngine.RectangleToScreen(bounds);

		GCursor.Clip = mCurrentMouseClipRect;

		IsMouseClipped = true;
	}

	public void ReleaseMouse()
	{
		// The clip is restored only when a capture is active and an original was saved.
		// EndInputCapture is published on every call either way.
		if (IsMouseClipped)
		{
			if (mPreviousMouseClipRect is { } bounds)
			{
				GCursor.Clip = bounds;
				mPreviousMouseClipRect = null;
				IsMouseClipped = false;
			}
		}

		EventBus.Publish(this, EndInputCapture.Instance, EventScope);
	}

	public void ResetMouse()
	{
		if (mMouseClickLoc != null)
		{
			// The cursor returns to the point saved when a Box capture began, and the point is
			// then forgotten so this happens only once.
			GCursor.Position = mMouseClickLoc.Value;
			mMouseClickLoc = null;
		}
	}

	public void RestoreMouseCapture()
	{
		// Applies the latest capture rectangle again, but only while a capture is active.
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

	private SaabSaidTrack? GetSelectedTrack()
	{
		// A slewed track is returned as is. A slewed non-track icon is looked up by its aircraft
		// id among correlated tracks, and null comes back when nothing is slewed or nothing is
		// correlated.
		if (Command.SelectedIcon is SaabSaidTrack track)
		{
			return track;
		}

		return Command.SelectedIcon != null
			? mTrackRepository.GetByCorrelatedAircraftId(Command.SelectedIcon.AircraftId)
			: null;
	}

	#region Regex

	/// <summary>
	/// Not anchored, but it is only tested against a single character, so it admits exactly one
	/// letter, digit, space, '.' or '/'.
	/// </summary>
	[GeneratedRegex(@"[A-Z0-9 ./]")]
	private static partial Regex CommandTypeRegex();

	/// <summary>
	/// Matches V, T or R with an optional leading '/', for example "/R".
	/// </summary>
	[GeneratedRegex(@"^/?(V|T|R)$")]
	private static partial Regex VoiceTypeRegex();

	/// <summary>
	/// Up to seven letters or digits, and empty is allowed.
	/// </summary>
	[GeneratedRegex(@"^[A-Z\d]{0,7}$")]
	private static partial Regex ScratchpadRegex();

	/// <summary>
	/// Exactly three letters or digits, or empty. "AB" is rejected.
	/// </summary>
	[GeneratedRegex(@"^[A-Z\d]{3}$|^$")]
    private static partial Regex FixRegex();

	/// <summary>
	/// Up to four letters or digits, and empty is allowed.
	/// </summary>
	[GeneratedRegex(@"^[A-Z\d]{0,4}$")]
    private static partial Regex AircraftTypeRegex();

	/// <summary>
	/// A single letter or empty.
	/// </summary>
	[GeneratedRegex(@"^[A-Z]$|^$")]
    private static partial Regex CategoryRegex();

	/// <summary>
	/// Four octal digits or empty, so "7700" passes and "7800" fails.
	/// </summary>
	[GeneratedRegex(@"^[0-7]{4}$|^$")]
    private static partial Regex BeaconCodeRegex();

	/// <summary>
	/// Exactly four digits.
	/// </summary>
	[GeneratedRegex(@"^\d{4}$")]
	private static partial Regex PinRegex();

	/// <summary>
	/// Optional initials (two letters or three digits) followed by a one- or two-digit set number.
	/// TryParsePrefSetId reads the named groups.
	/// </summary>
	[GeneratedRegex(@"^(?<ois>[A-Z]{2}|\d{3})?(?<set>\d{1,2})$")]
	private static partial Regex PrefRegex();

	/// <summary>
	/// Whole-string match for two letters or three digits.
	/// </summary>
	[GeneratedRegex(@"^[A-Z]{2}$|^\d{3}$")]
	private static partial Regex OiRegex();

	#endregion

	#region IDisposable

	protected virtual void Dispose(bool disposing)
	{
		// Repeated calls do nothing. The event bus is unregistered only on an explicit dispose.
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
		Dispose(true);
		// Disposes and tells the runtime that no finalizer needs to run for this instance.
		GC.SuppressFinalize(this);
	}

	#endregion
}
