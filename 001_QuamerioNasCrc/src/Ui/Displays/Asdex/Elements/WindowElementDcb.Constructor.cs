/*
 * Constructs the DCB element of an ASDEX window and fills in all of its menu contents in one pass.
 * The injected repositories and managers are copied into fields, and the timeshare timer's Elapsed
 * event is wired to TimeshareTimer_Tick. Input and cursor priority and the z-coordinate are set
 * next. Then mDcbButtons is filled with (DcbMenu, button) pairs, grouped menu by menu.
 * Registration on the event bus comes last, after the fields and buttons it may rely on are in
 * place.
 */
using System.Drawing;
using System.Timers;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Ui.Sounds;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
	/// <summary>
	/// Every dependency arrives through this constructor, and none is created here. The
	/// AsdexDisplayContext, AsdexWindow and window manager go to the WindowElement base
	/// constructor, which runs before this body. displayContext is also kept in a field of this
	/// class. The remaining services are kept only in fields, so any other method in this class
	/// that uses them depends on this constructor having run.
	/// </summary>
	public WindowElementDcb(AsdexDisplayContext displayContext,
		AsdexWindow window,
		GeneralSettings generalSettings,
		IAsdexTrackRepository trackRepository,
		INetworkClient networkClient,
		IInputManager inputManager,
		IAsdexTempDataRepository tempDataRepository,
		IAsdexTempDataPresetRepository tempDataPresetRepository,
		IAsdexSafetyLogicConfigurationRepository safetyLogicConfigurationRepository,
		IAsdexAuralAlertManager auralAlertManager,
		IAsdexWindowManager windowManager,
		IAsdexUndoManager undoManager,
		IPrefSetManager prefSetManager)
		: base(displayContext, window, windowManager)
	{
		// These assignments come before the timer hookup and the event-bus registration. As a
		// result, the tick handler and any event handler already find each service field set when
		// they first run.
		mDisplayContext = displayContext;
		mGeneralSettings = generalSettings;
		mTrackRepository = trackRepository;
		mNetworkClient = networkClient;
		mInputManager = inputManager;
		mTempDataRepository = tempDataRepository;
		mTempDataPresetRepository = tempDataPresetRepository;
		mSafetyLogicConfigurationRepository = safetyLogicConfigurationRepository;
		mAuralAlertManager = auralAlertManager;
		mUndoManager = undoManager;
		mPrefSetManager = prefSetManager;

		// The handler is attached once per instance, here. Attaching it again elsewhere on the
		// same timer would make TimeshareTimer_Tick run twice for each Elapsed event. This line
		// only subscribes the handler; whether and when the timer is started is not decided here.
		mTimeshareTimer.Elapsed += this.TimeshareTimer_Tick;

		// InputPriority and CursorPriority both get the same value, 1. As a result, this element
		// ranks the same way when input is routed and when the cursor shape is chosen.
		InputPriority = 1;
		CursorPriority = 1;

		// The z-coordinate is set to -1 here, before any buttons are built. Nothing later in this
		// constructor changes it.
		mZCoord = -1;

		// Each entry pairs a button with the menu it belongs to, and entries are appended in
		// order. A menu's buttons therefore keep the order of these Add calls, and inserting or
		// removing a line shifts the position of every later button in that menu. The Main menu
		// gets 27 entries, from RANGE through OPER MODE.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.Range, ["RANGE"], true)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.MapReposition, ["MAP", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.Rotate, ["ROTATE"], false)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Undo, ["UNDO"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Default, ["DEFAULT"])));
		// The PREF label array holds "PREF" and then a single space as its second entry. It is a
		// menu button, so it is created by CreateDcbMenuButton rather than CreateDcbButton.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Prefs, ["PREF", " "])));
		// DAY/NITE is built with an empty label array and two state texts. DbFullPart is built the
		// same way in three menus. The other toggle buttons pass a label and no state texts.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DayNite, [], "DAY", "NITE")));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Brightness, ["BRITE"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.CharSize, ["CHAR", "SIZE"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.SafetyLogic, ["SAFETY", "LOGIC", "LIMITED"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Tools, ["TOOLS"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.VectorOnOff, ["VECTOR"])));
		// VectorOnOff and VectorLength both carry the label "VECTOR". What tells them apart is the
		// function and the factory: a toggle for VectorOnOff and a value button for VectorLength.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.VectorLength, ["VECTOR"], true)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.TempData, ["TEMP", "DATA"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.LeaderLength, ["LDR LNG"], true)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Local1, ["LOCAL", "101-188"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Local2, ["LOCAL", "189-276"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.DataBlockArea, ["DB", "AREA"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.DataBlockEdit, ["DB EDIT"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DataBlocksOnOff, ["DB"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.InitControl, ["INIT", "CNTL"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.TrackSuspend, ["TRK", "SUSP"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.TermControl, ["TERM", "CNTL"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DcbOnOff, ["DCB"])));
		// MLAT OFF and ASR OFF are the only buttons made with CreateDcbErrorButton. They appear
		// again, with DCB and OPER MODE, in the Off menu.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbErrorButton(DcbFunction.MlatOff, ["MLAT", "OFF"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbErrorButton(DcbFunction.AsrOff, ["ASR", "OFF"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.OperationalMode, ["OPER", "MODE"])));
		// The Pref menu opens with sixteen preference buttons, numbered 1 to 16 by an explicit
		// index argument. Ten fixed buttons follow, giving the menu 26 entries.
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 1)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 2)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 3)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 4)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 5)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 6)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 7)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 8)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 9)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 10)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 11)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 12)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 13)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 14)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 15)));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 16)));

		// These two page buttons are labelled "1-16" and "17-32". The pref slots above are still
		// numbered only 1 to 16.
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbMenuButton(DcbFunction.PrefsPage1, ["1-16"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbMenuButton(DcbFunction.PrefsPage2, ["17-32"])));
		// DEFAULT and UNDO also appear in the Main menu, using the same DcbFunction values. Each
		// one is a separate Create call, so a handler that dispatches on the function treats both
		// copies alike.
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Default, ["DEFAULT"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Undo, ["UNDO"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.OpInits, ["OP INITS", "<>"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.SavePref, ["SAVE AS"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.ModifyPref, ["MODIFY"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.ChangePin, ["CHG", "PIN"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.DeletePref, ["DELETE"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// The Brightness menu has 14 entries. Two vacant buttons come first and two come last,
		// around nine value buttons and DONE. The vacant entries only hold positions, so removing
		// one moves the buttons after it.
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
		// Every brightness value button passes true as the third argument. So does every
		// character-size value button in the CharSize menu below.
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.HoldBarsBrightness, ["HOLD BARS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.MovementAreasBrightness, ["MVMENT", "AREA"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.BackgroundBrightness, ["BAKGND"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.TrackBrightness, ["TRACK"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.DataBlocksBrightness, ["DATA", "BLOCKS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.ListsBrightness, ["LISTS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.TempMapAreasBrightness, ["TEMP MAP", "AREAS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.TempMapTextBrightness, ["TEMP MAP", "TEXT"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.DcbBrightness, ["DCB"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		// CharSize has 14 entries, with four vacant buttons on each side of five value buttons and
		// DONE. DataBlockCharSize is also used, labelled "DB SIZE", in the two trait-area menus.
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.DataBlockCharSize, ["DATA", "BLOCK"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.DcbCharSize, ["DCB"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.CoastSuspendCharSize, ["COAST", "SUSPEND"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.TempDataCharSize, ["TEMP DATA"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.PreviewAreaCharSize, ["PREVIEW", "AREA"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		// DbEdit has 17 entries: four vacant buttons, eight data-block field toggles, DONE and
		// four more vacant buttons. DefineTraitArea and ModifyTraitArea repeat the same eight
		// toggles in the same order.
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbFullPart, [], "FULL", "PART")));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbAltitudeOnOff, ["ALTITUDE"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbTypeOnOff, ["TYPE"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbSensorsOnOff, ["SENSORS"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbCategoryOnOff, ["CAT"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbFixOnOff, ["FIX"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbVelocityOnOff, ["VELOCITY"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbScratchpadOnOff, ["SCRATCH", "PAD"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.Tools, CreateDcbVacantButton()));
		// The Tools menu has 23 entries. Range, MapReposition and Rotate appear here with the same
		// functions and arguments as in Main. Rotate again passes false, the only value button
		// that does so in either menu.
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.Range, ["RANGE"], true)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.MapReposition, ["MAP", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.Rotate, ["ROTATE"], false)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.NewWindow, ["NEW", "WINDOW"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.ResizeWindow, ["RESIZE", "WINDOW"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DeleteWindow, ["DELETE", "WINDOW"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.WindowReposition, ["WINDOW", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.HistoryOnOff, ["HISTORY"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.History, ["HISTORY"], true)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.CoastOnOff, ["COAST"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.CoastReposition, ["COAST", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.PreviewReposition, ["PREVIEW", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.CursorSpeed, ["CSR SPD"], true)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.CursorHomeOnOff, ["CSR", "HOME"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbTop, ["DCB", "TOP"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbLeft, ["DCB", "LEFT"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbRight, ["DCB", "RIGHT"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbBottom, ["DCB", "BOTTOM"])));
		// CHG PWD and PLAY BACK are built as menu buttons. The window, coast, preview and DCB-edge
		// actions around them are plain buttons.
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbMenuButton(DcbFunction.ChangePassword, ["CHG", "PWD"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbMenuButton(DcbFunction.PlayBack, ["PLAY", "BACK"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbMenuButton(DcbFunction.ClosedRunway, ["CLOSED", "RWY"])));
		// The TempData menu has 14 entries. This STORED GLOBAL TEMP DATA menu button has a
		// four-line label, the longest label array in the constructor.
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempData, ["STORED", "GLOBAL", "TEMP", "DATA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DefineClosedArea, ["DEFINE", "CLOSED", "AREA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DefineRestrictedArea, ["DEFINE", "RESTR", "AREA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DefineTempText, ["DEFINE", "TEXT"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.ShowHiddenTempData, ["SHOW", "HIDDEN", "DATA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.HideTempData, ["HIDE", "DATA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DeleteGlobalTempData, ["DELETE", "GLOBAL"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));

		// Slots 1 to 22 of StoredGlobalTempData use the same factory as the preference buttons,
		// with the index as the slot number. The loop must add its 22 entries before the page
		// buttons so that the slots come first in this menu.
		for (int i = 1; i <= 22; ++i) {
			mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, i)));
		}

		// There are 22 slots per page, which matches the loop count. The single-page labels run
		// 1-22, 23-44, 45-66 and 67-88, and the two combined labels cover 1-44 and 45-88. Changing
		// the loop bound without changing these labels would leave them out of step. The menu
		// totals 31 entries.
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage1, ["1-22"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPages1and2, ["1-44"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage2, ["23-44"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage3, ["45-66"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPages3and4, ["45-88"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage4, ["67-88"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.SaveTempDataPreset, ["SAVE"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.DeleteTempDataPreset, ["DELETE", "PRESET"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// The DbArea menu has 14 entries: four vacant buttons, five area actions, DONE and four
		// more vacant buttons.
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DefineDbTraitArea, ["DEFINE", "TRAIT", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DefineDbOffArea, ["DEFINE", "OFF", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.ModifyDbTraitArea, ["MODIFY", "TRAIT", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DeleteAllDbAreas, ["DELETE", "ALL", "AREAS"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DeleteOneDbArea, ["DELETE", "ONE", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));

		// DefineTraitArea has 17 entries. Two vacant buttons come first, then the eight field
		// toggles copied from DbEdit, five per-area size, brightness, vector and leader buttons,
		// and DONE.
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbFullPart, [], "FULL", "PART")));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbAltitudeOnOff, ["ALTITUDE"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbTypeOnOff, ["TYPE"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbSensorsOnOff, ["SENSORS"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbCategoryOnOff, ["CAT"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbFixOnOff, ["FIX"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbVelocityOnOff, ["VELOCITY"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbScratchpadOnOff, ["SCRATCH", "PAD"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DataBlockCharSize, ["DB SIZE"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DataBlocksBrightness, ["DB BRITE"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbAreaVectorOnOff, ["VECTOR"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DbAreaLeaderLength, ["LDR LNG"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DbAreaLeaderDirection, ["LDR DIR"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// This trailing vacant button belongs to DefineTraitArea, not to the menu below, even
		// though a blank line comes before it. It is that menu's 17th entry.
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
		// ModifyTraitArea repeats DefineTraitArea entry for entry, with the same functions, labels
		// and arguments. A change to one list usually has to be mirrored in the other to keep the
		// two menus identical.
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbFullPart, [], "FULL", "PART")));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbAltitudeOnOff, ["ALTITUDE"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbTypeOnOff, ["TYPE"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbSensorsOnOff, ["SENSORS"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbCategoryOnOff, ["CAT"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbFixOnOff, ["FIX"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbVelocityOnOff, ["VELOCITY"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbScratchpadOnOff, ["SCRATCH", "PAD"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DataBlockCharSize, ["DB SIZE"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DataBlocksBrightness, ["DB BRITE"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbAreaVectorOnOff, ["VECTOR"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DbAreaLeaderLength, ["LDR LNG"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DbAreaLeaderDirection, ["LDR DIR"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// This vacant button is the last of ModifyTraitArea's 17 entries. The SafetyLogic entries
		// start on the next line.
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));
		// The ClosedRunway menu button also appears in TempData, so both menus open the same menu.
		// SafetyLogic totals 14 entries.
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.ClosedRunway, ["CLOSED", "RWY"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.RunwayConfig, ["RWY", "CONFIG"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.TowerConfig, ["TOWER", "CONFIG"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.ArrivalAlerts, ["ARR", "ALERTS"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.TrackAlertInhibit, ["TRACK", "ALERT", "INHIB"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.AllTracksEnableAlerts, ["ALL", "TRACKS", "ENABLE"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.AlertReposition, ["ALERT", "RPOS"])));
		// VOL is the only value button in SafetyLogic. VOL TEST sits right after it as a plain
		// button.
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbValueButton(DcbFunction.Volume, ["VOL"], true)));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.VolumeTest, ["VOL", "TEST"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));

		// Runway slots 1 to 26 are built as config buttons with the index and two state texts,
		// "OPN" and "CLSD". No vacant buttons surround them.
		for (int i = 1; i <= 26; ++i) {
			mDcbButtons.Add((DcbMenu.ClosedRunway, CreateDcbConfigButton(DcbFunction.CloseRunway, i, "OPN", "CLSD")));
		}

		// DONE follows the 26 runway buttons, so ClosedRunway has 27 entries.
		mDcbButtons.Add((DcbMenu.ClosedRunway, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbVacantButton()));
		// RunwayConfig starts with one vacant button, then 20 preset slots built with the
		// preference-button factory and numbered 1 to 20.
		for (int i = 1; i <= 20; ++i) {
			mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbPrefButton(DcbFunction.RunwayConfigPreset, i)));
		}

		// The page labels 1-20, 21-40 and 41-60 assume 20 slots per page, which matches the loop
		// above.
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbMenuButton(DcbFunction.RunwayConfigPresetsPage1, ["1-20"])));
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbMenuButton(DcbFunction.RunwayConfigPresetsPage2, ["21-40"])));
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbMenuButton(DcbFunction.RunwayConfigPresetsPage3, ["41-60"])));
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// This vacant button closes RunwayConfig, for 26 entries in total, even though a blank
		// line comes before it.
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		// The 16 tower presets pass "ON" and null as their state texts. Closed runways instead
		// supply a text for both states.
		for (int i = 1; i <= 16; ++i) {
			mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbConfigButton(DcbFunction.TowerConfigPreset, i, "ON", null)));
		}

		// TowerConfig has 22 entries: two vacant buttons, 16 presets, DONE and three vacant
		// buttons.
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));

		// The Off menu has four entries. Each one repeats a button from the end of the Main menu,
		// built with the same function and labels.
		mDcbButtons.Add((DcbMenu.Off, CreateDcbToggleButton(DcbFunction.DcbOnOff, ["DCB"])));
		mDcbButtons.Add((DcbMenu.Off, CreateDcbErrorButton(DcbFunction.MlatOff, ["MLAT", "OFF"])));
		mDcbButtons.Add((DcbMenu.Off, CreateDcbErrorButton(DcbFunction.AsrOff, ["ASR", "OFF"])));
		mDcbButtons.Add((DcbMenu.Off, CreateDcbMenuButton(DcbFunction.OperationalMode, ["OPER", "MODE"])));

		// Registration comes after every field and button is set. An event delivered as soon as
		// this element joins the DisplaySettings scope therefore finds a fully built menu list.
		EventBus.Register(this, DisplaySettings.EventScope);
	}
}
