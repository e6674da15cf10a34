/*
 * Hosts a radar-scope canvas and ties its lifetime to a view model supplied through DataContext.
 * When DataContext changes, the view model is captured and handed this view. On Loaded, the
 * control registers on the event bus, gives the canvas to the window manager, hooks canvas resizes
 * and the top-level window's activation events, initializes the window manager and sends it the
 * starting size. It may then take focus, and finally publishes DisplayLoaded. Unloaded undoes
 * these hooks and unloads the window manager, while Dispose disposes it instead.
 */
using System.Drawing;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Data.Facilities.Said.Saab;
using Quamerio.Nas.Data.Navigation;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid
{


    /// <summary>
    /// A display of the Saab Said Radar Scope.
    /// </summary>
    public partial class SaabSaidDisplay : UserControl, IDisposable, IClipsMouse
    {
        /// <summary>
        /// Guards Dispose so that a second call does nothing.
        /// </summary>
        private bool mIsDisposed;
        private SaabSaidDisplayViewModel mViewModel;
        private Window mDisplayWindow;

        #region Properties

        /// <summary>
        /// These properties all read through mViewModel, so using them before a view model has been
        /// set as DataContext throws a null reference exception.
        /// </summary>
        private SaabSaidDisplayContext DisplayContext => mViewModel.DisplayContext;
        private Settings.SaabSaidDisplaySettings Settings => DisplayContext.Settings;

        private IInputManager InputManager => mViewModel.InputManager;
        private ISaabSaidWindowManager WindowManager => mViewModel.WindowManager;

        /// <inheritdoc/>
        public bool IsMouseClipped => InputManager.IsMouseClipped;

        #endregion
        #region Constructor
        public SaabSaidDisplay()
        {
            InitializeComponent();

            Loaded += SaabSaidDisplay_Loaded;
            Unloaded += SaabSaidDisplay_Unloaded;
            DataContextChanged += SaabSaidDisplay_DataContextChanged;
        }

        /// <summary>
        /// Focus requests name a display id, and only a request matching this display's settings id
        /// is acted on.
        /// </summary>
        public async void HandleEvent(DisplayFocusRequested evt)
        {

            if (evt.DisplayId != Settings.Id)
            {
                return;
            }

            await SetFocus();
        }
        #endregion

        #region Event Handling and Window Management

        private async void SaabSaidDisplay_Loaded(object? sender, RoutedEventArgs e)
        {
            // Registers under the settings' event scope, the same scope DisplayLoaded is published
            // into at the end of this handler.
            EventBus.Register(this, Settings.EventScope);

            WindowManager.CanvasControl = CanvasControl;

            CanvasControl.SizeChanged += HandleSizeChanged;


            // Get the top-level window
            mDisplayWindow = (Window)TopLevel.GetTopLevel(this);

            // Register for window activated event
            mDisplayWindow.Activated += Window_Activated;
            mDisplayWindow.Deactivated += Window_Deactivated;

            // Initialize runs before the first resize so the window manager starts with the
            // canvas's real size. Bounds are truncated to int, so a width of 800.6 becomes 800.
            WindowManager.Initialize();

            WindowManager.HandleDisplayResize(new Size((int)CanvasControl.Bounds.Width, (int)CanvasControl.Bounds.Height));

            // FocusOnLoad is read only when a view model has been set.
            if (mViewModel != null && mViewModel.FocusOnLoad)
            {
                await SetFocus();
            }

            EventBus.Publish(this, DisplayLoaded.Instance, Settings.EventScope);
        }

        private void SaabSaidDisplay_Unloaded(object? sender, RoutedEventArgs e)
        {
            EventBus.Unregister(this);

            CanvasControl.SizeChanged -= HandleSizeChanged;


            // Clean up window events
            if (mDisplayWindow != null)
            {
                // Unloaded and Dispose both detach these handlers and clear the field, so
                // whichever runs second finds null and skips this step.
                mDisplayWindow.Activated -= Window_Activated;
                mDisplayWindow.Deactivated -= Window_Deactivated;
                mDisplayWindow = null;
            }

            WindowManager.Unload();
        }

        private async Task SetFocus()
        {
            // The window manager's SetFocus runs on a thread-pool thread, and callers await its
            // completion.
            await Task.Run(() => WindowManager.SetFocus());
        }
        #endregion

        #region Helper Functions

        private void SaabSaidDisplay_DataContextChanged(object? sender, EventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if (DataContext is not SaabSaidDisplayViewModel vm)
            {
                // A null DataContext is ignored and keeps the previous view model, but any other
                // type throws.
                throw new ApplicationException($"Invalid type provided for DataContext. Expecting {typeof(SaabSaidDisplayViewModel).Name}, received {DataContext.GetType().Name}.");
            }

            mViewModel = vm;
            mViewModel.SetView(this);
        }

        private void HandleSizeChanged(object? sender, SizeChangedEventArgs e)
        {
            // Sizes are truncated to int here too, matching the initial size sent on load.
            WindowManager.HandleDisplayResize(new Size((int)e.NewSize.Width, (int)e.NewSize.Height));
        }

        private void Window_Activated(object? sender, EventArgs e)
        {
            // When the window becomes active again, mouse capture is restored.
            InputManager.RestoreMouseCapture();
        }

        private void Window_Deactivated(object? sender, EventArgs e)
        {
            // DisplayContext.EventScope comes from Settings.EventScope, so this goes to the same
            // scope used on load.
            EventBus.Publish(this, DisplayDeactivated.Instance, DisplayContext.EventScope);
        }

        #endregion

        #region IDisposable Implementation

        protected virtual void Dispose(bool disposing)
        {
            if (mIsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose disposes the window manager, whereas Unloaded only calls Unload on it.
                WindowManager.Dispose();

                // Clean up window events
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

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization after the explicit cleanup.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
