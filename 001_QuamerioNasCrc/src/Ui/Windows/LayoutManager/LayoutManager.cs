using Avalonia;
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.Windows.LayoutManager;

/// <summary>
/// Places each registered window where its settings say, and writes each window's place back into
/// its settings when asked and when the window is unregistered.
/// </summary>
public class LayoutManager : ILayoutManager
{
    private readonly Dictionary<Window, WindowSettings> mWindows = [];

    public void RegisterWindow(Window window, WindowSettings settings)
    {
        mWindows[window] = settings;

        // A window never placed keeps its own size and start location.
        if (settings.Bounds.Width > 0 && settings.Bounds.Height > 0)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Position = new PixelPoint((int)settings.Bounds.X, (int)settings.Bounds.Y);
            window.Width = settings.Bounds.Width;
            window.Height = settings.Bounds.Height;
        }

        if (settings.IsMaximized)
        {
            window.WindowState = WindowState.Maximized;
        }
    }

    public void UnregisterWindow(Window window)
    {
        if (mWindows.Remove(window, out var settings))
        {
            UpdateWindowSettings(window, settings);
        }
    }

    public void UpdateAllWindowSettings()
    {
        foreach (var (window, settings) in mWindows)
        {
            UpdateWindowSettings(window, settings);
        }
    }

    /// <summary>
    /// A maximized or minimized window keeps the bounds it had when last shown normally.
    /// </summary>
    private static void UpdateWindowSettings(Window window, WindowSettings settings)
    {
        settings.IsMaximized = window.WindowState is WindowState.Maximized or WindowState.FullScreen;
        if (window.WindowState == WindowState.Normal && window.ClientSize.Width > 0)
        {
            settings.Bounds = new Rect(window.Position.X, window.Position.Y, window.ClientSize.Width,
                window.ClientSize.Height);
        }
    }
}
