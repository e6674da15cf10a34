using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input.Platform;

namespace Quamerio.Nas.Crc.Utils;

public static class Clipboard
{
    /// <summary>
    /// The clipboard of the active window (else the main or first window); null before any window opens.
    /// </summary>
    public static IClipboard? Get()
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            return null;
        }

        var window = desktop.Windows.FirstOrDefault(w => w.IsActive) ?? desktop.MainWindow ?? desktop.Windows.FirstOrDefault();
        return window?.Clipboard;
    }
}
