/*
 * Hosts the ASDEX canvas and connects it to an AsdexDisplayViewModel received through DataContext.
 * Once the control is loaded, it registers with the EventBus under the settings' event scope and
 * gives the canvas to the window manager. It also hooks the host window's activation events,
 * initializes and sizes the window manager, optionally takes focus, and then announces
 * DisplayLoaded. Unloaded reverses these subscriptions, and Dispose also disposes the window
 * manager. DataContext must be assigned before the control loads, because every accessor below
 * dereferences the view model.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex;

/// <summary>
/// Displays the main radar contents
/// </summary>
public partial class AsdexDisplay : UserControl, IDisposable, IClipsMouse
{
    private bool mIsDisposed;
    private AsdexDisplayViewModel? mViewModel;
    /// <summary>
    /// These accessors throw NullReferenceException if read before AsdexDisplay_DataContextChanged
    /// has stored a view model.
    /// </summary>
    private AsdexDisplayContext DisplayContext => mViewModel!.DisplayContext;
    private AsdexDisplaySettings Settings => DisplayContext.Settings;
    private IInputManager InputManager => mViewModel!.InputManager;
    private IAsdexWindowManager WindowManager => mViewModel!.WindowManager;
    private Window? mDisplayWindow;

    /// <summary>
    /// Gets a value indicating whether the scope's mouse should be clipped
    /// </summary>
    public bool IsMouseClipped => InputManager.IsMouseClipped;

    /// <summary>
    /// Initializes a new instance of the <see cref="AsdexDisplay"/> class.
    /// </summary>
    public AsdexDisplay()
    {
        InitializeComponent(true);
        Loaded += OnLoaded;
        Unloaded += AsdexDisplay_Unloaded;
        DataContextChanged += AsdexDisplay_DataContextChanged;
    }

    public void OnLoaded(object? sender, RoutedEventArgs e)
    {
        AsdexDisplay_Loaded(this, new RoutedEventArgs());
    }

    /// <summary>
    /// Handles the event that requests focus on the display
    /// </summary>
    /// <param name="evt"></param>
    public async void HandleEvent(DisplayFocusRequested evt)
    {
        // Focus requests reach every registered display, so only the display whose settings Id
        // matches acts on one.
        if (evt.DisplayId != Settings.Id)
        {
            return;
        }

        await SetFocus();
    }

    private async void AsdexDisplay_Loaded(object? sender, RoutedEventArgs e)
    {
        EventBus.Register(this, Settings.EventScope);
        WindowManager.CanvasControl = CanvasControl;
        CanvasControl.SizeChanged += HandleSizeChanged;
        // The top level is cast to Window so its activation events can be hooked; the reference is
        // kept so Unloaded and Dispose can detach them.
        mDisplayWindow = (Window?)TopLevel.GetTopLevel(this);
        mDisplayWindow!.Activated += Window_Activated;
        mDisplayWindow.Deactivated += Window_Deactivated;

        // Initialize runs before the first resize call, which passes the current bounds truncated
        // to whole pixels, e.g. 800.7 x 600.2 becomes 800 x 600.
        WindowManager.Initialize();
        WindowManager.HandleDisplayResize(new Size((int)CanvasControl.Bounds.Width, (int)CanvasControl.Bounds.Height));

        if (mViewModel is {FocusOnLoad: true})
        {
            await SetFocus();
        }

        // Listeners are told only after initialization, sizing and any focus request have
        // finished.
        EventBus.Publish(this, DisplayLoaded.Instance, Settings.EventScope);
    }

    private void AsdexDisplay_Unloaded(object? sender, RoutedEventArgs e)
    {
        // Unloaded undoes the Loaded subscriptions, so loading the control again does not attach
        // duplicate handlers.
        EventBus.Unregister(this);
        CanvasControl.SizeChanged -= HandleSizeChanged;

        if (mDisplayWindow != null)
        {
            mDisplayWindow.Activated -= Window_Activated;
            mDisplayWindow.Deactivated -= Window_Deactivated;
            mDisplayWindow = null;
        }

        WindowManager.Unload();
    }

    private async Task SetFocus()
    {
        // WindowManager.SetFocus runs on a thread-pool thread, and callers await its completion.
        await Task.Run(() =>
        {
            WindowManager.SetFocus();
        });
    }

    /// <summary>
    /// Performs events required when the data context is first assigned.
    /// </summary>
    private void AsdexDisplay_DataContextChanged(object? sender, EventArgs e)
    {
        // A cleared DataContext is ignored, and the previously stored view model stays in place.
        if (DataContext == null)
        {
            return;
        }

        // Type check
        if (DataContext is not AsdexDisplayViewModel viewModel)
        {
            throw new ApplicationException(
                $"Invalid type provided for DataContext. Expecting {nameof(AsdexDisplayViewModel)}, received {DataContext.GetType().Name}.");
        }

        mViewModel = viewModel;
        // The view model gets a reference back to this view.
        mViewModel.SetView(this);
    }

    /// <summary>
    /// Passes the new canvas size on to the window manager.
    /// </summary>
    private void HandleSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        WindowManager.HandleDisplayResize(new Size((int)e.NewSize.Width, (int)e.NewSize.Height));
    }
    
    private void Window_Activated(object? sender, EventArgs e)
    {
        InputManager.RestoreMouseCapture();
    }

    private void Window_Deactivated(object? sender, EventArgs e)
    {
        // Losing activation is broadcast on the display's event scope rather than handled here.
        EventBus.Publish(this, DisplayDeactivated.Instance, DisplayContext.EventScope);
    }

    protected virtual void Dispose(bool disposing)
    {
        // This flag makes repeated Dispose calls do nothing.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            WindowManager.Dispose();

            // Both Dispose and Unloaded null this field, so whichever runs second skips detaching
            // the window handlers.
            if (mDisplayWindow != null)
            {
                mDisplayWindow.Activated -= Window_Activated;
                mDisplayWindow.Deactivated -= Window_Deactivated;
                mDisplayWindow = null;
            }

            CanvasControl.SizeChanged -= HandleSizeChanged;
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
