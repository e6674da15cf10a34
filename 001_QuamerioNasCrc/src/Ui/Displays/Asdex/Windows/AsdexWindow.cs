using System.Drawing;
using System.Numerics;
using Avalonia.Controls;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

/// <summary>
/// Handles an instance of an ASDEX window. There should be one instance of an <see cref="AsdexWindow"/> per open window, including main and satellite.
/// </summary>
public class AsdexWindow : IDisposable
{
    /// <summary>
    /// The base z-depth of the screen canvas.
    /// </summary>
    public const int Z_DEPTH_CANVAS = 10;

    /// <summary>
    /// The base z-depth of the video map.
    /// </summary>
    public const int Z_DEPTH_VIDEO_MAP = 9;

    /// <summary>
    /// The base z-depth of safety-logic runways.
    /// </summary>
    public const int Z_DEPTH_SAFETY_LOGIC_RUNWAYS = 8;

    /// <summary>
    /// The base z-depth of temporary maps.
    /// </summary>
    public const int Z_DEPTH_TEMP_MAPS = 7;

    /// <summary>
    /// The base z-depth of database areas.
    /// </summary>
    public const int Z_DEPTH_DB_AREAS = 6;

    /// <summary>
    /// The base z-depth of targets.
    /// </summary>
    public const int Z_DEPTH_TARGETS = 5;

    /// <summary>
    /// The base z-depth of window borders.
    /// </summary>
    public const int Z_DEPTH_WINDOW_BORDERS = 4;

    /// <summary>
    /// The base-z depth of status text.
    /// </summary>
    public const int Z_DEPTH_STATUS_TEXT = 3;

    /// <summary>
    /// The base-z depth of lists.
    /// </summary>
    public const int Z_DEPTH_LISTS = 2;

    /// <summary>
    /// The base z-depth of DCBs.
    /// </summary>
    public const int Z_DEPTH_DCB = 1;

    private static readonly Color sColorBackgroundDay = Color.FromArgb(0, 96, 120);
    private static readonly Color sColorBackgroundNight = Color.FromArgb(60, 60, 60);

    private readonly List<IDisplayElement> mElements = [];
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly DisplayEngineControl mEngineControl = new DisplayEngineControl();

    private readonly IInputManager mInputManager;
    private readonly IAsdexWindowManager mWindowManager;
    private bool mIsDisposed;
    private IInputSink? mInputCaptureSink;
    private Size mUnscaledDisplaySize;
    private IWindowElementFactory? mWindowElementFactory;

    /// <summary>
    /// Gets or sets the window's settings.
    /// </summary>
    public AsdexWindowSettings Settings { get; set; }

    /// <summary>
    /// Gets the display's settings.
    /// </summary>
    public AsdexDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// Gets the currently-active preference set.
    /// </summary>
    public PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

    /// <summary>
    /// Gets the window's id.
    /// </summary>
    public string Id => Settings.Id;

    /// <summary>
    /// Gets whether this window is the main window.
    /// </summary>
    public bool IsMainWindow { get; }

    /// <summary>
    /// Gets whether this window is the currently-active window.
    /// </summary>
    public bool IsActiveWindow => Id == mWindowManager.ActiveWindow!.Id;

    /// <summary>
    /// Gets the window's <see cref="DisplayEngine"/>.
    /// </summary>
    public DisplayEngine? Engine { get; private set; }

    /// <summary>
    /// Gets the size of the display engine.
    /// </summary>
    public Size Size => Engine?.Size ?? TemporarySize();

    /// <summary>
    /// Initializes a new instance of the <see cref="AsdexWindow"/> class.
    /// </summary>
    /// <param name="settings">The window's <see cref="AsdexWindowSettings"/>.</param>
    /// <param name="isMainWindow">Whether this window is the main window.</param>
    /// <param name="unscaledDisplaySize">The unscaled size of the main window.</param>
    /// <param name="displayContext">The window's <see cref="AsdexDisplayContext"/>.</param>
    /// <param name="windowManager">A new instance of <see cref="IAsdexWindowManager"/>.</param>
    /// <param name="inputManager">A new isntance of <see cref="IInputManager"/>.</param>
    /// <param name="windowElementFactory">A new instance of <see cref="IWindowElementFactory"/>.</param>
    public AsdexWindow(
        AsdexWindowSettings settings,
        bool isMainWindow,
        Size unscaledDisplaySize,
        AsdexDisplayContext displayContext,
        IAsdexWindowManager windowManager,
        IInputManager inputManager,
        IWindowElementFactory windowElementFactory)
    {
        Settings = settings;
        mDisplayContext = displayContext;
        mInputManager = inputManager;
        mWindowManager = windowManager;

        IsMainWindow = isMainWindow;
        mEngineControl.InitOpenGL += InitOpenGL;

        // Registration lets the HandleEvent methods receive capture events. Dispose undoes it.
        EventBus.Register(this, mDisplayContext.EventScope);

        mEngineControl.Cursor = mWindowManager.CurrentCursor;

        mEngineControl.OnMouseDown += HandleMouseDown;
        mEngineControl.OnMouseUp += HandleMouseUp;
        mEngineControl.OnMouseMove += HandleMouseMove;
        mEngineControl.OnMouseLeave += HandleMouseLeave;
        mEngineControl.OnMouseWheel += HandleMouseWheel;
        mEngineControl.OnKeyDown += HandleKeyDown;
        mEngineControl.OnKeyPress += HandleKeyPress;
        mEngineControl.OnPreviewKeyDown += HandlePreviewKeyDown;
        mEngineControl.OnKeyUp += HandleKeyUp;

        mUnscaledDisplaySize = unscaledDisplaySize;
        mWindowElementFactory = windowElementFactory;

        // Only the main window gets a size here. A satellite is sized in Reposition once OpenGL is
        // initialized.
        if (IsMainWindow)
        {
            mEngineControl.Width = unscaledDisplaySize.Width;
            mEngineControl.Height = unscaledDisplaySize.Height;
        }

        // The control stays on the shared canvas until Dispose removes it.
        mWindowManager.CanvasControl.Children.Add(mEngineControl);
    }

    /// <summary>
    /// Initializes the OpenGL context.
    /// </summary>
    public async void InitOpenGL()
    {
        if (IsMainWindow)
        {
            Engine = mEngineControl.Initialize(Settings);
        }
        else
        {
            // A satellite engine is sized to the whole scaled main display, not to its own bounds.
            var scaledSize = ScaleDisplaySize(mUnscaledDisplaySize);
            Engine = mEngineControl.Initialize(Settings, scaledSize);

            // Reposition runs after Engine is assigned, so its SetMainScreen call is not skipped
            // by the null check.
            Reposition(mUnscaledDisplaySize);
        }

        Engine.OnRender += HandleRenderRequested;

        // This list order sets the order of Render calls. It also breaks ties between input sinks
        // of equal priority.
        mElements.Add(mWindowElementFactory!.CreateStatusText(this));
        mElements.Add(mWindowElementFactory.CreateBorders(this));
        mElements.Add(mWindowElementFactory.CreatePreviewArea(this));
        mElements.Add(mWindowElementFactory.CreateAlertMessage(this));
        mElements.Add(mWindowElementFactory.CreateCoastList(this));
        mElements.Add(mWindowElementFactory.CreateCanvas(this));
        mElements.Add(mWindowElementFactory.CreateSafetyLogicRunways(this));
        mElements.Add(mWindowElementFactory.CreateVideoMap(this));
        mElements.Add(mWindowElementFactory.CreateDbAreas(this));
        mElements.Add(mWindowElementFactory.CreateTempData(this));
        mElements.Add(mWindowElementFactory.CreateTargets(this));
        mElements.Add(mWindowElementFactory.CreateDcb(this));

        // Elements initialize concurrently. The resize and DisplayLoaded only happen after every
        // element has finished.
        await Task.WhenAll(mElements.Select(e => e.Initialize()));

        // For a satellite, this repositions the window again and works out whether it is hidden.
        // For the main window, it sets the stretch layout.
        HandleDisplayResize(mUnscaledDisplaySize);
        EventBus.Publish(this, DisplayLoaded.Instance, DisplaySettings.EventScope);
    }

    /// <summary>
    /// This supplies Size before InitOpenGL has created the engine, using the same scaling rule as
    /// the engine will.
    /// </summary>
    private Size TemporarySize()
    {
        if (IsMainWindow)
        {
            return mUnscaledDisplaySize;
        }
        else
        {
            return ScaleDisplaySize(mUnscaledDisplaySize);
        }
    }

    /// <summary>
    /// Handles the <see cref="BeginInputCapture"/> event.
    /// </summary>
    /// <param name="evt">The event.</param>
    [EventHandler]
    public void HandleEvent(BeginInputCapture evt)
    {
        // The capture sink is moved to the front of GetInputSinks and stops dispatch to the sinks
        // after it.
        mInputCaptureSink = evt.Sink;
    }

    /// <summary>
    /// Handles the <see cref="EndInputCapture"/> event.
    /// </summary>
    /// <param name="evt">The event.</param>
    [EventHandler]
    public void HandleEvent(EndInputCapture evt)
    {
        mInputCaptureSink = null;
    }

    /// <summary>
    /// Renders the window.
    /// </summary>
    public void Render()
    {
        // Render can be called before InitOpenGL has run.
        if (Engine is null)
        {
            // OpenGL not yet initialized
            return;
        }

        if (mIsDisposed)
        {
            return;
        }

        // The hidden state is checked again on every render against the main window's current
        // size. A hidden window therefore reappears once it fits and no longer overlaps.
        if (Settings.IsHidden)
        {
            // Check to see if the window is no longer hidden
            DetermineIfHidden(new Size(
                (int)mWindowManager.MainWindow!.mEngineControl.Width,
                (int)mWindowManager.MainWindow.mEngineControl.Height));

            if (Settings.IsHidden)
            {
                // Still hidden; no further action
                return;
            }
        }

        var backgroundColor = mDisplayContext.Settings.NightMode ? sColorBackgroundNight : sColorBackgroundDay;

        var windowBackgroundColor = RenderUtils.ApplyColorBrightness(backgroundColor, Settings.BackgroundBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
        Engine.BackgroundColor = windowBackgroundColor;

        mElements.ForEach(e => e.Render());
    }

    /// <summary>
    /// Sets the window's cursor.
    /// </summary>
    /// <param name="cursor">The cursor.</param>
    public void SetCursor(Cursor? cursor)
    {
        mEngineControl.Cursor = cursor;
    }

    /// <summary>
    /// Sets focus to the window.
    /// </summary>
    public void SetFocus()
    {
        mEngineControl.Focus();
    }

    /// <summary>
    /// Handles a resize of the display.
    /// </summary>
    /// <param name="unscaledDisplaySize">The unscaled display size.</param>
    public void HandleDisplayResize(Size unscaledDisplaySize)
    {
        mUnscaledDisplaySize = unscaledDisplaySize;

        // The main window fills the canvas and is never repositioned or hidden.
        if (IsMainWindow)
        {
            mEngineControl.Width = unscaledDisplaySize.Width;
            mEngineControl.Height = unscaledDisplaySize.Height;

            mEngineControl.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
            mEngineControl.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;

            return;
        }

        Reposition(unscaledDisplaySize);

        DetermineIfHidden(unscaledDisplaySize);
    }

    /// <summary>
    /// Repositions the window.
    /// </summary>
    /// <param name="unscaledDisplaySize">The unscaled display size.</param>
    public void Reposition(Size unscaledDisplaySize)
    {
        var scaledDisplaySize = ScaleDisplaySize(unscaledDisplaySize);
        // The bounds come from the scaled display size together with the scale factor.
        var actualWindowBounds = Settings.Bounds.GetBounds(scaledDisplaySize, mWindowManager.ScaleFactor);

        mEngineControl.Width = actualWindowBounds.Width;
        mEngineControl.Height = actualWindowBounds.Height;

        Canvas.SetLeft(mEngineControl, actualWindowBounds.X);
        Canvas.SetTop(mEngineControl, actualWindowBounds.Y);

        // The engine receives the negated window origin. For example, a window at X=300, Y=200
        // gives an offset of (-300, -200).
        Engine?.SetMainScreen(
            scaledDisplaySize,
            new Vector2(-actualWindowBounds.X, -actualWindowBounds.Y));
    }

    private void DetermineIfHidden(Size unscaledDisplaySize)
    {
        var scaledDisplaySize = ScaleDisplaySize(unscaledDisplaySize);

        var windowBounds = Settings.Bounds.GetBounds(scaledDisplaySize, mWindowManager.ScaleFactor);
        var mainWindowBounds = new Rectangle(new Point(0, 0), unscaledDisplaySize);

        // The window hides when its bounds are not fully inside the main display rectangle, or
        // when DetermineIfIntersectingOtherWindow returns false. That helper returns false when
        // another visible satellite's inflated bounds overlap this window's.
        if (!mainWindowBounds.Contains(windowBounds) || !DetermineIfIntersectingOtherWindow())
        {
            mEngineControl.IsVisible = false;

            // If the window being hidden is the active window, the active window passes to the
            // main window rather than staying on a hidden one.
            if (mWindowManager.ActiveWindow!.Id == Id)
            {
                mWindowManager.SetActiveWindow(mWindowManager.MainWindow!.Id);
            }

            Settings.IsHidden = true;

            return;
        }

        mEngineControl.IsVisible = true;
        Settings.IsHidden = false;
    }

    private bool DetermineIfIntersectingOtherWindow()
    {
        // Check to see if any other windows intersect with us
        return !CurrentPrefSet.Windows.Exists(w =>
            w.Id != mWindowManager.MainWindow!.Id &&
            w.Id != Settings.Id &&
            !w.IsHidden &&
            mWindowManager.GetInflatedWindowBounds(w.Bounds).IntersectsWith(mWindowManager.GetInflatedWindowBounds(Settings.Bounds)));
    }

    /// <summary>
    /// The capture sink sorts first (key 1 against 2), then the rest by ascending InputPriority.
    /// OrderBy is stable, so sinks with equal priority keep the element creation order from
    /// InitOpenGL.
    /// </summary>
    private IEnumerable<IInputSink> GetInputSinks() => mElements
        .OfType<IInputSink>()
        .OrderBy(s => s == mInputCaptureSink ? 1 : 2)
        .ThenBy(v => v.InputPriority);

    private IEnumerable<ICursorChanger> GetCursorChangers() => mElements
        .OfType<ICursorChanger>()
        .OrderBy(v => v.CursorPriority);

    /// <summary>
    /// Occurs when a render is requested.
    /// </summary>
    private void HandleRenderRequested()
    {
        EventBus.Publish(this, DisplayUpdateRequested.Instance, mDisplayContext.EventScope);

        mWindowManager.RenderWindows();
    }

    /// <summary>
    /// Occurs when a mouse button is pressed.
    /// </summary>
    /// <param name="e">The event objects.</param>
    private void HandleMouseDown(PointerEventArgs e)
    {
        var mouse = new CRCMouseEventArgs(e, mEngineControl);
        mouse.Update(mEngineControl);
        var cmdType = mInputManager.Command.Type;

        // During map reposition or datablock field editing, the sinks are bypassed. The input
        // manager below still always receives the mouse down.
        if (!cmdType.IsMapRpos() && cmdType != AsdexCommandType.EditDatablockFields)
        {
            foreach (var sink in GetInputSinks())
            {
                if (sink.HandleMouseDown(mouse))
                {
                    // A sink has handled the request
                    break;
                }

                // Once the capture sink has had its turn, the loop stops even if it did not handle
                // the event. Since that sink sorts first, no other sink sees input while capture
                // is active.
                if (sink == mInputCaptureSink)
                {
                    // We have captured the request
                    break;
                }
            }
        }

        mInputManager.HandleMouseDown(mouse);
    }

    /// <summary>
    /// Occurs when a mouse button is released.
    /// </summary>
    /// <param name="e">The event objects.</param>
    private void HandleMouseUp(PointerEventArgs e)
    {
        var mouse = new CRCMouseEventArgs(e, mEngineControl);
        mouse.Update(mEngineControl);
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleMouseUp(mouse))
            {
                // A sink has handled the request
                break;
            }

            if (sink == mInputCaptureSink)
            {
                // We have captured the request
                return;
            }
        }
    }

    /// <summary>
    /// Occurs when a mouse is moved.
    /// </summary>
    /// <param name="e">The event objects.</param>
    private void HandleMouseMove(PointerEventArgs e)
    {
        var mouse = new CRCMouseEventArgs(e, mEngineControl);
        mouse.Update(mEngineControl);
        var cmdType = mInputManager.Command.Type;

        if (!cmdType.IsMapRpos())
        {
            // Every sink gets the preview, whether or not it handles the event, and before the
            // loop that stops at the first handler.
            GetInputSinks().ToList().ForEach(s => s.PreviewHandleMouseMove(e));
            foreach (var sink in GetInputSinks())
            {
                if (sink.HandleMouseMove(mouse))
                {
                    // A sink has handled the request
                    break;
                }

                if (sink == mInputCaptureSink)
                {
                    // We have captured the request
                    break;
                }
            }

            // Cursor changers run only when the active command sets no cursor. FirstOrDefault is
            // used for its side effect: it stops at the first changer that returns true, and the
            // result is discarded.
            if (mInputManager.Command.CursorType == CursorTypeOverride.None)
            {
                GetCursorChangers()
                    .FirstOrDefault(c => c.HandleMouseMove(mouse));
            }
        }

        mInputManager.HandleMouseMove(mouse);
    }

    /// <summary>
    /// Occurs when the mouse leaves the render area.
    /// </summary>
    /// <param name="e">The event args.</param>
    private void HandleMouseLeave(EventArgs e)
    {
        var cmdType = mInputManager.Command.Type;

        if (!cmdType.IsMapRpos())
        {
            // Passing null to the preview tells the sinks the pointer is no longer over this
            // window.
            GetInputSinks().ToList().ForEach(s => s.PreviewHandleMouseMove(null));
        }
    }

    /// <summary>
    /// Occurs when the mouse wheel is moved.
    /// </summary>
    /// <param name="e">The event objects.</param>
    private void HandleMouseWheel(PointerWheelEventArgs e)
    {
        var mouseArgs = new CRCMouseWheelEventArgs(e, mEngineControl);
        // A command with multiple entries takes the wheel exclusively, so the sinks never see it.
        if (mInputManager.Command.HasMultipleEntries)
        {
            mInputManager.HandleMouseWheel(mouseArgs);
            return;
        }

        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleMouseWheel(mouseArgs))
            {
                // A sink has handled the request
                break;
            }

            if (sink == mInputCaptureSink)
            {
                // We have captured the request
                return;
            }
        }
    }

    private void HandlePreviewKeyDown(KeyEventArgs e)
    {
        var handled = false;
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandlePreviewKeyDown(e) || sink == mInputCaptureSink)
            {
                // A sink has handled the request or we have captured the request
                handled = true;
                break;
            }
        }

        // The input manager receives the preview only when no sink handled it and no capture sink
        // is active.
        if (!handled)
        {
            mInputManager.HandlePreviewKeyDown(e);
        }
    }

    private void HandleKeyDown(KeyEventArgs e)
    {
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleKeyDown(e) || sink == mInputCaptureSink)
            {
                // A sink has handled the request or we have captured the request
                return;
            }
        }

        mInputManager.HandleKeyDown(e);
    }

    private void HandleKeyPress(TextInputEventArgs e)
    {
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleKeyPress(e) || sink == mInputCaptureSink)
            {
                // A sink has handled the request or we have captured the request
                return;
            }
        }

        mInputManager.HandleKeyPress(e);
    }

    private void HandleKeyUp(KeyEventArgs e)
    {
        // mark unmodified Alt/F10 key releases as handled
        if (e.KeyModifiers == KeyModifiers.Alt || e.Key == Key.F10)
        {
            // Net effect: Handled is set only for an F10 release with no modifiers held. The sinks
            // below still run either way.
            if (e.KeyModifiers == KeyModifiers.None)
            {
                e.Handled = true;
            }
        }

        // Key up is never forwarded to the input manager, unlike key down and key press.
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleKeyUp(e) || sink == mInputCaptureSink)
            {
                // A sink has handled the request or we have captured the request
                return;
            }
        }
    }

    /// <summary>
    /// The cast truncates toward zero. For example, 1920x1080 at ScaleFactor 1.5 gives 2880x1620,
    /// and a width of 1001 gives 1501 rather than 1501.5.
    /// </summary>
    private Size ScaleDisplaySize(Size unscaledDisplaySize) =>
        new(
            (int)(unscaledDisplaySize.Width * mWindowManager.ScaleFactor),
            (int)(unscaledDisplaySize.Height * mWindowManager.ScaleFactor));

    private void DisposeControl()
    {
        mEngineControl.OnMouseDown -= HandleMouseDown;
        mEngineControl.OnMouseUp -= HandleMouseUp;
        mEngineControl.OnMouseMove -= HandleMouseMove;
        mEngineControl.OnMouseLeave -= HandleMouseLeave;
        mEngineControl.OnMouseWheel -= HandleMouseWheel;
        mEngineControl.OnKeyDown -= HandleKeyDown;
        mEngineControl.OnKeyPress -= HandleKeyPress;
        mEngineControl.OnKeyUp -= HandleKeyUp;

        mEngineControl.OnPreviewKeyDown -= HandlePreviewKeyDown;

        mEngineControl.Dispose();
    }

    /// <summary>
    /// Performs various necessary disposing actions.
    /// </summary>
    /// <param name="disposing">Whether we are disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        // Calling Dispose more than once does nothing after the first call.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Unregistering first stops bus events from arriving while the elements are being torn
            // down.
            EventBus.Unregister(this);
            mElements.OfType<IDisposable>().ToList().ForEach(e => e.Dispose());
            // After Clear, any later Render has no elements to draw.
            mElements.Clear();

            if (Engine is not null)
            {
                Engine.RenderRequested -= HandleRenderRequested;
            }

            // The control is taken off the shared canvas before it is disposed.
            mWindowManager.CanvasControl.Children.Remove(mEngineControl);
            DisposeControl();
        }

        mIsDisposed = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
