/*
 * Modes of mouse capture during Asdex input, with Released as the zero default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;

public enum MouseCaptureType
{
    Released,
    Dcb,
    Point,
    Box,
    TempDataPresets,
    PrefSets,
    ListPosition,
    WindowPosition,
    ResizeWindow,
    Screen,
}
