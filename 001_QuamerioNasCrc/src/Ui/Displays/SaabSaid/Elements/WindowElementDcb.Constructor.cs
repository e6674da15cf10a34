/*
 * Builds the whole button table for the DCB window element at construction time. The constructor
 * stores its services and sets the input priority, cursor priority and Z coordinate. It then
 * appends every menu's buttons to one flat list, tagging each button with the DcbMenu it belongs
 * to. A menu is not a separate collection: it is simply the set of entries that share a tag, in
 * the order they were added. Registering with the event bus is the last step, so it happens only
 * after that list is complete.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// One flat list serves every menu, and each entry pairs a button with its DcbMenu tag. To get
    /// a menu's buttons, take the entries with that tag in insertion order. The same DcbFunction
    /// can therefore appear several times under different tags: Done occurs in every menu except
    /// Main and Off. Inserting or removing an entry moves the position of every later entry that
    /// has the same tag.
    /// </summary>
    private readonly List<(DcbMenu menu, DcbButton button)> mDcbButtons = [];
    /// <summary>
    /// Starts empty, and the constructor adds nothing to it. The element type is written out fully
    /// qualified.
    /// </summary>
    private readonly List<global::Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets.PrefSet> mPrefSets = [];
    /// <summary>
    /// Starts as Rectangle.Empty (X, Y, width and height all zero), and the constructor never
    /// assigns it. Any code that reads it before another member sets it gets a zero-size rectangle
    /// at the origin.
    /// </summary>
    private Rectangle mDcbBounds = Rectangle.Empty;
    /// <summary>
    /// Also starts as a zero-size rectangle at the origin, and the constructor leaves it unchanged.
    /// </summary>
    private Rectangle mCurrentMenuBounds = Rectangle.Empty;
    /// <summary>
    /// Starts at 1. This lines up with the two preference page buttons further down, labelled 1-16
    /// and 17-32, which split the preference slots into pages of 16.
    /// </summary>
    private int mPrefPage = 1;

    /// <summary>
    /// Only the display context, window and window manager go to the base class. Every other
    /// dependency is kept in a field on this class.
    /// </summary>
    public WindowElementDcb(INetworkClient networkClient, SaabSaidDisplayContext displayContext,
        SaabSaidWindow window, GeneralSettings generalSettings, ISaabSaidTrackRepository trackRepository,
        IInputManager inputManager, ISaabSaidTempDataRepository tempDataRepository,
        ISaabSaidTempDataPresetRepository tempDataPresetRepository, ISaabSaidWindowManager windowManager,
        ISaabSaidUndoManager undoManager, IPrefSetManager prefSetManager)
        : base(displayContext, window, windowManager)
    {
        // None of these services is called during construction. They are only stored for use once
        // the element exists.
        mNetworkClient = networkClient;
        // The display context is kept here as well, even though it was already passed to the base
        // constructor.
        mDisplayContext = displayContext;
        mGeneralSettings = generalSettings;
        mTrackRepository = trackRepository;
        mInputManager = inputManager;
        mTempDataRepository = tempDataRepository;
        mTempDataPresetRepository = tempDataPresetRepository;
        mUndoManager = undoManager;
        mPrefSetManager = prefSetManager;

        // Both priorities and the Z coordinate are set before any button is created and before the
        // element is registered with the event bus.
        InputPriority = 1;
        CursorPriority = 1;
        mZCoord = -1;

        // Main menu: 25 entries, from RANGE through the system state button. Each label is given
        // as a list of strings, and some buttons have more than one entry.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.Range, ["RANGE"], true)));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.MapReposition, ["MAP", "RPOS"])));
        // Rotate is the only value button that passes false as the trailing flag. Every other
        // value button in the table passes true, and the ROTATE entry under Tools repeats the same
        // false.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.Rotate, ["ROTATE"], false)));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Undo, ["UNDO"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.Default, ["DEFAULT"])));
        // The PREF label has a second entry that is a single space.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Prefs, ["PREF", " "])));
        // This toggle passes an empty label list plus the two strings DAY and NITE. DbFullPart
        // uses the same form with FULL and PART.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DayNite, [], "DAY", "NITE")));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Brightness, ["BRITE"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.CharSize, ["CHAR", "SIZE"])));
        // The empty slot here is made with CreateDcbMenuButton and DcbFunction.Vacant, not with
        // CreateDcbVacantButton. The Tools menu uses the same form once.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Vacant, [])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Tools, ["TOOLS"])));
        // VectorOnOff and VectorLength both carry the label VECTOR. Only their DcbFunction and
        // button kind tell them apart.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.VectorOnOff, ["VECTOR"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.VectorLength, ["VECTOR"], true)));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.TempData, ["TEMP DATA"])));

        // Second part of Main. Its last two entries, the DCB toggle and the system state button,
        // are created again as the whole Off menu.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbValueButton(DcbFunction.LeaderLength, ["LDR LNG"], true)));
        // The two LOCAL menu buttons differ only in their function and in the range text on their
        // second label line.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Local1, ["LOCAL", "101-188"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.Local2, ["LOCAL", "189-276"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.DataBlockArea, ["DB", "AREA"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbMenuButton(DcbFunction.DataBlockEdit, ["DB EDIT"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DataBlocksOnOff, ["DB"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.InitControl, ["INIT", "CNTL"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.TrackSuspend, ["TRK", "SUSP"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbButton(DcbFunction.TermControl, ["TERM", "CNTL"])));
        // DcbOnOff is created here and again under DcbMenu.Off, each with its own
        // CreateDcbToggleButton call.
        mDcbButtons.Add((DcbMenu.Main, CreateDcbToggleButton(DcbFunction.DcbOnOff, ["DCB"])));
        mDcbButtons.Add((DcbMenu.Main, CreateDcbSystemStateButton()));

        // Pref menu: 26 entries. It starts with numbered preference slots, passed to
        // CreateDcbPrefButton with slot numbers running from 1 to 16.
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
        // This slot takes its number from COLUMN_COUNT rather than a literal. Changing that
        // constant changes this button's number as well, and the same holds for the matching temp
        // data preset slot.
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, COLUMN_COUNT)));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 15)));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbPrefButton(DcbFunction.Pref, 16)));
        // The two page buttons cover 1-16 and 17-32, so each page is 16 slots, matching the count
        // of numbered slots above.
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbMenuButton(DcbFunction.PrefsPage1, ["1-16"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbMenuButton(DcbFunction.PrefsPage2, ["17-32"])));
        // DEFAULT and UNDO repeat functions from Main but are built by their own create calls.
        // Editing the Main entries does not change these.
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Default, ["DEFAULT"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Undo, ["UNDO"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.OpInits, ["OP INITS", "<>"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.SavePref, ["SAVE AS"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.ModifyPref, ["MODIFY"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.ChangePin, ["CHG", "PIN"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.DeletePref, ["DELETE"])));
        mDcbButtons.Add((DcbMenu.Pref, CreateDcbButton(DcbFunction.Done, ["DONE"])));

        // Brightness menu: 14 entries. Two vacant slots come first, then nine value buttons, DONE,
        // and two more vacant slots.
        mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.Brightness, CreateDcbVacantButton()));
        // Every brightness value button passes true as its trailing flag.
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

        // CharSize menu: 14 entries. Four vacant slots come first, then five value buttons, DONE,
        // and four vacant slots.
        mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.CharSize, CreateDcbVacantButton()));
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

        // DbEdit menu: 17 entries. Four vacant slots come first, then eight data block toggles,
        // DONE, and four vacant slots.
        mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.DbEdit, CreateDcbVacantButton()));
        // The same eight toggles, in the same order, appear again under DefineTraitArea and
        // ModifyTraitArea, each built by a separate call.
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

        // Tools menu: 24 entries with no leading vacant slots. It repeats MapReposition and Rotate
        // from Main, and Rotate again uses the false flag.
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.ToolsRange, ["RANGE"], true)));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.RangeRingsOnOff, ["RNG RNG"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.RangeRingsScale, ["RNG RING", "SCALE"], true)));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.MapReposition, ["MAP", "RPOS"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.Rotate, ["ROTATE"], false)));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.NewWindow, ["NEW", "WINDOW"])));

        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.ResizeWindow, ["RESIZE", "WINDOW"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DeleteWindow, ["DELETE", "WINDOW"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.WindowReposition, ["WINDOW", "RPOS"])));
        // HistoryOnOff and History share the label HISTORY, in the same way as the VECTOR pair in
        // Main.
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.HistoryOnOff, ["HISTORY"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.History, ["HISTORY"], true)));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.CoastOnOff, ["COAST"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.CoastReposition, ["COAST", "RPOS"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.PreviewReposition, ["PREVIEW", "RPOS"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbValueButton(DcbFunction.CursorSpeed, ["CSR SPD"], true)));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.CursorHomeOnOff, ["CSR", "HOME"])));
        // The four DCB placement buttons are added in the order top, left, right, bottom.
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbTop, ["DCB", "TOP"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbLeft, ["DCB", "LEFT"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbRight, ["DCB", "RIGHT"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.DcbBottom, ["DCB", "BOTTOM"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbToggleButton(DcbFunction.LabelDeconflict, ["LABEL", "DE-CNFLT"])));
        // A vacant slot built as a menu button, the same form as the one in Main. It is followed
        // by DONE and then one CreateDcbVacantButton entry.
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbMenuButton(DcbFunction.Vacant, [])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbButton(DcbFunction.Done, ["DONE"])));
        mDcbButtons.Add((DcbMenu.Tools, CreateDcbVacantButton()));

        // TempData menu: 14 entries. Four vacant slots come first, then the stored global menu
        // button, six action buttons, DONE, and two vacant slots.
        mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
        mDcbButtons.Add((DcbMenu.TempData, CreateDcbVacantButton()));
        // This label has four entries, the most of any button in the table.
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

        // StoredGlobalTempData menu: 31 entries. It starts with 22 preset slots numbered 1 to 22,
        // then six page buttons, SAVE, DELETE PRESET and DONE. The menu has no vacant entries.
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 1)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 2)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 3)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 4)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 5)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 6)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 7)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 8)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 9)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 10)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 11)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 12)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 13)));
        // As in the Pref menu, this slot's number comes from COLUMN_COUNT.
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, COLUMN_COUNT)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 15)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 16)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 17)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 18)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 19)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 20)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 21)));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbPrefButton(DcbFunction.TempDataPreset, 22)));
        // The page labels are 1-22, 23-44, 45-66 and 67-88 for single pages of 22, plus 1-44 and
        // 45-88 for pairs of pages. Each single page matches the 22 slot buttons above.
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage1, ["1-22"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPages1and2, ["1-44"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage2, ["23-44"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage3, ["45-66"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPages3and4, ["45-88"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbMenuButton(DcbFunction.StoredGlobalTempDataPage4, ["67-88"])));
        // Save and delete act on presets and come just before DONE, which is this menu's last
        // entry.
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.SaveTempDataPreset, ["SAVE"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.DeleteTempDataPreset, ["DELETE", "PRESET"])));
        mDcbButtons.Add((DcbMenu.StoredGlobalTempData, CreateDcbButton(DcbFunction.Done, ["DONE"])));

        // DbArea menu: 14 entries. Four vacant slots come first, then five area buttons, DONE, and
        // four vacant slots.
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

        // DefineTraitArea menu: two vacant slots, then the eight DbEdit toggles, two value
        // buttons, a vector toggle, two leader value buttons and DONE. With the extra vacant slot
        // added after DONE, the menu has 17 entries.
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
        // DataBlockCharSize and DataBlocksBrightness are the same functions used in CharSize and
        // Brightness. Here they get the shorter labels DB SIZE and DB BRITE.
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DataBlockCharSize, ["DB SIZE"], true)));
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DataBlocksBrightness, ["DB BRITE"], true)));
        // DbAreaVectorOnOff, DbAreaLeaderLength and DbAreaLeaderDirection are separate functions
        // from Main's VectorOnOff and LeaderLength. They do not share an entry with them.
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbToggleButton(DcbFunction.DbAreaVectorOnOff, ["VECTOR"])));
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DbAreaLeaderLength, ["LDR LNG"], true)));
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbValueButton(DcbFunction.DbAreaLeaderDirection, ["LDR DIR"], true)));
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbButton(DcbFunction.Done, ["DONE"])));

        // This vacant entry is tagged DefineTraitArea, so it is that menu's seventeenth and last
        // entry.
        mDcbButtons.Add((DcbMenu.DefineTraitArea, CreateDcbVacantButton()));
        // ModifyTraitArea menu: the same sequence of functions and labels as DefineTraitArea, two
        // vacant slots through DONE, each built by a separate call.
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

        // Tagged ModifyTraitArea, so that menu also ends after DONE with a vacant slot, giving 17
        // entries.
        mDcbButtons.Add((DcbMenu.ModifyTraitArea, CreateDcbVacantButton()));
        // Off menu: just two entries, the DCB toggle and the system state button, the same two
        // functions that end Main.
        mDcbButtons.Add((DcbMenu.Off, CreateDcbToggleButton(DcbFunction.DcbOnOff, ["DCB"])));
        mDcbButtons.Add((DcbMenu.Off, CreateDcbSystemStateButton()));

        // Registration comes after every field is set and every menu's entries are in the list, so
        // at registration time the element is fully built.
        EventBus.Register(this, DisplaySettings.EventScope);
    }
}
