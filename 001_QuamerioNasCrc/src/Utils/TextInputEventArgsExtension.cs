/*
 * Gives the first character of text input, or '\0' when Text is null.
 */
using Avalonia.Input;

namespace Quamerio.Nas.Crc.Utils;

public static class TextInputEventArgsExtension {
    public static char KeyChar(this TextInputEventArgs e) {
        return e.Text?[0] ?? '\0';
    }
}
