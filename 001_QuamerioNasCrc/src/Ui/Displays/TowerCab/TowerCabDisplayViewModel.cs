/*
 * Gathers what one tower cab display needs, namely its context, input manager, element factory and
 * aircraft repository, plus the header and tab state the host shows. The view hands itself over
 * through SetView when it receives this as DataContext. Disposal tears the view down first, then
 * the repository, then raises Disposed.
 */
using PropertyChanged;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab;

/// <summary>
/// The attribute has the property weaver raise change notifications for settable properties such as
/// IsSelected and FocusOnLoad.
/// </summary>
[AddINotifyPropertyChangedInterface]
public class TowerCabDisplayViewModel : IDisplayViewModel
{
    private readonly TowerCabDisplaySettings mSettings;
    private IDisposable? mView;

    public event EventHandler? Disposed;

    public TowerCabDisplayViewModel(TowerCabDisplaySettings displaySettings, TowerCabDisplayContext displayContext,
        IInputManager inputManager, IDisplayElementFactory displayElementFactory,
        ITowerCabAircraftRepository aircraftRepository)
    {
        mSettings = displaySettings;
        DisplayContext = displayContext;
        InputManager = inputManager;
        DisplayElementFactory = displayElementFactory;
        AircraftRepository = aircraftRepository;
        HeaderText = $"{displayContext.Facility.Id} {DisplayType.TowerCab.HeaderText()}";
    }

    public TowerCabDisplayContext DisplayContext { get; }
    public IInputManager InputManager { get; }
    public IDisplayElementFactory DisplayElementFactory { get; }

    /// <summary>
    /// Held here so the aircraft feed lives exactly as long as the display.
    /// </summary>
    public ITowerCabAircraftRepository AircraftRepository { get; }

    public DisplaySettings BaseSettings => mSettings;
    public string HeaderText { get; }
    public bool IsDisposed { get; private set; }
    public bool IsCloseable => mSettings.IsSecondary;
    public bool IsSelected { get; set; }
    /// <summary>
    /// Read by the view after its elements have initialized, to decide whether to focus the engine
    /// control.
    /// </summary>
    public bool FocusOnLoad { get; set; }
    public bool IsConfigurable => true;

    public void SetView(IDisposable view)
    {
        mView = view;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // The view goes first, so its elements and engine control are released before the
            // aircraft repository.
            mView?.Dispose();
            (AircraftRepository as IDisposable)?.Dispose();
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
