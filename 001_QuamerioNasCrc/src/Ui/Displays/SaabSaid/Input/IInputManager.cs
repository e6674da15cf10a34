/*
 * Contract for the SaabSaid input handler. It receives key, text and mouse events, handles slews
 * on icons, temp data, windows, presets and pref sets, and exposes the current command and system
 * response text. Besides IClipsMouse, it adds CaptureMouse and ReleaseMouse for a bounding
 * rectangle.
 */
using System.Drawing;
using System.Threading.Tasks;
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;

public interface IInputManager : IClipsMouse
{
    SaabSaidCommand Command { get; }
    string SystemResponse { get; }
    bool IsReadonly { get; }

    Task HandleIconSlew(ISelectableIcon selectableIcon, bool fromCoastList = false, bool isRightClick = false);
    Task HandleTempDataSlew(ITempDataObject tempData);
    Task HandleWindowSlew(SaabSaidWindow window);
    Task HandleTempDataPresetSlew(SaabSaidTempDataPresetDto tempDataPreset);
    /// <summary>
    /// The preview handler is synchronous, while HandleKeyDown returns a Task for callers to await.
    /// </summary>
    void HandlePreviewKeyDown(KeyEventArgs e);
    Task HandleKeyDown(KeyEventArgs e);
    void HandleKeyPress(TextInputEventArgs e);
    void HandleMouseDown(CRCMouseEventArgs e);
    void HandleMouseWheel(CRCMouseWheelEventArgs e);
    void HandleMouseMove(CRCMouseEventArgs e);
    void CaptureMouse(Rectangle bounds);
    void ReleaseMouse();
    void SetCommand(SaabSaidCommandType newCommandType, string response);
    /// <summary>
    /// A call with only a command type binds to this overload, since the other needs a response
    /// string. A literal null as the second argument is ambiguous between the two and will not
    /// compile, so name the parameter instead.
    /// </summary>
    void SetCommand(SaabSaidCommandType newCommandType, string[] entries = null, string response = null, bool fromAccelerator = false);
    void ShowSystemResponse(string response);
    void ClearSystemResponse();
    void ToggleTempDataPresetRequested(int presetId);
    void ResetDefaultsRequested();
    void HandleUndoRequested();
    void HandlePrefSetSlew(string id);
}
