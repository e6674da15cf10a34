/*
 * Backs one Stars display tab: it keeps the display's settings and the injected managers and
 * factories, exposes values read from the display context, and passes sign-in, sign-out and
 * activation calls straight to that context. The constructor builds the header text and registers
 * with the EventBus under the settings' event scope. A StarsPositionChanged event rebuilds the
 * header and raises HeaderTextChanged. Bookmarks save center, range and top-down mode under an
 * index in the settings, and recalling one restores them. Dispose unregisters from the bus,
 * disposes the attached view and raises Disposed, all at most once.
 */
using System;
using PropertyChanged;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Configuration;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Consolidation;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

[AddINotifyPropertyChangedInterface]
public partial class StarsDisplayViewModel : IDisplayViewModel, IClipsMouse, IPositionSpecificDisplay,
    IChangesHeaderText
{
    /// <summary>
    /// Stays null until SetView is called; once set, it answers the mouse-clip query and is
    /// disposed together with this model.
    /// </summary>
    private IDisposable? mView;

    private readonly StarsDisplaySettings mSettings;

    public event EventHandler? Disposed;
    public event EventHandler? HeaderTextChanged;

    public StarsDisplayContext DisplayContext { get; }
    public IInputManager InputManager { get; }
    public IDisplayElementFactory DisplayElementFactory { get; }
    public ISystemListFactory SystemListFactory { get; }
    public ICoordinationListManager CoordinationManager { get; }
    public IConsolidationManager ConsolidationManager { get; }
    public IStarsConfigurationManager ConfigurationManager { get; }
    public PrefSets.PrefSet CurrentPrefSet => mSettings.CurrentPrefSet;

    public bool IsDisposed { get; private set; }
    /// <summary>
    /// Only a display whose settings mark it as secondary can be closed.
    /// </summary>
    public bool IsCloseable => mSettings.IsSecondary;

    public bool IsSelected { get; set; }
    public bool FocusOnLoad { get; set; }
    public bool IsConfigurable => true;

    /// <summary>
    /// Asks the view only if it implements IClipsMouse; with no view, or a view that doesn't
    /// implement it, the result is false.
    /// </summary>
    public bool IsMouseClipped => (mView as IClipsMouse)?.IsMouseClipped ?? false;

    public string HeaderText { get; private set; }

    public DisplaySettings BaseSettings => mSettings;

    public string FacilityId => DisplayContext.PhysicalFacility.Id;
    public string PositionId => DisplayContext.Position.Id;
    public bool IsSignedIn => DisplayContext.IsSignedIn;
    public bool IsActive => DisplayContext.IsActive;

    public StarsDisplayViewModel(StarsDisplaySettings displaySettings, StarsDisplayContext displayContext,
        IInputManager inputManager, IDisplayElementFactory displayElementFactory, ISystemListFactory systemListFactory,
        ICoordinationListManager coordinationManager, IConsolidationManager consolidationManager,
        IStarsConfigurationManager configurationManager)
    {
        mSettings = displaySettings;
        DisplayContext = displayContext;
        InputManager = inputManager;
        DisplayElementFactory = displayElementFactory;
        SystemListFactory = systemListFactory;
        CoordinationManager = coordinationManager;
        ConsolidationManager = consolidationManager;
        ConfigurationManager = configurationManager;

        SetHeaderText();
        // Registration uses the settings' event scope, and Dispose removes it with Unregister.
        EventBus.Register(this, mSettings.EventScope);
    }

    /// <summary>
    /// A position change can change the position name shown in the tab, so the whole header is
    /// rebuilt.
    /// </summary>
    public void HandleEvent(StarsPositionChanged e)
    {
        SetHeaderText();
    }

    public void SetBookmark(int index)
    {
        var bookmark = new StarsDisplayBookmark(index, mSettings.Center, mSettings.Range, mSettings.TopDownModeEnabled);
        // Any bookmark already stored at this index is removed first, so saving index 3 twice
        // leaves only the second one.
        mSettings.Bookmarks.RemoveAll(b => b.Index == bookmark.Index);
        mSettings.Bookmarks.Add(bookmark);
    }

    public void RecallBookmark(int index)
    {
        // An index with no saved bookmark makes the recall do nothing.
        var bookmark = mSettings.Bookmarks.Find(b => b.Index == index);
        if (bookmark == null)
        {
            return;
        }

        mSettings.TopDownModeEnabled = bookmark.TopDownModeEnabled;
        // Published after TopDownModeEnabled is restored, so listeners see the recalled mode;
        // center and range are applied afterwards.
        EventBus.Publish(this, SelectedVideoMapsChanged.Instance, mSettings.EventScope);

        DisplayContext.SetCenter(bookmark.Center);
        DisplayContext.SetRange(bookmark.Range);
    }

    /// <summary>
    /// The tab shows the facility and the position this display is on.
    /// </summary>
    private void SetHeaderText()
    {
        // Joins the facility id and the position name with one space.
        HeaderText = $"{DisplayContext.PhysicalFacility.Id} {DisplayContext.Position.Name}";
        // Fires on every call, including the one in the constructor, where no handler can be
        // attached yet.
        HeaderTextChanged?.Invoke(this, EventArgs.Empty);
    }

    public void SetView(IDisposable view)
    {
        mView = view;
    }

    public void SignIn()
    {
        DisplayContext.SignIn();
    }

    public void SignOut()
    {
        DisplayContext.SignOut();
    }

    public void Activate()
    {
        DisplayContext.Activate();
    }

    public void Deactivate()
    {
        DisplayContext.Deactivate();
    }

    #region IDisposable

    protected virtual void Dispose(bool disposing)
    {
        // This guard makes repeated Dispose calls harmless, so Disposed is raised at most once.
        if (IsDisposed)
        {
            return;
        }

        // When disposing is false, only the IsDisposed flag is set and the bus, view and event are
        // left alone.
        if (disposing)
        {
            EventBus.Unregister(this);
            mView?.Dispose();
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        IsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
