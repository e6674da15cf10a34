/*
 * Holds the state of a window element that implements input, cursor and display interfaces:
 * injected repositories and managers, buttons paired with their menus, preference sets, layout
 * rectangles and sizes, and a repeating timer with its cycle counter. The ActiveButton property
 * and the expression-bodied shortcuts give quick access to the buttons and to data held by the
 * window manager and display context.
 */
using System.Collections.Generic;
using System.Drawing;
using Timer = System.Timers.Timer;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    public const int BUTTON_SPACING = 3;
    private const int COLUMN_COUNT = 14;
    private readonly GeneralSettings mGeneralSettings;
    private readonly IAsdexTrackRepository mTrackRepository;
    private readonly IAsdexTempDataRepository mTempDataRepository;
    private readonly IAsdexTempDataPresetRepository mTempDataPresetRepository;
    private readonly IAsdexSafetyLogicConfigurationRepository mSafetyLogicConfigurationRepository;
    private readonly INetworkClient mNetworkClient;
    private readonly IInputManager mInputManager;
    private readonly IAsdexAuralAlertManager mAuralAlertManager;
    private readonly IAsdexUndoManager mUndoManager;
    private readonly IPrefSetManager mPrefSetManager;

    private readonly double mZCoord;
    public int InputPriority { get; }
    public int CursorPriority { get; }

    /// <summary>
    /// Each button is stored with the menu it belongs to, and the list starts empty.
    /// </summary>
    private readonly List<(DcbMenu Menu, DcbButton Button)> mDcbButtons = [];
    private readonly List<PrefSet> mPrefSets = [];

    private Rectangle mDcbBounds;
    private Rectangle mCurrentMenuBounds;
    private Size mButtonSize;
    private Size mOffSize;
    public Size Size { get; private set; }

    /// <summary>
    /// AutoReset makes Elapsed fire every 2000 ms until the timer is stopped, on a thread-pool
    /// thread rather than the UI thread.
    /// </summary>
    private readonly Timer mTimeshareTimer = new() { Interval = 2000, AutoReset = true };
    private int mTimeshareCycle = 0;
    /// <summary>
    /// Page numbering starts at 1, not 0.
    /// </summary>
    private int mPrefPage = 1;
    private int mPreviousValue;
    private bool mRepositionCursor;

    private DcbButton mClickedButton;
    private bool didAllSizes;

    private DcbButton ActiveButton
    {
        get
        {
            // List.Find returns the first active button in list order, or null when none is
            // active.
            return GetAllDcbButtons().Find(b => b.IsActive);
        }
        set
        {
            // Assigning null clears every button; assigning a button only sets its flag, so
            // earlier active buttons stay active unless null is assigned first.
            if (value == null)
            {
                GetAllDcbButtons().ForEach(b => b.IsActive = false);
                return;
            }

            value.IsActive = true;
        }
    }

    /// <summary>
    /// These shortcuts are re-read on each access, so they follow later changes to the window
    /// manager and configuration.
    /// </summary>
    private Size DisplaySize => mWindowManager.DisplaySize;
    private AsdexWindow ActiveWindow => mWindowManager.ActiveWindow;
    private List<AsdexRunwayConfiguration> RunwayConfigurations => mDisplayContext.Configuration.RunwayConfigurations;
    private List<AsdexPosition> Positions => mDisplayContext.Configuration.Positions;
    private DisplayEngine MainEngine => mWindowManager.MainWindow.Engine;
}
