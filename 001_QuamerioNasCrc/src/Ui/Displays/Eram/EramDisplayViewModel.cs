/*
 * Holds one ERAM display's settings, context and services for the UI, and raises PropertyChanged
 * when its disposed, selected or focus-on-load flags change. Bookmarks save the center, range,
 * top-down mode and map filters under an index in the settings, and recalling one restores them.
 * The view given to SetView is kept so it can report mouse clipping and be disposed with this view
 * model. Disposal runs only once: it disposes the view, raises Disposed, then sets IsDisposed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Ninject.Infrastructure.Disposal;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Ui.Sounds;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

public class EramDisplayViewModel : IDisplayViewModel, INotifyWhenDisposed, IClipsMouse, INotifyPropertyChanged
{
    private readonly EramDisplaySettings mSettings;
    /// <summary>
    /// Set through SetView; null until then.
    /// </summary>
    private IDisposable? mView;
    private bool mIsDisposed;
    private bool mIsSelected;
    private bool mFocusOnLoad;

    public EramDisplayViewModel(EramDisplaySettings displaySettings, EramDisplayContext displayContext, IInputManager inputManager, IViewFactory viewFactory, ISoundManager soundManager, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager, IMcaManager mcaManager)
    {
        mSettings = displaySettings;

        DisplayContext = displayContext;
        InputManager = inputManager;
        AutoRepeatManager = autoRepeatManager;
        McaManager = mcaManager;
        ViewFactory = viewFactory;

        SoundManager = soundManager;
        StyleManager = styleManager;
    }

    public event EventHandler? Disposed;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsDisposed
    {
        get => mIsDisposed;
        private set
        {
            // Assigning an equal value returns early, so listeners only hear real changes;
            // IsSelected and FocusOnLoad use the same guard.
            if (mIsDisposed == value)
                return;

            mIsDisposed = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Only secondary displays can be closed.
    /// </summary>
    public bool IsCloseable => mSettings.IsSecondary;

    public bool IsSelected
    {
        get => mIsSelected;
        set
        {
            if (mIsSelected == value)
                return;

            mIsSelected = value;
            OnPropertyChanged();
        }
    }

    public bool FocusOnLoad
    {
        get => mFocusOnLoad;
        set
        {
            if (mFocusOnLoad == value)
                return;

            mFocusOnLoad = value;
            OnPropertyChanged();
        }
    }

    public bool IsConfigurable => true;
    /// <summary>
    /// True only when a view is set, implements IClipsMouse and reports that it is clipping; with
    /// no view it is false.
    /// </summary>
    public bool IsMouseClipped => mView is IClipsMouse { IsMouseClipped: true };
    public DisplaySettings BaseSettings => mSettings;
    public EramDisplayContext DisplayContext { get; }
    public IInputManager InputManager { get; }
    public IAutoRepeatManager AutoRepeatManager { get; }
    public IMcaManager McaManager { get; }
    public IViewFactory ViewFactory { get; }
    public ISoundManager SoundManager { get; }
    public IStyleManager StyleManager { get; }

    /// <summary>
    /// Removing before adding keeps at most one bookmark per index: calling SetBookmark(3) twice
    /// leaves a single index-3 entry holding the later center and range. Center is used with the
    /// null-forgiving operator because EramDisplayContext fills it in when it is missing.
    /// </summary>
    public void SetBookmark(int index)
    {
        // create bookmark on the given index
        var bookmark = new EramDisplayBookmark(index, mSettings.Center!, mSettings.Range, mSettings.TopDownModeEnabled, mSettings.MapFilters);

        // remove any existing bookmark with the given index
        mSettings.Bookmarks.RemoveAll(b => b.Index == bookmark.Index);

        // add new bookmark
        mSettings.Bookmarks.Add(bookmark);
    }

    /// <summary>
    /// An index with no saved bookmark changes nothing.
    /// </summary>
    public void RecallBookmark(int index)
    {
        // try to find the bookmark on the given index, and return if we don't have one
        if (mSettings.Bookmarks.Find(b => b.Index == index) is not { } bookmark)
            return;

        // set filters and top down mode of the bookmark
        mSettings.MapFilters = bookmark.Filters;
        // Filters and top-down mode go straight into the settings, while range and center go
        // through the engine, which is handed the settings object.
        mSettings.TopDownModeEnabled = bookmark.TopDownModeEnabled;

        // set the range and center of the display
        DisplayContext.Engine.SetRange(mSettings, bookmark.Range);
        DisplayContext.Engine.SetCenter(mSettings, bookmark.Center);
    }

    /// <summary>
    /// The stored view is disposed when this view model is disposed.
    /// </summary>
    public void SetView(IDisposable view) => mView = view;

    protected virtual void Dispose(bool disposing)
    {
        // A repeated Dispose call stops here, so the view is disposed and Disposed is raised at
        // most once.
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // The view is torn down before the Disposed event fires.
            mView?.Dispose();

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        // Set last; its setter raises PropertyChanged for IsDisposed.
        IsDisposed = true;
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
