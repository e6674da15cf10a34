/*
 * Receives keyboard and mouse events, and slews on icons, temp data, windows, temp data presets
 * and pref sets, for an Asdex display. It holds the current command and the system response text.
 * It also takes requests to change runway state, runway configuration and alert inhibits, to reset
 * defaults and to undo. It extends IClipsMouse and adds capture to a Rectangle, release and
 * restore of the mouse.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;

using Avalonia.Input;
using System.Drawing;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Entities;

public interface IInputManager : IClipsMouse
{
    public AsdexCommand Command { get; }
    public string SystemResponse { get; }
    public bool IsReadonly { get; }

    public Task HandleIconSlew(ISelectableIcon selectableIcon, bool fromCoastList = false, bool isRightClick = false);
    public Task HandleTempDataSlew(ITempDataObject tempData);
    public Task HandleWindowSlew(AsdexWindow window);
    public Task HandleTempDataPresetSlew(AsdexTempDataPresetDto tempDataPreset);
    public void HandlePreviewKeyDown(KeyEventArgs e);
    /// <summary>
    /// HandleKeyDown is the only awaitable key handler; preview-key and text input handling are
    /// synchronous.
    /// </summary>
    public Task HandleKeyDown(KeyEventArgs e);
    public void HandleKeyPress(TextInputEventArgs e);
    public void HandleMouseDown(CRCMouseEventArgs e);
    public void HandleMouseWheel(CRCMouseWheelEventArgs e);
    public void HandleMouseMove(CRCMouseEventArgs e);
    public void CaptureMouse(Rectangle bounds);
    public void ReleaseMouse();
    public void RestoreMouseCapture();
    public void SetCommand(AsdexCommandType newCommandType, string response);
    /// <summary>
    /// Entries, response and the accelerator flag are optional here, while the other overload
    /// requires a response.
    /// </summary>
    public void SetCommand(AsdexCommandType newCommandType, string[]? entries = null, string? response = null, bool fromAccelerator = false);
    public void ShowSystemResponse(string response);
    public void ClearSystemResponse();
    public void OpenCloseRunwayRequested(string runwayId, bool isClosed);
    public void ToggleTempDataPresetRequested(int presetId);

    public void SetRunwayConfigurationRequested(AsdexRunwayConfiguration configuration);
    public void EnableInhibitArrivalAlertsRequested(string positionId, bool isInhibited);
    public void EnableAllAlertsRequested();
    public void ResetDefaultsRequested();
    public void HandleUndoRequested();

    public void HandlePrefSetSlew(string id);
}
