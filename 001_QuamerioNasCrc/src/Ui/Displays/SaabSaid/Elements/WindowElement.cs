using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

/// <summary>
/// A visual element that exists within some window in a DCB display.
/// </summary>
public abstract class WindowElement : IDisposable
{
    /// <summary>
    /// Guards Dispose so that repeated calls do nothing after the first.
    /// </summary>
    protected bool mIsDisposed;
    protected SaabSaidDisplayContext mDisplayContext;
    protected SaabSaidWindow mWindow;
    /// <summary>
    /// Reaches the manager's active window, which may not be this element's window.
    /// </summary>
    protected ISaabSaidWindowManager mWindowManager;

    protected WindowElement(SaabSaidDisplayContext displayContext, SaabSaidWindow window, ISaabSaidWindowManager windowManager)
    {
        mDisplayContext = displayContext;
        mWindow = window;
        mWindowManager = windowManager;
    }

    /// <summary>
    /// A shorthand to get the display settings for this window's associated display.
    /// </summary>
    protected SaabSaidDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// A shorthand to get the current preference set for this window's display.
    /// </summary>
    protected PrefSets.PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

    /// <summary>
    /// A shorthand to get the window settings for this window.
    /// </summary>
    protected SaabSaidWindowSettings WindowSettings => mWindow.Settings;

    /// <summary>
    /// A shorthand to get the window settings for the active window of this window's manager.
    /// </summary>
    protected SaabSaidWindowSettings ActiveWindowSettings => mWindowManager.ActiveWindow.Settings;

    /// <summary>
    /// A shorthand to get the display engine for this window.
    /// </summary>
    protected DisplayEngine Engine => mWindow.Engine;

    /// <summary>
    /// Overrides release their own resources and then call this base method, which only records
    /// disposal.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
    }

    /// <inheritdoc cref="IDisposable.Dispose"/>
    public void Dispose()
    {
        Dispose(true);
        // Stops the finalizer from running if a derived type declares one, because cleanup has
        // already happened.
        GC.SuppressFinalize(this);
    }
}
