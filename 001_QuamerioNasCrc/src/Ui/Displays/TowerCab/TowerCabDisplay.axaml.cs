/*
 * Wires the engine control of a tower cab display to the view model given as its DataContext.
 * Setting DataContext stores the view model, hands this control to it for disposal and creates the
 * elements. The engine's OpenGL init callback then builds the engine, applies the saved center,
 * range and rotation, registers on the event bus and starts the elements. A sink that takes a
 * button or key press holds the rest of that gesture until its release.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab;

/// <summary>
/// Hosts the render engine for a tower cab display, draws its elements each frame and hands them
/// the input in priority order.
/// </summary>
public partial class TowerCabDisplay : UserControl, IDisposable
{
    private readonly List<IDisplayElement> mElements = [];
    private TowerCabDisplayViewModel? mViewModel;
    private DisplayEngine? mEngine;
    /// <summary>
    /// The sink that took the last mouse-down. Until the mouse-up clears it, it alone gets moves,
    /// the wheel and the up.
    /// </summary>
    private IInputSink? mDirectMouseEventsTo;
    /// <summary>
    /// The sink that took the last key-down. It is offered key presses first and gets the key-up,
    /// which clears it.
    /// </summary>
    private IInputSink? mDirectKeyEventsTo;
    private bool mIsDisposed;

    /// <summary>
    /// These dereference the view model and throw until DataContext has been set.
    /// </summary>
    private TowerCabDisplayContext DisplayContext => mViewModel!.DisplayContext;
    private TowerCabDisplaySettings Settings => DisplayContext.Settings;
    private IInputManager InputManager => mViewModel!.InputManager;

    public TowerCabDisplay()
    {
        InitializeComponent();
        EngineControl.InitOpenGL += InitOpenGL;
        EngineControl.OnMouseDown += HandleMouseDown;
        EngineControl.OnMouseUp += HandleMouseUp;
        EngineControl.OnMouseMove += HandleMouseMove;
        EngineControl.OnMouseWheel += HandleMouseWheel;
        EngineControl.OnKeyDown += HandleKeyDown;
        EngineControl.OnKeyPress += HandleKeyPress;
        EngineControl.OnKeyUp += HandleKeyUp;
        DataContextChanged += TowerCabDisplay_DataContextChanged;
    }

    public void HandleEvent(DisplayFocusRequested evt)
    {
        if (evt.DisplayId == Settings.Id)
        {
            EngineControl.Focus();
        }
    }

    public void HandleEvent(DisplayUpdateRequested _) => mEngine?.UpdateDisplay();

    public void HandleEvent(DisplaySettingsChanged _)
    {
        if (mEngine != null)
        {
            mEngine.BackgroundColor = Settings.BackgroundColor;
            mEngine.UpdateDisplay();
        }
    }

    /// <summary>
    /// The elements start once the engine's OpenGL context is ready; DataContext is set by then.
    /// </summary>
    private async void InitOpenGL()
    {
        // The engine is stored on the context before any element's Initialize runs, so it is in
        // place when the elements start.
        mEngine = EngineControl.Initialize(Settings);
        mEngine.BackgroundColor = Settings.BackgroundColor;
        mEngine.OnRender += HandleRender;
        DisplayContext.Engine = mEngine;
        mEngine.SetCenter(Settings, Settings.Center);
        mEngine.SetRange(Settings, Settings.Range);
        mEngine.SetRotation(Settings, Settings.Rotation);

        // Registering before the elements start lets update, focus and settings events reach this
        // control while their initialization is awaited.
        EventBus.Register(this, Settings.EventScope);
        // The elements initialize concurrently, and DisplayLoaded goes out only after all of them
        // have finished.
        await Task.WhenAll(mElements.Select(e => e.Initialize()));

        if (mViewModel!.FocusOnLoad)
        {
            EngineControl.Focus();
        }

        EventBus.Publish(this, DisplayLoaded.Instance, Settings.EventScope);
    }

    private void TowerCabDisplay_DataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext == null)
        {
            return;
        }

        if (DataContext is not TowerCabDisplayViewModel viewModel)
        {
            throw new ApplicationException(
                $"Invalid type provided for DataContext. Expecting {nameof(TowerCabDisplayViewModel)}, received {DataContext.GetType().Name}.");
        }

        mViewModel = viewModel;
        // The view model keeps this control, so disposing the view model disposes the control too.
        mViewModel.SetView(this);

        // Drawn in this order, back to front.
        var factory = mViewModel.DisplayElementFactory;
        mElements.Add(factory.CreateDisplayElementBackgroundImages());
        mElements.Add(factory.CreateDisplayElementVideoMap());
        mElements.Add(factory.CreateDisplayElementAircraft());
        mElements.Add(factory.CreateDisplayElementVisibilityMask());
        mElements.Add(factory.CreateDisplayElementStatusText());
        mElements.Add(factory.CreateDisplayElementCanvas());
    }

    private void HandleRender() => mElements.ForEach(e => e.Render());

    /// <summary>
    /// Lower InputPriority is asked first. OrderBy is stable, so sinks with equal priority keep
    /// their drawing order.
    /// </summary>
    private IEnumerable<IInputSink> GetInputSinks() => mElements.OfType<IInputSink>().OrderBy(s => s.InputPriority);

    private void HandleMouseDown(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        // FirstOrDefault stops at the first sink that returns true, so no later sink sees a
        // handled press. The result is null when no sink takes it.
        mDirectMouseEventsTo = GetInputSinks().FirstOrDefault(s => s.HandleMouseDown(ev));
        mEngine?.UpdateDisplay();
    }

    private void HandleMouseUp(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        if (mDirectMouseEventsTo != null)
        {
            mDirectMouseEventsTo.HandleMouseUp(ev);
            mDirectMouseEventsTo = null;
        }
        else
        {
            _ = GetInputSinks().FirstOrDefault(s => s.HandleMouseUp(ev));
        }

        mEngine?.UpdateDisplay();
    }

    private void HandleMouseMove(PointerEventArgs e)
    {
        var ev = new CRCMouseEventArgs(e, EngineControl);
        if (mDirectMouseEventsTo != null)
        {
            mDirectMouseEventsTo.HandleMouseMove(ev);
        }
        else
        {
            _ = GetInputSinks().FirstOrDefault(s => s.HandleMouseMove(ev));
        }
    }

    private void HandleMouseWheel(PointerWheelEventArgs e)
    {
        var ev = new CRCMouseWheelEventArgs(e, EngineControl);
        // While a sink holds the press, the wheel goes to it alone; otherwise it goes through the
        // priority list.
        _ = (mDirectMouseEventsTo != null ? [mDirectMouseEventsTo] : GetInputSinks()).FirstOrDefault(s => s.HandleMouseWheel(ev));
    }

    private void HandleKeyDown(KeyEventArgs e)
    {
        mDirectKeyEventsTo = GetInputSinks().FirstOrDefault(s => s.HandleKeyDown(e));
        if (mDirectKeyEventsTo == null)
        {
            // The input manager sees a key-down only when no sink took it.
            InputManager.HandleKeyDown(e);
        }

        mEngine?.UpdateDisplay();
    }

    private void HandleKeyPress(TextInputEventArgs e)
    {
        // A text press reaches the input manager unless the holding sink returns true, which
        // includes the case where there is no holder.
        if (mDirectKeyEventsTo?.HandleKeyPress(e) != true)
        {
            InputManager.HandleKeyPress(e);
        }

        mEngine?.UpdateDisplay();
    }

    private void HandleKeyUp(KeyEventArgs e)
    {
        mDirectKeyEventsTo?.HandleKeyUp(e);
        mDirectKeyEventsTo = null;
        // Every key-up reaches the input manager, whether or not a sink held the key.
        InputManager.HandleKeyUp(e);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Leaving the bus first keeps events from reaching this control while its elements and
            // engine control are torn down.
            EventBus.Unregister(this);
            foreach (var element in mElements.OfType<IDisposable>())
            {
                element.Dispose();
            }

            mElements.Clear();
            EngineControl.Dispose();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
