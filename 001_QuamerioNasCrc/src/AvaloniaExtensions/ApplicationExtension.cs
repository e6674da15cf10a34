using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace AvaloniaExtensions;
/// <summary>
/// Helpers that act only under the classic desktop lifetime. Under any other lifetime, the setter
/// and Shutdown do nothing and the getter returns null.
/// </summary>
public static class ApplicationExtension
{
    public static void MainWindow(this Application app, Window window)
    {
        if (app.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = window;
        }

    }
    /// <summary>
    /// Returns null when the lifetime is not classic desktop or no main window has been set.
    /// </summary>
    public static Window? MainWindow(this Application app)
    {
        if (app.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            return desktop.MainWindow;
        }

        return null;
    }

    /// <summary>
    /// Runs from the UI loop, since the lifetime's shutdown also stops the dispatcher and may be asked
    /// for before the loop has started.
    /// </summary>
    public static void Shutdown(this Application app)
    {
        if (app.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            Dispatcher.UIThread.Post(() => desktop.Shutdown());
        }
    }

}
