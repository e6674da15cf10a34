/*
 * Hosts one SaabSaid window as an OpenGL engine control placed on the window manager's canvas, and
 * routes rendering and input to a fixed set of display elements. The constructor wires the
 * control's events and adds it to the canvas. When the control raises InitOpenGL, the engine is
 * created, the elements are built and initialized, the window is laid out and DisplayLoaded is
 * published. The main window fills the unscaled display, while secondary windows are placed from
 * their bound settings scaled by the manager's ScaleFactor. Secondary windows are hidden when off
 * screen or overlapping another visible window. Input goes to element sinks in priority order,
 * with a capturing sink first, and some events then fall through to the input manager.
 */
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Utils;
using Rectangle = System.Drawing.Rectangle;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

public class SaabSaidWindow : IDisposable
{
    /// <summary>
    /// Each layer gets its own z depth, from the canvas at 10 down to the DCB at 1.
    /// </summary>
    public const int Z_DEPTH_CANVAS = 10;
    public const int Z_DEPTH_RANGE_RINGS = 9;
    public const int Z_DEPTH_VIDEO_MAP = 8;
    public const int Z_DEPTH_TEMP_MAPS = 7;
    public const int Z_DEPTH_DB_AREAS = 6;
    public const int Z_DEPTH_TARGETS = 5;
    public const int Z_DEPTH_WINDOW_BORDERS = 4;
    public const int Z_DEPTH_STATUS_TEXT = 3;
    public const int Z_DEPTH_LISTS = 2;
    public const int Z_DEPTH_DCB = 1;

    /// <summary>
    /// Assigned in the constructor; default! only silences the nullable warning.
    /// </summary>
    public SaabSaidWindowSettings Settings { get; set; } = default!;
    public SaabSaidDisplaySettings DisplaySettings => mDisplayContext.Settings;
    public PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;
    public string Id => Settings.Id;
    public bool IsMainWindow { get; }
    /// <summary>
    /// Compared by Id against whichever window the manager currently marks active.
    /// </summary>
    public bool IsActiveWindow => Id == mWindowManager.ActiveWindow.Id;

    public DisplayEngine? Engine { get; private set; }
    /// <summary>
    /// Engine is null until InitOpenGL runs, so until then the size comes from TemporarySize.
    /// </summary>
    public Size Size => Engine?.Size ?? TemporarySize();

    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly IInputManager mInputManager;
    private readonly ISaabSaidWindowManager mWindowManager;

    /// <summary>
    /// Created with the object, added to the canvas in the constructor, and removed and disposed in
    /// Dispose.
    /// </summary>
    private readonly DisplayEngineControl mEngineControl = new();
    /// <summary>
    /// Filled once in InitOpenGL. List order is the order Render draws in, and it also decides ties
    /// between input sinks with equal InputPriority, since LINQ ordering is stable.
    /// </summary>
    private readonly List<IDisplayElement> mElements = new();

    private bool mIsDisposed;

    /// <summary>
    /// Set and cleared by the BeginInputCapture and EndInputCapture handlers. While set, this sink
    /// sorts first in GetInputSinks and every dispatch loop stops after it.
    /// </summary>
    private IInputSink? mInputCaptureSink;

    /// <summary>
    /// Last display size received, before ScaleFactor is applied; InitOpenGL and TemporarySize read
    /// it.
    /// </summary>
    private Size mUnscaledDisplaySize;
    private IWindowElementFactory mWindowElementFactory;

    public SaabSaidWindow(
        SaabSaidWindowSettings settings,
        bool isMainWindow,
        Size unscaledDisplaySize,
        SaabSaidDisplayContext displayContext,
        ISaabSaidWindowManager windowManager,
        IInputManager inputManager,
        IWindowElementFactory windowElementFactory)
    {
        // Configure
        Settings = settings;
        mDisplayContext = displayContext;
        mInputManager = inputManager;
        mWindowManager = windowManager;
        IsMainWindow = isMainWindow;

        // Initialize the OpenGL engine once the control is initialized
        mEngineControl.InitOpenGL += InitOpenGL;

        // Registration is scoped to the display context and undone in Dispose.
        EventBus.Register(this, mDisplayContext.EventScope);

        // Events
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

        // Only the main window is sized here; secondary windows get their size and position from
        // Reposition.
        if (IsMainWindow)
        {
            mEngineControl.Width = unscaledDisplaySize.Width;
            mEngineControl.Height = unscaledDisplaySize.Height;
        }

        // The control is removed from this same Children collection in Dispose.
        mWindowManager.CanvasControl.Children.Add(mEngineControl);
    }

    /// <summary>
    /// Because this is async void, the raiser of InitOpenGL cannot await it, so element
    /// initialization and DisplayLoaded may complete after the handler returns.
    /// </summary>
    public async void InitOpenGL()
    {
        if (IsMainWindow)
        {
            Engine = mEngineControl.Initialize(Settings);
        }
        else
        {
            // Secondary windows start the engine at the display size scaled by ScaleFactor, then
            // Reposition sizes and places the control to its bounds.
            var size = ScaleDisplaySize(mUnscaledDisplaySize);
            Engine = mEngineControl.Initialize(Settings, size);
            Reposition(mUnscaledDisplaySize);
        }

        Engine.OnRender += HandleRenderRequested;

        // Creation order fixes the order Render draws in and breaks InputPriority ties between
        // sinks.
        mElements.Add(mWindowElementFactory.CreateStatusText(this));
        mElements.Add(mWindowElementFactory.CreateBorders(this));
        mElements.Add(mWindowElementFactory.CreatePreviewArea(this));
        mElements.Add(mWindowElementFactory.CreateCoastList(this));
        mElements.Add(mWindowElementFactory.CreateCanvas(this));
        mElements.Add(mWindowElementFactory.CreateVideoMap(this));
        mElements.Add(mWindowElementFactory.CreateDbAreas(this));
        mElements.Add(mWindowElementFactory.CreateTempData(this));
        mElements.Add(mWindowElementFactory.CreateTargets(this));
        mElements.Add(mWindowElementFactory.CreateDcb(this));
        mElements.Add(mWindowElementFactory.CreateRangeRings(this));
        // Elements initialize concurrently, and the layout and DisplayLoaded below wait until all
        // of them have finished.
        await Task.WhenAll(mElements.Select(e => e.Initialize()));

        // Lays the window out now that the engine and elements exist; for secondary windows this
        // repeats Reposition and then decides visibility.
        HandleDisplayResize(mUnscaledDisplaySize);

        // Tell the display that we are active, and initialize the view
        EventBus.Publish(this, DisplayLoaded.Instance, DisplaySettings.EventScope);
    }

    // Returns an approximate scaled size, but won't factor in window position on its own
    private Size TemporarySize()
    {
        if (IsMainWindow)
        {
            return mUnscaledDisplaySize;
        }

        return ScaleDisplaySize(mUnscaledDisplaySize);
    }

    public void HandleEvent(BeginInputCapture evt)
    {
        mInputCaptureSink = evt.Sink;
    }

    public void HandleEvent(EndInputCapture _)
    {
        mInputCaptureSink = null;
    }

    public void Render()
    {
        if (Engine == null)
        {
            return;
        }

        if (mIsDisposed)
        {
            return;
        }

        // When the window is hidden, the canvas is set to not visible, but we still want to try to render it ourselves,
        // so we don't lose frames when we make it visible again
        if (Settings.IsHidden)
        {
            // Visibility is rechecked against the main window control's size. A hidden window can
            // therefore reappear and draw in the same call once it fits on screen without
            // overlapping; otherwise nothing is drawn.
            DetermineIfHidden(new Size((int)mWindowManager.MainWindow.mEngineControl.Width, (int)mWindowManager.MainWindow.mEngineControl.Height));
            if (Settings.IsHidden)
            {
                return;
            }
        }

        // Night mode picks the night colour, otherwise the day colour, and the window's
        // BackgroundBrightness then adjusts it through RenderUtils.
        var color = RenderUtils.ApplyColorBrightness(mDisplayContext.Settings.NightMode
                ? sColorBackgroundNight
                : sColorBackgroundDay,
            Settings.BackgroundBrightness);
        Engine.BackgroundColor = color;

        // Elements draw in the order they were added in InitOpenGL.
        mElements.ForEach(e => e.Render());
    }

    public void SetCursor(Cursor cursor)
    {
        mEngineControl.Cursor = cursor;
    }

    public void SetFocus()
    {
        mEngineControl.Focus();
    }

    /// <summary>
    /// The main window follows the display size and stretches to its container. Secondary windows
    /// are re-placed and may switch between hidden and visible.
    /// </summary>
    public void HandleDisplayResize(Size unscaledDisplaySize)
    {
        mUnscaledDisplaySize = unscaledDisplaySize;

        if (IsMainWindow)
        {
            mEngineControl.Width = unscaledDisplaySize.Width;
            mEngineControl.Height = unscaledDisplaySize.Height;
            mEngineControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            mEngineControl.VerticalAlignment = VerticalAlignment.Stretch;
            return;
        }

        Reposition(unscaledDisplaySize);
        DetermineIfHidden(unscaledDisplaySize);
    }

    public void Reposition(Size unscaledDisplaySize)
    {
        var size = ScaleDisplaySize(unscaledDisplaySize);
        // Bounds are resolved against the scaled size, e.g. a 1920x1080 display at ScaleFactor 1.5
        // gives 2880x1620.
        Rectangle windowBounds = Settings.Bounds.GetBounds(size, mWindowManager.ScaleFactor);

        mEngineControl.Width = windowBounds.Width;
        mEngineControl.Height = windowBounds.Height;
        Canvas.SetLeft(mEngineControl, windowBounds.X);
        Canvas.SetTop(mEngineControl, windowBounds.Y);
        // The engine receives the whole scaled display plus the negated window origin, e.g. a
        // window at (200, 100) gets offset (-200, -100). Before the engine exists, only the
        // control is moved.
        Engine?.SetMainScreen(size, new Vector2(-windowBounds.X, -windowBounds.Y));
    }

    private void DetermineIfHidden(Size unscaledDisplaySize)
    {
        var size = ScaleDisplaySize(unscaledDisplaySize);
        Rectangle windowBounds = Settings.Bounds.GetBounds(size, mWindowManager.ScaleFactor);

        // Determine visibility of canvas
        var screenBounds = new Rectangle(new Point(0, 0), unscaledDisplaySize);
        // The window is hidden when its bounds don't fit inside a rectangle of the unscaled
        // display size at the origin. It is also hidden when DetermineIfIntersectingOtherWindow
        // returns false, which happens when the bounds overlap another visible secondary window.
        if (!screenBounds.Contains(windowBounds) || !DetermineIfIntersectingOtherWindow())
        {
            mEngineControl.IsVisible = false;

            // A window being hidden cannot stay active, so activity moves to the main window.
            if (mWindowManager.ActiveWindow.Id == Id)
            {
                mWindowManager.SetActiveWindow(mWindowManager.MainWindow.Id);
            }

            // Render reads this flag to skip drawing until visibility is rechecked.
            Settings.IsHidden = true;
            return;
        }

        mEngineControl.IsVisible = true;
        Settings.IsHidden = false;
    }

    private bool DetermineIfIntersectingOtherWindow()
    {
        // Returns true when no other window overlaps this one. The main window, this window itself
        // and hidden windows are ignored, and both windows are compared using the manager's
        // inflated bounds.
        return !CurrentPrefSet.Windows.Exists(w =>
            w.Id != mWindowManager.MainWindow.Id
            && w.Id != Settings.Id
            && !w.IsHidden
            && mWindowManager.GetInflatedWindowBounds(w.Bounds).IntersectsWith(mWindowManager.GetInflatedWindowBounds(Settings.Bounds)));
    }

    private IEnumerable<IInputSink> GetInputSinks()
    {
        // The capture sink, if any, gets key 1 and sorts first; the rest follow by ascending
        // InputPriority. E.g. sinks with priorities 3 and 1 plus a capturing sink of priority 5
        // come out as capture, 1, 3.
        return mElements.OfType<IInputSink>()
            .OrderBy(s => s == mInputCaptureSink ? 1 : 2)
            .ThenBy(v => v.InputPriority);
    }

    private IEnumerable<ICursorChanger> GetCursorChangers()
    {
        // Lowest CursorPriority is asked first.
        return mElements.OfType<ICursorChanger>()
            .OrderBy(v => v.CursorPriority);
    }

    // ----- Control event handlers ------ //

    private void HandleRenderRequested()
    {
        // Each engine render request publishes DisplayUpdateRequested and then has the window
        // manager render its windows.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, mDisplayContext.EventScope);
        mWindowManager.RenderWindows();
    }

    private void HandleMouseDown(PointerEventArgs e)
    {
        var mouse = new CRCMouseEventArgs(e, mEngineControl);
        mouse.Update(mEngineControl);

        // DCBs always render to main window, so be sure that we should handle a mouse interaction if there are DCBs
        // points that are being clicked on.
        if (!mInputManager.Command.Type.IsMapRpos() && mInputManager.Command.Type != SaabSaidCommandType.EditDatablockFields)
        {
            // Stops at the first sink that handles the click. The capture sink, first when set,
            // also ends the loop when it declines, so no other sink sees the event.
            foreach (var sink in GetInputSinks())
            {
                if (sink.HandleMouseDown(mouse))
                {
                    break;
                }

                if (sink == mInputCaptureSink)
                {
                    break;
                }
            }
        }

        mInputManager.HandleMouseDown(mouse);
    }

    private void HandleMouseUp(PointerEventArgs e)
    {
        // DCBs always render to main window, so be sure that we should handle a mouse interaction if there are DCBs
        // points that are being clicked on.
        var mouse = new CRCMouseEventArgs(e, mEngineControl);
        mouse.Update(mEngineControl);

        // Same dispatch as mouse down, but without the command check and with no input manager
        // fallback.
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleMouseUp(mouse))
            {
                break;
            }

            if (sink == mInputCaptureSink)
            {
                return;
            }
        }
    }

    private void HandleMouseMove(PointerEventArgs e)
    {
        var mouse = new CRCMouseEventArgs(e, mEngineControl);
        mouse.Update(mEngineControl);
        if (!mInputManager.Command.Type.IsMapRpos())
        {
            // Every sink previews the move, with the raw pointer args, before any sink may claim
            // it.
            GetInputSinks().ToList().ForEach(s => s.PreviewHandleMouseMove(e));

            foreach (var sink in GetInputSinks())
            {
                if (sink.HandleMouseMove(mouse))
                {
                    break;
                }

                if (sink == mInputCaptureSink)
                {
                    break;
                }
            }

            if (mInputManager.Command.CursorType == CursorTypeOverride.None)
            {
                // FirstOrDefault is run only for its side effect: changers are asked in
                // CursorPriority order until one returns true. This is skipped while the current
                // command overrides the cursor.
                GetCursorChangers().FirstOrDefault(c => c.HandleMouseMove(mouse));
            }
        }

        // The input manager sees every move, including during a map reposition.
        mInputManager.HandleMouseMove(mouse);
    }

    private void HandleMouseLeave(EventArgs e)
    {
        if (!mInputManager.Command.Type.IsMapRpos())
        {
            GetInputSinks().ToList().ForEach(s => s.PreviewHandleMouseMove(null));
        }
    }

    private void HandleMouseWheel(PointerWheelEventArgs e)
    {
        var mouse = new CRCMouseWheelEventArgs(e, mEngineControl);

        // A command with multiple entries takes the wheel exclusively, and sinks don't see it.
        if (mInputManager.Command.HasMultipleEntries)
        {
            mInputManager.HandleMouseWheel(mouse);
            return;
        }

        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleMouseWheel(mouse))
            {
                break;
            }

            if (sink == mInputCaptureSink)
            {
                return;
            }
        }
    }

    private void HandlePreviewKeyDown(KeyEventArgs e)
    {
        var processed = false;

        // Keyboard commands have a prefix window - the window does not need to be in focus
        foreach (var sink in GetInputSinks())
        {
            // Unlike the other handlers, the capture sink counts as processing the key even when
            // it declines, which keeps the input manager from seeing it.
            if (sink.HandlePreviewKeyDown(e) || sink == mInputCaptureSink)
            {
                processed = true;
                break;
            }
        }

        if (!processed)
        {
            mInputManager.HandlePreviewKeyDown(e);
        }
    }

    private void HandleKeyDown(KeyEventArgs e)
    {
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleKeyDown(e))
            {
                return;
            }

            if (sink == mInputCaptureSink)
            {
                return;
            }
        }

        // Reached only when no sink handled the key and no capture sink was set.
        mInputManager.HandleKeyDown(e);
    }

    private void HandleKeyPress(TextInputEventArgs e)
    {
        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleKeyPress(e))
            {
                return;
            }

            if (sink == mInputCaptureSink)
            {
                return;
            }
        }

        // Reached only when no sink handled the text and no capture sink was set.
        mInputManager.HandleKeyPress(e);
    }

    private void HandleKeyUp(KeyEventArgs e)
    {
        // Only a bare F10 release ends up marked handled: with Alt as the modifier, the inner
        // no-modifier check can't pass. Sinks still receive the event afterwards.
        if (e.KeyModifiers == KeyModifiers.Alt || e.Key == Key.F10)
        {
            if (e.KeyModifiers == KeyModifiers.None)
            {
                e.Handled = true;
            }
        }

        foreach (var sink in GetInputSinks())
        {
            if (sink.HandleKeyUp(e))
            {
                return;
            }

            if (sink == mInputCaptureSink)
            {
                return;
            }
        }
    }

    /// <summary>
    /// The casts truncate, e.g. width 1366 at ScaleFactor 1.25 gives 1707.5, stored as 1707.
    /// </summary>
    private Size ScaleDisplaySize(Size unscaledDisplaySize)
    {
        // Scale the display size here as the canvas/bounds will be in terms of unscaled pixels
        return new Size((int)(unscaledDisplaySize.Width * mWindowManager.ScaleFactor),
            (int)(unscaledDisplaySize.Height * mWindowManager.ScaleFactor));
    }

    /// <summary>
    /// Base background colours, before BackgroundBrightness is applied in Render.
    /// </summary>
    private static readonly Color sColorBackgroundDay = Color.FromArgb(0, 96, 120);
    private static readonly Color sColorBackgroundNight = Color.FromArgb(60, 60, 60);

    /// <summary>
    /// Unhooks the mouse and key handlers attached in the constructor before disposing the control.
    /// </summary>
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
    /// Runs once, and later calls do nothing. Elements are disposed before the control leaves the
    /// canvas, and Render's mIsDisposed check stops drawing afterwards.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!mIsDisposed)
        {
            if (disposing)
            {
                EventBus.Unregister(this);

                // Only elements implementing IDisposable are disposed, but the list is cleared of
                // all of them.
                mElements.OfType<IDisposable>().ToList().ForEach(e => e.Dispose());
                mElements.Clear();

                if (Engine != null)
                {
                    Engine.RenderRequested -= HandleRenderRequested;
                }

                mWindowManager.CanvasControl.Children.Remove(mEngineControl);
                DisposeControl();
            }

            mIsDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
