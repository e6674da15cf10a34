/*
 * Presents one SaabSaid display to the surrounding UI, exposing the settings, context, window
 * manager and input manager given to the primary constructor. Bookmark calls go to the window
 * manager. The view registers itself through SetView, and disposal disposes that view and raises
 * Disposed. Property change notification is woven in by the PropertyChanged attribute.
 */
using Ninject.Infrastructure.Disposal;
using PropertyChanged;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid;

[AddINotifyPropertyChangedInterface]
public class SaabSaidDisplayViewModel(
    SaabSaidDisplaySettings displaySettings,
    SaabSaidDisplayContext displayContext,
    ISaabSaidWindowManager windowManager,
    IInputManager inputManager)
    : IDisplayViewModel, INotifyWhenDisposed, IClipsMouse
{
    public event EventHandler? Disposed;

    private SaabSaidDisplaySettings? mDisplaySettings = displaySettings;
    private IDisposable? mView;

    public bool IsDisposed { get; private set; }

    public bool IsCloseable => mDisplaySettings!.IsSecondary;

    public bool IsSelected { get; set; }

    public bool FocusOnLoad { get; set; }

    public bool IsConfigurable => true;
    public bool IsMouseClipped
    {
        get
        {
            // False when no view is set or the view does not implement IClipsMouse.
            return (mView as IClipsMouse)?.IsMouseClipped ?? false;
        }
    }

    public DisplaySettings BaseSettings => mDisplaySettings!;
    public SaabSaidDisplayContext DisplayContext { get; } = displayContext;
    public ISaabSaidWindowManager WindowManager { get; } = windowManager;
    public IInputManager InputManager { get; } = inputManager;

    public void SetBookmark(int index)
    {
        WindowManager.SetBookmark(index);
    }

    public void RecallBookmark(int index)
    {
        // Recall is ignored while the input manager has the mouse clipped; SetBookmark has no such
        // check.
        if (!InputManager.IsMouseClipped)
        {
            WindowManager.RecallBookmark(index);
        }
    }

    public void SetView(IDisposable view)
    {
        mView = view;
    }

    /// <summary>
    /// Only the first call has any effect; the view is disposed and Disposed raised only when
    /// disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            mView?.Dispose();
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        IsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
