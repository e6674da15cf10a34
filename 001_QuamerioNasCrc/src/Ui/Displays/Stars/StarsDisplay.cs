/*
 * Hosts a STARS-style scope: an engine control supplies OpenGL rendering and raw input, and a list
 * of display elements built from the view model draws into it and handles that input. Elements are
 * created when the DataContext is set, then initialized together once the engine control raises
 * InitOpenGL, so a StarsDisplayViewModel must be assigned before that point. Each engine render
 * callback sets the non-DCB render area and then renders every element. Mouse and key events go to
 * input sinks in priority order; a sink that accepts a button-down or key-down keeps getting the
 * following events until the matching release. Dispose detaches everything hooked during
 * construction and load.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Stars.Input.IInputManager;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

//  Z-index criteria for stars display elements should be stored and changed here,
//  defining the desired draw order
public partial class StarsDisplay : UserControl, IDisposable, IClipsMouse
{
    public static readonly Color ColorListTitle = Color.LimeGreen;
    public static readonly Color ColorListText = Color.LimeGreen;
    public static readonly Color ColorAlert = Color.Red;
    public static readonly Color ColorCaution = Color.Yellow;
    /// <summary>
    /// Each element kind gets its own depth value, from 1 to 12.
    /// </summary>
    public const int Z_DEPTH_CANVAS = 12;
    public const int Z_DEPTH_NEXRAD = 11;
    public const int Z_DEPTH_RANGE_RINGS = 10;
    public const int Z_DEPTH_VIDEO_MAPS = 9;
    public const int Z_DEPTH_COMPASS_ROSE = 8;
    public const int Z_DEPTH_LISTS = 7;
    public const int Z_DEPTH_TOOLS = 6;
    public const int Z_DEPTH_DCB = 5;
    public const int Z_DEPTH_GROUND_TARGETS = 4;
    public const int Z_DEPTH_GHOST_TRACKS = 3;
    public const int Z_DEPTH_TRACKS = 2;
    public const int Z_DEPTH_STATUS = 1;

    /// <summary>
    /// Set by Dispose. It makes later Dispose calls no-ops and stops HandleRender from drawing into
    /// released elements.
    /// </summary>
    private bool mIsDisposed;

    /// <summary>
    /// The null-forgiving access throws NullReferenceException if it is read before a view model
    /// has been assigned through DataContext.
    /// </summary>
    private StarsDisplayContext DisplayContext => mViewModel!.DisplayContext;

    //  Maintain a list of all display elements, so that we can run generic
    // methods on them later (such as Initialize() and Render()).
    private readonly List<IDisplayElement> mElements = new();

    private DisplayEngine? mEngine;
    private StarsDisplayViewModel? mViewModel;
    private Window? mDisplayWindow;

    private IInputManager InputManager => mViewModel!.InputManager;
    private StarsDisplaySettings Settings => DisplayContext.Settings;

    /// <summary>
    /// Holds the sink that accepted the last mouse down. While it is set, move, wheel, leave and up
    /// go only to it, and mouse up clears it.
    /// </summary>
    private IInputSink? mDirectMouseEventsTo;
    /// <summary>
    /// Works like the mouse capture for keys: key down sets it, key press goes to it, and key up
    /// releases it.
    /// </summary>
    private IInputSink? mDirectKeyEventsTo;
    private Cursor? mStarsCursor;
    /// <summary>
    /// Becomes true only after every element has finished initializing. Dispose checks it before
    /// unregistering from the EventBus.
    /// </summary>
    private bool mLoaded;

    public StarsDisplay()
    {
        InitializeComponent();
        // Engine setup and element initialization wait for this event, not the constructor,
        // because they need a ready GL context.
        EngineControl.InitOpenGL += InitOpenGL;

        EngineControl.OnMouseDown += HandleMouseDown;
        EngineControl.OnMouseUp += HandleMouseUp;
        EngineControl.OnMouseMove += HandleMouseMove;
        EngineControl.OnMouseWheel += HandleMouseWheel;
        EngineControl.OnMouseLeave += HandleMouseLeave;
        EngineControl.OnPreviewKeyDown += HandlePreviewKeyDown;
        EngineControl.OnKeyDown += HandleKeyDown;
        EngineControl.OnKeyPress += HandleKeyPress;
        EngineControl.OnKeyUp += HandleKeyUp;

        mStarsCursor = CreateCursor("Stars.cur");

        // Elements come from the view model, so they can only be built once the DataContext
        // arrives.
        DataContextChanged += StarsDisplay_DataContextChanged;
    }

    /// <summary>
    /// Reads the whole .cur file and takes the hotspot from the ICO/CUR header. Five 16-bit words
    /// (10 bytes) are skipped, and the next two words are the first image entry's hotspot x and y.
    /// The bitmap itself is then loaded from the same path.
    /// </summary>
    private static Cursor CreateCursor(string name)
    {
        var path = Path.Combine(PathProvider.CursorsFolderPath, name);

        byte[] data;
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            var length = (int)stream.Length;
            data = new byte[length];
            stream.Read(data, 0, length);
        }

        uint[] hotspot = new uint[2];
        using (var stream = new MemoryStream(data))
        {
            using var reader = new BinaryReader(stream);
            reader.ReadUInt16(); // iReserved
            reader.ReadUInt16(); // iType
            reader.ReadUInt16(); // iCount
            reader.ReadUInt16(); // bWidth, bHeight
            reader.ReadUInt16(); // bColorCount, bReserved
            // If bytes 10–11 hold 16 and bytes 12–13 hold 8, the cursor's hotspot is pixel (16, 8)
            // of the image.
            for (var i = 0; i < 2; i++)
            {
                hotspot[i] = reader.ReadUInt16();
            }
        }

        return new Cursor(new Avalonia.Media.Imaging.Bitmap(path),
            new PixelPoint((int)hotspot[0], (int)hotspot[1]));
    }

    public void HandleEvent(TopDownModeChanged _) => mEngine?.UpdateDisplay();

    public void HandleEvent(DisplayFocusRequested evt)
    {
        // Focus requests that name another display's id are ignored.
        if (evt.DisplayId != Settings.Id) return;
        Focus();
    }

    public void HandleEvent(DisplaySettingsChanged _) => mEngine?.UpdateDisplay();

    /// <summary>
    /// Reapplies the rotation from load with the negated MagVar, so the scope orientation follows
    /// the new area.
    /// </summary>
    public void HandleEvent(StarsAreaChanged _) => mEngine?.SetRotation(Settings, -DisplayContext.MagVar);

    /// <summary>
    /// Forwards to the load routine with a fresh RoutedEventArgs; neither the sender nor the args
    /// are read there.
    /// </summary>
    public void InitOpenGL() => StarsDisplay_Loaded(this, new RoutedEventArgs());

    /// <summary>
    /// The engine is stored in the shared context and rotated before any element initializes.
    /// Handlers are hooked and registered here, and DisplayLoaded is published only after all
    /// element tasks complete.
    /// </summary>
    private async void StarsDisplay_Loaded(object? sender, RoutedEventArgs ev)
    {
        mEngine = EngineControl.Initialize(Settings);
        mEngine.OnRender += HandleRender;

        DisplayContext.Engine = mEngine;
        mEngine.SetRotation(Settings, -DisplayContext.MagVar);

        EventBus.Register(this, Settings.EventScope);

        // Assumes the control sits inside a Window; the activation hook below relies on it.
        mDisplayWindow = (Window?)TopLevel.GetTopLevel(this);
        mDisplayWindow!.Activated += Window_Activated;

        //  Initialize all the elements.
        var tasks = mElements.Select(e => e.Initialize());
        // WhenAll enumerates the Select, which starts every Initialize call, and then waits for
        // all of them. If any task faults, the exception ends this method before mLoaded, the
        // cursor and DisplayLoaded are set.
        await Task.WhenAll(tasks);

        if (mViewModel != null && mViewModel.FocusOnLoad)
            EngineControl.Focus();

        mLoaded = true;

        mDisplayWindow.Cursor = mStarsCursor;
        EventBus.Publish(this, DisplayLoaded.Instance, Settings.EventScope);
    }

    private async Task SetFocus() => await Task.Run(() => { EngineControl.Focus(); });

    private void StarsDisplay_DataContextChanged(object? sender, EventArgs e)
    {
        // A null DataContext is ignored, and any type other than StarsDisplayViewModel throws.
        if (DataContext == null) return;

        var vm = DataContext as StarsDisplayViewModel;
        if (vm == null)
            throw new
                ApplicationException(
                    $"Invalid type provided for DataContext. Expecting {typeof(StarsDisplayViewModel).Name}, received {DataContext.GetType().Name}.");
        mViewModel = vm;

        mViewModel.SetView(this);

        //  Populate the list of all elements.  Order is not important here.
        mElements.Add(mViewModel.DisplayElementFactory.CreateDcb());
        mElements.Add(mViewModel.DisplayElementFactory.CreateCanvas());
        mElements.Add(mViewModel.DisplayElementFactory.CreateNexrad());
        mElements.Add(mViewModel.DisplayElementFactory.CreateRangeRings());
        mElements.Add(mViewModel.DisplayElementFactory.CreateVideoMaps());
        mElements.Add(mViewModel.DisplayElementFactory.CreateScopeMarkers());
        mElements.Add(mViewModel.DisplayElementFactory.CreateCompassRose());
        mElements.Add(mViewModel.DisplayElementFactory.CreateSsa());
        mElements.Add(mViewModel.DisplayElementFactory.CreatePreviewArea());
        mElements.Add(mViewModel.SystemListFactory.CreateTab());
        mElements.Add(mViewModel.SystemListFactory.CreateVfr());
        mElements.Add(mViewModel.SystemListFactory.CreateCrda());
        mElements.Add(mViewModel.SystemListFactory.CreateVideoMaps());
        mElements.Add(mViewModel.SystemListFactory.CreateSignOn());
        mElements.Add(mViewModel.SystemListFactory.CreateLaCaMci());
        mElements.Add(mViewModel.SystemListFactory.CreateCoastSuspend());
        // Three tower lists are created, with indexes 0, 1 and 2.
        mElements.Add(mViewModel.SystemListFactory.CreateTower(0));
        mElements.Add(mViewModel.SystemListFactory.CreateTower(1));
        mElements.Add(mViewModel.SystemListFactory.CreateTower(2));
        // The coordination manager comes from the view model as-is, not from a factory.
        mElements.Add(mViewModel.CoordinationManager);
        mElements.Add(mViewModel.DisplayElementFactory.CreateRangeBearingLines());
        mElements.Add(mViewModel.DisplayElementFactory.CreateMinimumSeparationData());
        mElements.Add(mViewModel.DisplayElementFactory.CreateLocationHighlight());
        mElements.Add(mViewModel.DisplayElementFactory.CreateGroundTargets());
        mElements.Add(mViewModel.DisplayElementFactory.CreateGhostTracks());
        mElements.Add(mViewModel.DisplayElementFactory.CreateTracks());
        mElements.Add(mViewModel.DisplayElementFactory.CreateStatus());
        mElements.Add(mViewModel.DisplayElementFactory.CreateCrdaDiagrams());
    }

    //  Handle activate/deactivate.  In some cases, we need to refresh the engine
    //  when this window becomes active/inactive.
    private void Window_Activated(object? sender, EventArgs e)
    {
        // Clipping elements are visited first, so each re-grabs the mouse before the redraw.
        foreach (var clipper in GetClipsMouse())
        {
            clipper.RestoreMouseCapture();
        }

        mEngine?.UpdateDisplay();
    }

    //  Get all elements that are members of the INputSink interface and return
    //  them sorted in order of priority with high priority members coming first.
    private IEnumerable<IInputSink> GetInputSinks() =>
        mElements.OfType<IInputSink>().OrderBy(v => v.InputPriority);

    /// <summary>
    /// Clipped elements map to key 1 and the rest to 2, so clipped ones come first. The order
    /// inside each group follows mElements.
    /// </summary>
    private IEnumerable<IClipsMouse> GetClipsMouse() =>
        mElements.OfType<IClipsMouse>().OrderBy(c => c.IsMouseClipped ? 1 : 2);

    //  Convert mouse info to follow the Stars display convention where 0,0 is the top left corner of
    //  the scope.  Determine which element the cursor is in, and forward the event to the
    //  proper element's handler.

    private void HandleMouseDown(PointerEventArgs e)
    {
        // Every new press clears the old capture. If no sink accepts it, later mouse events are
        // offered to all sinks in priority order.
        var ev = new CRCMouseEventArgs(e, EngineControl);
        mDirectMouseEventsTo = null;

        foreach (var inputSink in GetInputSinks())
        {
            if (inputSink.HandleMouseDown(ev))
            {
                mDirectMouseEventsTo = inputSink;
                break;
            }
        }
    }

    private void HandleMouseUp(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        // The captured sink gets the release whatever it returns, and the capture ends here.
        if (mDirectMouseEventsTo != null)
        {
            mDirectMouseEventsTo.HandleMouseUp(ev);
            mDirectMouseEventsTo = null;
        }
        else
        {
            foreach (var inputSink in GetInputSinks())
            {
                if (inputSink.HandleMouseUp(ev))
                {
                    break;
                }
            }
        }
    }

    private void HandleMouseMove(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);

        // MouseLocation is refreshed on every move and is null until the engine exists. Moves
        // cause a redraw only while PendingRblAnchor is set.
        DisplayContext.MouseLocation = mEngine?.PointToGeoPoint(ev.Location);
        if (DisplayContext.PendingRblAnchor != null)
            mEngine?.UpdateDisplay();

        // Moves never release the capture; only mouse up does.
        if (mDirectMouseEventsTo != null)
        {
            mDirectMouseEventsTo.HandleMouseMove(ev);
        }
        else
        {
            foreach (var inputSink in GetInputSinks())
            {
                if (inputSink.HandleMouseMove(ev))
                {
                    break;
                }
            }
        }
    }

    private void HandleMouseWheel(PointerWheelEventArgs e)
    {
        var ev = new CRCMouseWheelEventArgs(e, EngineControl);

        if (mDirectMouseEventsTo != null)
        {
            mDirectMouseEventsTo.HandleMouseWheel(ev);
        }
        else
        {
            foreach (var inputSink in GetInputSinks())
            {
                if (inputSink.HandleMouseWheel(ev))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Leave follows the capture too, so a sink holding the mouse is told when the pointer exits.
    /// </summary>
    private void HandleMouseLeave(EventArgs e)
    {
        if (mDirectMouseEventsTo != null)
        {
            mDirectMouseEventsTo.HandleMouseLeave();
        }
        else
        {
            foreach (var inputSink in GetInputSinks())
            {
                if (inputSink.HandleMouseLeave())
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Preview key down sets no key capture, and it always triggers a redraw, whether or not a sink
    /// handled it.
    /// </summary>
    private void HandlePreviewKeyDown(KeyEventArgs e)
    {
        foreach (var inputSink in GetInputSinks())
        {
            if (inputSink.HandlePreviewKeyDown(e))
            {
                break;
            }
        }

        mEngine?.UpdateDisplay();
    }

    private void HandleKeyDown(KeyEventArgs e)
    {
        // InputManager receives every key down, even when a sink accepted it.
        mDirectKeyEventsTo = null;

        foreach (var inputSink in GetInputSinks())
        {
            if (inputSink.HandleKeyDown(e))
            {
                mDirectKeyEventsTo = inputSink;
                break;
            }
        }

        InputManager.HandleKeyDown(e);
        mEngine?.UpdateDisplay();
    }

    private void HandleKeyPress(TextInputEventArgs e)
    {
        // Text input goes to the sink that accepted the key down, so a sink sees both halves of a
        // keystroke.
        if (mDirectKeyEventsTo != null)
        {
            mDirectKeyEventsTo.HandleKeyPress(e);
        }
        else
        {
            foreach (var inputSink in GetInputSinks())
            {
                if (inputSink.HandleKeyPress(e))
                {
                    break;
                }
            }
        }

        InputManager.HandleKeyPress(e);
        mEngine?.UpdateDisplay();
    }

    private void HandleKeyUp(KeyEventArgs e)
    {
        // A bare F5 is marked handled. Sinks and the InputManager below still receive it.
        if (e is { Key: Key.F5, KeyModifiers: KeyModifiers.None })
        {
            e.Handled = true;
        }

        if (mDirectKeyEventsTo != null)
        {
            mDirectKeyEventsTo.HandleKeyUp(e);
            mDirectKeyEventsTo = null;
        }
        else
        {
            foreach (var inputSink in GetInputSinks())
            {
                if (inputSink.HandleKeyUp(e))
                {
                    break;
                }
            }
        }

        InputManager.HandleKeyUp(e);
        mEngine?.UpdateDisplay();
    }

    /// <summary>
    /// The control counts as clipping the mouse when any of its elements does.
    /// </summary>
    public bool IsMouseClipped => GetClipsMouse().Any(c => c.IsMouseClipped);

    /// <summary>
    /// Elements draw in mElements order after the render area excludes the DCB.
    /// </summary>
    private void HandleRender()
    {
        if (mIsDisposed) return;
        DisplayContext.SetNonDcbRenderArea();
        mElements.ForEach(e => e.Render());
    }

    /// <summary>
    /// With disposing false, only the flag is set. The disposable elements are copied with ToList
    /// before Clear empties the list. Handlers are detached before the engine control is disposed,
    /// so no input reaches the released elements.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            mElements.OfType<IDisposable>().ToList().ForEach(e => e.Dispose());
            mElements.Clear();

            if (mLoaded)
                EventBus.Unregister(this);

            if (mEngine != null)
                mEngine.OnRender -= HandleRender;

            EngineControl.OnMouseDown -= HandleMouseDown;
            EngineControl.OnMouseUp -= HandleMouseUp;
            EngineControl.OnMouseMove -= HandleMouseMove;
            EngineControl.OnMouseWheel -= HandleMouseWheel;
            EngineControl.OnMouseLeave -= HandleMouseLeave;
            EngineControl.OnPreviewKeyDown -= HandlePreviewKeyDown;
            EngineControl.OnKeyDown -= HandleKeyDown;
            EngineControl.OnKeyPress -= HandleKeyPress;
            EngineControl.OnKeyUp -= HandleKeyUp;

            EngineControl.Dispose();

            if (mDisplayWindow != null)
            {
                mDisplayWindow.Activated -= Window_Activated;
                mDisplayWindow = null;
            }
        }

        mIsDisposed = true;
    }

    /// <summary>
    /// The full teardown runs here, and finalization is suppressed since nothing is left for a
    /// finalizer.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
