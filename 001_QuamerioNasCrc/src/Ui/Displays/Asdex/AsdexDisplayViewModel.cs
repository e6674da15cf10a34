#nullable enable

using System;

using CommunityToolkit.Mvvm.ComponentModel;

using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex;

/// <summary>
///     The view model for the <see cref="AsdexDisplayView" />.
/// </summary>
public class AsdexDisplayViewModel : ObservableObject, IDisplayViewModel, IClipsMouse
{
    private  bool                     mIsDisposed;
    private  bool                     mIsSelected;
    private  bool                     mFocusOnLoad;
    private  IDisposable?             mView;

    public AsdexDisplayViewModel(AsdexDisplaySettings displaySettings, AsdexDisplayContext displayContext,
        IAsdexWindowManager windowManager, IInputManager inputManager)
    {
        BaseSettings   = displaySettings;
        DisplayContext = displayContext;
        WindowManager  = windowManager;
        InputManager   = inputManager;
    }

    /// <summary>
    ///     Invoked when the view model is disposed. Can be used to hook certain actions that apply to either the view or view
    ///     model.
    /// </summary>
    public event EventHandler? Disposed;
    /// <summary>
    /// The setter raises a property change notification, so observers see the switch to disposed.
    /// </summary>
    public bool                IsDisposed { get => mIsDisposed; private set => SetProperty(ref mIsDisposed, value); }

    /// <summary>
    /// Only secondary displays can be closed.
    /// </summary>
    public bool IsCloseable  => BaseSettings.IsSecondary;
    public bool IsSelected   { get => mIsSelected; set => SetProperty(ref mIsSelected, value); }
    public bool FocusOnLoad  { get => mFocusOnLoad; set => SetProperty(ref mFocusOnLoad, value); }
    public bool IsConfigurable => true;

    /// <summary>
    ///     The display settings associated with the view.
    /// </summary>
    public DisplaySettings BaseSettings { get; }

    /// <summary>
    ///     The display settings and state container.
    /// </summary>
    public AsdexDisplayContext DisplayContext { get; }

    /// <summary>
    ///     The window manager; keeps track of and controls windows.
    /// </summary>
    public IAsdexWindowManager WindowManager { get; }

    /// <summary>
    ///     The input manager; keeps track of and simulates mouse/keyboard input.
    /// </summary>
    public IInputManager InputManager { get; }


    /// <summary>
    /// Reports false when no view is set or the view does not implement IClipsMouse.
    /// </summary>
    public bool IsMouseClipped => (mView as IClipsMouse)?.IsMouseClipped ?? false;

    /// <summary>
    ///     Sets a bookmark at the provided index.
    /// </summary>
    /// <param name="index">The zero-based index of the zoom target to set.</param>
    public void SetBookmark(int index)
    {
        WindowManager.SetBookmark(index);
    }

    /// <summary>
    ///     Recalls a bookmark at the provided index.
    /// </summary>
    /// <param name="index">The zero-based index of the zoom target to recall.</param>
    public void RecallBookmark(int index)
    {
        // Hack to get around input issue where DCB will recall with BRITE button pressed.
        if (!InputManager.IsMouseClipped)
            WindowManager.RecallBookmark(index);
    }

    /// <summary>
    ///     Associates a <see cref="System.IDisposable" /> resource with the view model. The resource will be disposed when the
    ///     view model is disposed.
    /// </summary>
    /// <param name="view">The <see cref="System.IDisposable" /> resource to associate.</param>
    public void SetView(IDisposable view)
    {
        // Replaces any earlier view without disposing it; only the last view set is disposed with
        // the view model.
        mView = view;
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeat calls return here, so the view is disposed and Disposed is raised at most once.
        if (IsDisposed)
            return;

        // The view and the Disposed event are touched only on an explicit Dispose call. IsDisposed
        // is still set when disposing is false.
        if (disposing)
        {
            mView?.Dispose();
            // Subscribers are notified after the view has been disposed.
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        IsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppresses finalization after cleanup. The class declares no finalizer, but a derived
        // one would then not run.
        GC.SuppressFinalize(this);
    }
}
