/*
 * Hosts the render engine control for one ERAM display, builds its views when the view model
 * arrives as data context, and routes the engine's input and render callbacks to those views. The
 * constructor subscribes to the engine control's events. The data context change creates the
 * views. The OpenGL init callback then runs the load step, which creates the engine, registers on
 * the event bus and initializes the views. Input goes to a capturing sink while one is set by bus
 * events; otherwise it goes to the views in pick order. Each input event that passes the null
 * checks ends with a redraw request.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;
using PickPrecedence = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.PickPrecedenceManager.PickPrecedence;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

/// <summary>
/// The ERAM situation display: hosts the engine, draws every view and offers each mouse event to
/// the views at every pick precedence in order until one takes it. Keys go to the views first and
/// then, if none took them, to the input manager.
/// </summary>
public partial class EramDisplay : UserControl, IDisposable, IClipsMouse
{
    /// <summary>
    /// List order is the order in which views are initialized, rendered and offered input. Within
    /// one pick precedence, Any stops at the first sink that returns true, so earlier views win
    /// ties.
    /// </summary>
    private readonly List<IView> mViews = [];
    private EramDisplayViewModel? mViewModel;
    private DisplayEngine? mEngine;
    private Window? mDisplayWindow;
    /// <summary>
    /// While set, mouse events go only to this sink at CapturedInput precedence, and key events go
    /// to it in place of the views. BeginEramInputCapture sets it and EndInputCapture clears it.
    /// </summary>
    private IEramInputSink? mCapturedBy;
    /// <summary>
    /// True only once the load step has registered on the event bus, so Dispose unregisters only
    /// what was registered.
    /// </summary>
    private bool mLoaded;
    private bool mIsDisposed;

    public EramDisplay()
    {
        InitializeComponent();
        EngineControl.InitOpenGL += InitOpenGL;
        EngineControl.OnMouseDown += HandleMouseDown;
        EngineControl.OnMouseUp += HandleMouseUp;
        EngineControl.OnMouseMove += HandleMouseMove;
        EngineControl.OnKeyDown += HandleKeyDown;
        EngineControl.OnKeyPress += HandleKeyPress;
        EngineControl.OnKeyUp += HandleKeyUp;
        DataContextChanged += EramDisplay_DataContextChanged;
    }

    /// <summary>
    /// These three properties dereference mViewModel with no check, so they are valid only after
    /// the first data context has been taken; the input handlers test mViewModel for null before
    /// using them.
    /// </summary>
    private EramDisplayContext DisplayContext => mViewModel!.DisplayContext;
    private EramDisplaySettings Settings => DisplayContext.Settings;
    private IInputManager InputManager => mViewModel!.InputManager;

    public bool IsMouseClipped => mViews.OfType<IClipsMouse>().Any(v => v.IsMouseClipped);

    private IEnumerable<IEramInputSink> InputSinks => mViews.OfType<IEramInputSink>();

    private void EramDisplay_DataContextChanged(object? sender, EventArgs e)
    {
        // Views are built once, for the first non-null data context; later changes are ignored,
        // and a data context of any other type throws.
        if (DataContext == null || mViewModel != null)
            return;

        mViewModel = DataContext as EramDisplayViewModel
                     ?? throw new ApplicationException($"Invalid type provided for DataContext. Expecting {nameof(EramDisplayViewModel)}, received {DataContext.GetType().Name}.");
        mViewModel.SetView(this);

        // Menus and popups come first so that they see keys before the views beneath them.
        var f = mViewModel.ViewFactory;
        mViews.AddRange(
        [
            f.CreateAltitudeMenu(), f.CreateSpeedMenu(), f.CreateHeadingMenu(), f.CreateFreeFormTextMenu(),
            f.CreateBeaconCodeListMenu(), f.CreateWeatherReportMenu(), f.CreateAltimeterSettingsMenu(), f.CreateCrrMenu(),
            f.CreateChecklistMenu(), f.CreateTimeMenu(), f.CreateResponseAreaMenu(), f.CreateMcaMenu(),
            f.CreatePopup(), f.CreatePointouts(), f.CreateToolbars(), f.CreateTearoffs(), f.CreateMca(), f.CreateRa(),
            f.CreateBeaconCodeList(), f.CreateWeatherReportList(), f.CreateAltimeterList(), f.CreateCrr(), f.CreateChecklist(), f.CreateTime(),
            f.CreateDataBlocks(), f.CreateRadarTargets(), f.CreateRadarTargetHistories(), f.CreateGroundTargets(), f.CreateDris(),
            f.CreateCrrFixes(), f.CreateRouteLines(), f.CreateScopeMarkers(), f.CreateLocationHighlight(), f.CreateAsrSites(),
            f.CreateNoRadarData(), f.CreateGeoMaps(), f.CreateNexrad(), f.CreateCanvas()
        ]);
    }

    /// <summary>
    /// The load step is driven by the engine control's OpenGL init callback rather than a Loaded
    /// event, and it relies on mViewModel already being set, because Settings dereferences it.
    /// </summary>
    private void InitOpenGL() => EramDisplay_Loaded(this, new RoutedEventArgs());

    private async void EramDisplay_Loaded(object? sender, RoutedEventArgs e)
    {
        mEngine = EngineControl.Initialize(Settings);
        mEngine.OnRender += HandleRender;
        DisplayContext.Engine = mEngine;

        EventBus.Register(this, Settings.EventScope);

        mDisplayWindow = TopLevel.GetTopLevel(this) as Window;
        if (mDisplayWindow != null)
            mDisplayWindow.Activated += Window_Activated;

        // Views initialize concurrently, and mLoaded and DisplayLoaded follow only after all have
        // finished. The engine is already assigned by then, so input arriving meanwhile is still
        // dispatched.
        await Task.WhenAll(mViews.Select(v => v.Initialize()));

        if (mViewModel!.FocusOnLoad)
            EngineControl.Focus();

        mLoaded = true;
        EventBus.Publish(this, DisplayLoaded.Instance, Settings.EventScope);
    }

    public void HandleEvent(DisplayUpdateRequested _) => mEngine?.UpdateDisplay();

    public void HandleEvent(BeginEramInputCapture evt) => mCapturedBy = evt.Sink;

    public void HandleEvent(EndInputCapture _) => mCapturedBy = null;

    public void HandleEvent(RecenterRequested evt) => mEngine?.SetCenter(Settings, evt.Center);

    /// <summary>
    /// None and Scope both show a crosshair; every other cursor type shows the No cursor.
    /// </summary>
    public void HandleEvent(EramCursorChangeRequested evt) =>
        EngineControl.Cursor = new Cursor(evt.CursorType is CursorType.None or CursorType.Scope ? StandardCursorType.Cross : StandardCursorType.No);

    public void HandleEvent(DisplayFocusRequested evt)
    {
        // Only the display whose settings id matches the requested id takes focus.
        if (evt.DisplayId == Settings.Id)
            EngineControl.Focus();
    }

    private void Window_Activated(object? sender, EventArgs e)
    {
        // Views that clip the mouse re-take capture first, then every view is told of the
        // activation, then the display redraws.
        foreach (var clipper in mViews.OfType<IClipsMouse>().Where(c => c.IsMouseClipped))
            clipper.RestoreMouseCapture();

        mViews.ForEach(v => v.WindowActivated());
        mEngine?.UpdateDisplay();
    }

    /// <summary>
    /// The pick order for the current state; the opaque and semi-transparent placeholders expand
    /// into the views of those groups, front first, each with its id.
    /// </summary>
    private IEnumerable<(PickPrecedence Precedence, string? Id)> GetPickOrder()
    {
        // Deleting tear-offs takes priority over the MCA preview-area state when choosing the base
        // order.
        var order = DisplayContext.DeletingTearoffs ? PickPrecedenceManager.DELETE_TEAROFF_ACTIVE
            : mViewModel!.McaManager.PreviewAreaIsEmpty ? PickPrecedenceManager.EMPTY_PREVIEW_AREA
            : PickPrecedenceManager.NON_EMPTY_PREVIEW_AREA;

        foreach (var precedence in order)
        {
            // Only the two group placeholders expand. For example, an opaque list [A, B] turns
            // OpaqueViews into A's precedence with A's id, then B's with B's id. An empty list
            // yields nothing for that placeholder, and any other precedence yields itself with a
            // null id.
            var group = precedence switch
            {
                PickPrecedence.OpaqueViews => Settings.OpaqueGroupDisplayPrecedences,
                PickPrecedence.SemiTransparentViews => Settings.SemiTransparentGroupDisplayPrecedences,
                _ => null
            };

            if (group == null)
            {
                yield return (precedence, null);
                continue;
            }

            // The snapshot matters because the iterator is suspended while handlers run, and a
            // handler that calls DisplayOnTop reorders this same list, which would otherwise break
            // enumeration.
            foreach (var spec in group.ToList())
                yield return (spec.Precedence.ToPickPrecedence(), spec.Id);
        }
    }

    /// <summary>
    /// A captured sink's return value is ignored. Otherwise each precedence is tried with every
    /// sink in view order until one returns true.
    /// </summary>
    private void Dispatch(Func<IEramInputSink, PickPrecedence, string?, bool> handler)
    {
        if (mViewModel == null || mEngine == null)
            return;

        if (mCapturedBy != null)
        {
            handler(mCapturedBy, PickPrecedence.CapturedInput, null);
        }
        else
        {
            foreach (var (precedence, id) in GetPickOrder())
            {
                if (InputSinks.Any(s => handler(s, precedence, id)))
                    break;
            }
        }

        // Redraws whether or not any sink took the event.
        mEngine.UpdateDisplay();
    }

    private void HandleMouseDown(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        // The auto-repeat is stopped before the views see the press, so a view that starts a new
        // repeat in its handler is not cancelled straight away.
        mViewModel?.AutoRepeatManager.HandleMouseDown();
        Dispatch((s, p, id) => s.HandleMouseDown(ev, p, id));
    }

    private void HandleMouseUp(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        // Stops a running repeat only when the released button is the one that started it.
        mViewModel?.AutoRepeatManager.HandleMouseUp(ev);
        Dispatch((s, p, id) => s.HandleMouseUp(ev, p, id));
    }

    private void HandleMouseMove(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        ev.Update(EngineControl);
        Dispatch((s, p, id) => s.HandleMouseMove(ev, p, id));
    }

    private void HandleKeyDown(KeyEventArgs e)
    {
        if (mViewModel == null)
            return;

        // Updated on both key down and key up so that the flag follows the Alt modifier.
        DisplayContext.AltIsHeld = e.KeyModifiers.HasFlag(KeyModifiers.Alt);
        mViewModel.AutoRepeatManager.HandleKeyDown(e);
        // With a capture, only the captured sink's answer counts; otherwise any view may take the
        // key. Key events skip pick precedence entirely. The input manager gets only keys that no
        // sink took.
        if (!(mCapturedBy?.HandleKeyDown(e) ?? InputSinks.Any(s => s.HandleKeyDown(e))))
            InputManager.HandleKeyDown(e);

        mEngine?.UpdateDisplay();
    }

    private void HandleKeyPress(TextInputEventArgs e)
    {
        if (mViewModel == null)
            return;

        if (!(mCapturedBy?.HandleKeyPress(e) ?? InputSinks.Any(s => s.HandleKeyPress(e))))
            InputManager.HandleKeyPress(e);

        mEngine?.UpdateDisplay();
    }

    private void HandleKeyUp(KeyEventArgs e)
    {
        if (mViewModel == null)
            return;

        DisplayContext.AltIsHeld = e.KeyModifiers.HasFlag(KeyModifiers.Alt);
        if (!(mCapturedBy?.HandleKeyUp(e) ?? InputSinks.Any(s => s.HandleKeyUp(e))))
            InputManager.HandleKeyUp(e);

        mEngine?.UpdateDisplay();
    }

    private void HandleRender()
    {
        // Render callbacks that arrive after disposal do nothing.
        if (mIsDisposed)
            return;

        mViews.ForEach(v => v.Render());
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            // Views are disposed from a copy before the list is cleared.
            mViews.OfType<IDisposable>().ToList().ForEach(v => v.Dispose());
            mViews.Clear();

            if (mLoaded)
                EventBus.Unregister(this);

            if (mEngine != null)
                mEngine.OnRender -= HandleRender;

            EngineControl.OnMouseDown -= HandleMouseDown;
            EngineControl.OnMouseUp -= HandleMouseUp;
            EngineControl.OnMouseMove -= HandleMouseMove;
            EngineControl.OnKeyDown -= HandleKeyDown;
            EngineControl.OnKeyPress -= HandleKeyPress;
            EngineControl.OnKeyUp -= HandleKeyUp;
            // The control is disposed only after its handlers are detached.
            EngineControl.Dispose();

            if (mDisplayWindow != null)
            {
                mDisplayWindow.Activated -= Window_Activated;
                mDisplayWindow = null;
            }
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
