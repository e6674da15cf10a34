/*
 * Base for elements drawn in an ASDEX window, holding the display context, owning window and
 * window manager passed in at construction. Its shortcut properties read settings, the current
 * pref set and the engine through those references on every access, so they reflect changes made
 * elsewhere. Dispose follows the standard pattern: subclasses override Dispose(bool) for their own
 * cleanup and should call this base, which marks the element disposed.
 */
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public abstract class WindowElement : IDisposable
{
    protected bool mIsDisposed;
    protected AsdexDisplayContext mDisplayContext;
    protected AsdexWindow mWindow;
    protected IAsdexWindowManager mWindowManager;

    protected WindowElement(
        AsdexDisplayContext displayContext,
        AsdexWindow window,
        IAsdexWindowManager windowManager)
    {
        mDisplayContext = displayContext;
        mWindow = window;
        mWindowManager = windowManager;
    }

    protected AsdexDisplaySettings DisplaySettings => mDisplayContext.Settings;

    protected PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

    protected AsdexWindowSettings WindowSettings => mWindow.Settings;

    /// <summary>
    /// Follows whichever window the manager reports as active, which may be a different window than
    /// the one this element belongs to.
    /// </summary>
    protected AsdexWindowSettings ActiveWindowSettings => mWindowManager.ActiveWindow.Settings;
    
    protected DisplayEngine Engine => mWindow.Engine;

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here, so cleanup in overrides that checks this flag first
        // runs once.
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
