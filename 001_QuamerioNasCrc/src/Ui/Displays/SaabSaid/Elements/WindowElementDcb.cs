/*
 * Holds the injected services, fixed sizes and interaction state of a window element that is also
 * an input sink and cursor changer. Which button is active is not stored here; it is read from and
 * written to each button's own IsActive flag.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    public const int BUTTON_SPACING = 3;
    private const int COLUMN_COUNT = 14;

    private readonly INetworkClient mNetworkClient;
    private readonly GeneralSettings mGeneralSettings;
    private readonly ISaabSaidTrackRepository mTrackRepository;
    private readonly ISaabSaidTempDataRepository mTempDataRepository;
    private readonly ISaabSaidTempDataPresetRepository mTempDataPresetRepository;
    private readonly IInputManager mInputManager;
    private readonly ISaabSaidUndoManager mUndoManager;
    private readonly IPrefSetManager mPrefSetManager;

    private readonly double mZCoord;

    private Size mButtonSize = new(33, 33);
    private Size mOffSize = new(147, 33);

    private int mPreviousValue;

    private bool mRepositionCursor;

    private DcbButton? mClickedButton;

    public int InputPriority { get; }
    public int CursorPriority { get; }

    public Size Size { get; private set; }

    /// <summary>
    /// The getter returns the first button whose IsActive is set, or null if none is. Setting null
    /// clears the flag on every button, while a non-null value sets only that button's flag and
    /// leaves the others unchanged.
    /// </summary>
    private DcbButton? ActiveButton
    {
        get => GetAllDcbButtons().Find(b => b.IsActive);
        set
        {
            if (value == null)
            {
                GetAllDcbButtons().ForEach(b => b.IsActive = false);
                return;
            }

            value.IsActive = true;
        }
    }

    /// <summary>
    /// These read the window manager on every access, so they follow its current display size and
    /// windows.
    /// </summary>
    private Size DisplaySize => mWindowManager.DisplaySize;
    private SaabSaidWindow? ActiveWindow => mWindowManager.ActiveWindow;
    private DisplayEngine? MainEngine => mWindowManager.MainWindow.Engine;
}
