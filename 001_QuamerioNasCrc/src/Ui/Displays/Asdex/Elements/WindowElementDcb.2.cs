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
	private AsdexDisplayContext mDisplayContext;
	private GeneralSettings mGeneralSettings;
	private IAsdexTrackRepository mTrackRepository;
	private INetworkClient mNetworkClient;
	private IInputManager mInputManager;
	private IAsdexTempDataRepository mTempDataRepository;
	private IAsdexTempDataPresetRepository mTempDataPresetRepository;
	private IAsdexSafetyLogicConfigurationRepository mSafetyLogicConfigurationRepository;
	private IAsdexAuralAlertManager mAuralAlertManager;
	private IAsdexUndoManager mUndoManager;
	private IPrefSetManager mPrefSetManager;
	/// <summary>
	/// Every button is stored with the menu it belongs to. Within one menu, buttons keep the order
	/// in which they are added below, and vacant entries take a slot in that order just like real
	/// ones. Inserting, removing or reordering a line shifts every later button of that menu. The
	/// same function can appear in several menus, so a search by function alone may find more than
	/// one entry.
	/// </summary>
	private List<(DcbMenu, DcbButton)> mDcbButtons = [];
	private List<PrefSet> mPrefSets = [];
	private Rectangle mDcbBounds;
	private Rectangle mCurrentMenuBounds;
	/// <summary>
	/// Constructed stopped with a 2000 ms first period; it ticks only once something enables it.
	/// AutoReset keeps it firing until it is stopped. Elapsed runs on a thread-pool thread, not the
	/// UI thread, so anything it touches is written off the UI thread.
	/// </summary>
	private System.Timers.Timer mTimeshareTimer { get; } = new System.Timers.Timer() { Interval = 2000, AutoReset = true };
	/// <summary>
	/// Pref page number is one-based and starts on the first page, the 1-16 slots.
	/// </summary>
	private int mPrefPage = 1;
	/// <summary>
	/// Builds every menu page up front. Buttons for all pages live in one list for the lifetime of
	/// the element, and switching page only changes which entries are used, not the list itself.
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
		// The injected services are kept as-is; this constructor does not check any of them for
		// null.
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

		// The tick handler is attached before the timer can be started, so no tick is missed.
		mTimeshareTimer.Elapsed += this.TimeshareTimer_Tick;

		InputPriority = 1;
		CursorPriority = 1;

		mZCoord = -1;

		// RANGE, MAP RPOS and ROTATE are repeated on the Tools page with the same functions. A
		// change to how one of these functions behaves affects both pages.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.RangeDec, ["RANGE"], true)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Recenter, ["MAP", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.Rotate, ["ROTATE"], false)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Undo, ["UNDO"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Default, ["DEFAULT"])));
		// The second label line is a single space. It keeps PREF as a two-line label whose second
		// line starts out blank.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Pref, ["PREF", " "])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DayNite, [], "DAY", "NITE")));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Brightness, ["BRITE"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.CharSize, ["CHAR", "SIZE"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.SafetyLogic, ["SAFETY", "LOGIC", "LIMITED"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Tools, ["TOOLS"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.Vector, ["VECTOR"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.VectorLength, ["VECTOR"], true)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.TempData, ["TEMP", "DATA"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.LdrLng, ["LDR LNG"], true)));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Local101To188, ["LOCAL", "101-188"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Local189To276, ["LOCAL", "189-276"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.DbArea, ["DB", "AREA"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.DbEdit, ["DB EDIT"])));
		// DB, DCB, MLAT OFF, ASR OFF and OPER MODE are repeated at the end of OperMode with the
		// same functions.
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.Db, ["DB"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.InitCtrl, ["INIT", "CNTL"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.TrkSusp, ["TRK", "SUSP"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.TermCntl, ["TERM", "CNTL"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.Dcb, ["DCB"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbErrorButton(DcbFunction.Mlat, ["MLAT", "OFF"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbErrorButton(DcbFunction.Asr, ["ASR", "OFF"])));
		mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.OperMode, ["OPER", "MODE"])));
		// Sixteen pref slots numbered 1 to 16 per page. The 1-16 and 17-32 buttons select the
		// page, so the slots cover 32 pref sets across 2 pages of 16.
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

		// These buttons select the pref page, not a single pref set.
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbMenuButton(DcbFunction.Pref1To16, ["1-16"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbMenuButton(DcbFunction.Pref17To32, ["17-32"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Default, ["DEFAULT"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Undo, ["UNDO"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.OpInits, ["OP INITS", "<>"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.SaveAs, ["SAVE AS"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Modify, ["MODIFY"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.ChgPin, ["CHG", "PIN"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Delete, ["DELETE"])));
		mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.HoldBars, ["HOLD BARS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.MvmentArea, ["MVMENT", "AREA"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.Bakgnd, ["BAKGND"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.Track, ["TRACK"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.DataBlocks, ["DATA", "BLOCKS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.LDBReadout, ["LISTS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.TempMapAreas, ["TEMP MAP", "AREAS"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.TempMapText, ["TEMP MAP", "TEXT"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbValueButton(DcbFunction.DcbBrightness, ["DCB"], true)));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.DataBlock, ["DATA", "BLOCK"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.DcbSize, ["DCB"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.Coast, ["COAST", "SUSPEND"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.TempDataSize, ["TEMP DATA"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbValueButton(DcbFunction.Preview, ["PREVIEW", "AREA"], true)));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		// With an empty label list, the two strings are the labels for the two toggle states.
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbFullPart, [], "FULL", "PART")));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbAltitude, ["ALTITUDE"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbType, ["TYPE"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbSensors, ["SENSORS"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbCat, ["CAT"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbFix, ["FIX"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbVelocity, ["VELOCITY"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbToggleButton(DcbFunction.DbScratchPad, ["SCRATCH", "PAD"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.Tools, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.RangeDec, ["RANGE"], true)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.Recenter, ["MAP", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.Rotate, ["ROTATE"], false)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.NewWindow, ["NEW", "WINDOW"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.ResizeWindow, ["RESIZE", "WINDOW"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DeleteWindow, ["DELETE", "WINDOW"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.WindowRpos, ["WINDOW", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.History, ["HISTORY"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.HistoryLength, ["HISTORY"], true)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.CoastDisplay, ["COAST"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.CoastRpos, ["COAST", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.PreviewRpos, ["PREVIEW", "RPOS"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.CsrSpd, ["CSR SPD"], true)));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.CsrHome, ["CSR", "HOME"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbTop, ["DCB", "TOP"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbLeft, ["DCB", "LEFT"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbRight, ["DCB", "RIGHT"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbBottom, ["DCB", "BOTTOM"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbMenuButton(DcbFunction.ChgPwd, ["CHG", "PWD"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbMenuButton(DcbFunction.PlayBack, ["PLAY", "BACK"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.Tools, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbMenuButton(DcbFunction.ClosedRwy, ["CLOSED", "RWY"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempData, ["STORED", "GLOBAL", "TEMP", "DATA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DefineClosedArea, ["DEFINE", "CLOSED", "AREA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DefineRestrArea, ["DEFINE", "RESTR", "AREA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DefineText, ["DEFINE", "TEXT"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.ShowHiddenData, ["SHOW", "HIDDEN", "DATA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.HideData, ["HIDE", "DATA"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.DeleteGlobal, ["DELETE", "GLOBAL"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));

		// The slot number runs 1 to 22 within a page. Page selectors cover 1-22, 23-44, 45-66 and
		// 67-88, which is 4 pages of 22 for 88 presets. 1-44 and 45-88 are double-width ranges
		// covering two pages each.
		for (int i = 1; i <= 22; ++i) {
			mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, i)));
		}

		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.TempDataPreset1To22, ["1-22"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.TempDataPreset1To44, ["1-44"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.TempDataPreset23To44, ["23-44"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.TempDataPreset45To66, ["45-66"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.TempDataPreset45To88, ["45-88"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.TempDataPreset67To88, ["67-88"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.SaveTempDataPreset, ["SAVE"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.DeletePreset, ["DELETE", "PRESET"])));
		mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DefineTraitArea, ["DEFINE", "TRAIT", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DefineOffArea, ["DEFINE", "OFF", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.ModifyTraitArea, ["MODIFY", "TRAIT", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DeleteAllAreas, ["DELETE", "ALL", "AREAS"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.DeleteOneArea, ["DELETE", "ONE", "AREA"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DbArea, CreateDcbVacantButton()));

		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
		// DefineTraitArea and ModifyTraitArea share this list of functions with DbEdit. The same
		// DcbFunction values are used, so toggling one affects the button on each of these pages.
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbFullPart, [], "FULL", "PART")));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbAltitude, ["ALTITUDE"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbType, ["TYPE"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbSensors, ["SENSORS"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbCat, ["CAT"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbFix, ["FIX"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbVelocity, ["VELOCITY"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbScratchPad, ["SCRATCH", "PAD"])));
		// DB SIZE and DB BRITE reuse the DataBlock and DataBlocks functions from the CharSize and
		// Brightness pages under different labels.
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DataBlock, ["DB SIZE"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DataBlocks, ["DB BRITE"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbVector, ["VECTOR"])));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DbLdrLng, ["LDR LNG"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DbLdrDir, ["LDR DIR"], true)));
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// This vacant button still belongs to DefineTraitArea; the menu tag decides membership,
		// not the blank line above. That makes 16 entries for DefineTraitArea.
		mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbFullPart, [], "FULL", "PART")));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbAltitude, ["ALTITUDE"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbType, ["TYPE"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbSensors, ["SENSORS"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbCat, ["CAT"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbFix, ["FIX"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbVelocity, ["VELOCITY"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbScratchPad, ["SCRATCH", "PAD"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DataBlock, ["DB SIZE"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DataBlocks, ["DB BRITE"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbToggleButton(DcbFunction.DbVector, ["VECTOR"])));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DbLdrLng, ["LDR LNG"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbValueButton(DcbFunction.DbLdrDir, ["LDR DIR"], true)));
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// This vacant button belongs to ModifyTraitArea, giving it the same 16-entry layout as
		// DefineTraitArea.
		mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.ClosedRwy, ["CLOSED", "RWY"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.Rwy, ["RWY", "CONFIG"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.TowerCfg, ["TOWER", "CONFIG"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbMenuButton(DcbFunction.ArrAlert, ["ARR", "ALERTS"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.TrackAlert, ["TRACK", "ALERT", "INHIB"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.AllTracksEnable, ["ALL", "TRACKS", "ENABLE"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.AlertRpos, ["ALERT", "RPOS"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbValueButton(DcbFunction.Vol, ["VOL"], true)));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.VolTest, ["VOL", "TEST"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.SafetyLogic, CreateDcbVacantButton()));

		// Twenty-six runway slots, each with an open label and a closed label, followed by Done,
		// making 27 entries on this page.
		for (int i = 1; i <= 26; ++i) {
			mDcbButtons.Add((DcbMenu.ClosedRunway, CreateDcbConfigButton(DcbFunction.CloseRunway, i, "OPN", "CLSD")));
		}

		mDcbButtons.Add((DcbMenu.ClosedRunway, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbVacantButton()));
		// Twenty preset slots numbered 1 to 20 per page. With the 1-20, 21-40 and 41-60 selectors
		// this covers 60 presets across 3 pages.
		for (int i = 1; i <= 20; ++i) {
			mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbPrefButton(DcbFunction.RunwayConfigPreset, i)));
		}

		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbMenuButton(DcbFunction.RunwayConfig1To20, ["1-20"])));
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbMenuButton(DcbFunction.RunwayConfig21To40, ["21-40"])));
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbMenuButton(DcbFunction.RunwayConfig41To60, ["41-60"])));
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbButton(DcbFunction.Done, ["DONE"])));

		// This vacant button belongs to RunwayConfig, so the page has 1 vacant, 20 presets, 3 page
		// selectors, Done and 1 vacant, 26 entries in all.
		mDcbButtons.Add((DcbMenu.RunwayConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		// Sixteen tower slots with only an "ON" label. The second label is null, unlike the
		// closed-runway buttons, so there is no alternate label for the other state.
		for (int i = 1; i <= 16; ++i) {
			mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbConfigButton(DcbFunction.TowerConfigPreset, i, "ON", null)));
		}

		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbButton(DcbFunction.Done, ["DONE"])));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));
		mDcbButtons.Add((DcbMenu.TowerConfig, CreateDcbVacantButton()));

		// OperMode holds only these four entries, with no Done and no vacant padding.
		mDcbButtons.Add((DcbMenu.OperMode, CreateDcbToggleButton(DcbFunction.Dcb, ["DCB"])));
		mDcbButtons.Add((DcbMenu.OperMode, CreateDcbErrorButton(DcbFunction.Mlat, ["MLAT", "OFF"])));
		mDcbButtons.Add((DcbMenu.OperMode, CreateDcbErrorButton(DcbFunction.Asr, ["ASR", "OFF"])));
		mDcbButtons.Add((DcbMenu.OperMode, CreateDcbMenuButton(DcbFunction.OperMode, ["OPER", "MODE"])));

		// Registration comes last, after every menu list is filled, so any event arriving through
		// this scope sees the complete button set.
		this.Register(DisplaySettings.EventScope);
	}

	private void TimeshareTimer_Tick(object? sender, ElapsedEventArgs e) {
		// The period is reloaded from settings on every tick, so the fixed 2000 ms applies only to
		// the first tick. A changed setting takes effect one tick late, because the new value is
		// set only after the previous period has elapsed.
		mTimeshareTimer.Interval = mGeneralSettings.CatArrTimeshareInterval;
		// Four-phase cycle: Cat, then CatFadeOut, then Arr, then ArrFadeOut, then back to Cat.
		// Each tick advances exactly one phase and returns. With a 2000 ms interval each phase
		// shows for 2 s and a full cycle takes 8 s. A state outside these four is left unchanged,
		// so the cycle never starts from it.
		if (mDisplayContext.CatArrTimeshareState == TimeshareState.Cat) {
			mDisplayContext.CatArrTimeshareState = TimeshareState.CatFadeOut;
			return;
		}

		// These checks must stay separate early returns. Checking the state again after setting it
		// in the same tick would skip a phase, so Cat would jump straight to Arr.
		if (mDisplayContext.CatArrTimeshareState == TimeshareState.CatFadeOut) {
			mDisplayContext.CatArrTimeshareState = TimeshareState.Arr;
			return;
		}

		if (mDisplayContext.CatArrTimeshareState == TimeshareState.Arr) {
			mDisplayContext.CatArrTimeshareState = TimeshareState.ArrFadeOut;
			return;
		}

		// Closing the cycle here means the label alternates indefinitely while the timer runs.
		if (mDisplayContext.CatArrTimeshareState == TimeshareState.ArrFadeOut) {
			mDisplayContext.CatArrTimeshareState = TimeshareState.Cat;
			return;
		}
	}
}
