/*
 * Reports whether a mouse button is the left or the middle one.
 */
using Avalonia.Input;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
internal static class MouseButtonExtensions {
    public static bool IsTbpOrTbe(this MouseButton button) {
        return button is MouseButton.Left or MouseButton.Middle;
    }
}
