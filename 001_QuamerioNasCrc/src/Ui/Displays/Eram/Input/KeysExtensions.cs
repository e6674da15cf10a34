/*
 * Extension methods that test the given key against the modifiers held in the event args; only the
 * modifiers come from the event, not its key.
 */
using Avalonia.Input;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

internal static class KeysExtensions {
    public static bool IsFunction(this Key key, KeyEventArgs e) {
        bool control = e.KeyModifiers.HasFlag(KeyModifiers.Control);
        // Extra modifiers are not rejected, so Shift+F3 also counts as a function key.
        return key is >= Key.F1 and <= Key.F9 || (control && key is Key.R);
    }

    public static bool IsMultifunction(this Key key, KeyEventArgs e) {
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control) || !e.KeyModifiers.HasFlag(KeyModifiers.Shift)) {
            return false;
        }
        return key is Key.B or Key.O;
    }

    public static bool IsMsgAck(this Key key, KeyEventArgs e) {
        return e.KeyModifiers.HasFlag(KeyModifiers.Control) && key == Key.Delete;
    }
}
