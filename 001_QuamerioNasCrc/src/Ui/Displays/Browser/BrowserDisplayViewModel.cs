/*
 * Holds the state a browser tab binds to (header text, current address, zoom, selection) and keeps
 * it in step with a BrowserDisplaySettings object. The constructor seeds these values from the
 * settings and registers with EventBus under the settings' event scope. The HandleEvent overloads
 * re-read the settings after a settings-change event, while the other Handle methods take input
 * from the view. Each property setter raises PropertyChanged only when its value actually differs.
 * Dispose unregisters from the bus, disposes the view given to SetView, then raises Disposed.
 */
using System;
using System.ComponentModel;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser;

public class BrowserDisplayViewModel : IDisplayViewModel, IChangesHeaderText, INotifyPropertyChanged
{
    public event EventHandler? Disposed;

    private bool mIsDisposed;

    public bool IsDisposed
    {
        get => mIsDisposed;
        private set
        {
            if (mIsDisposed == value)
            {
                return;
            }

            mIsDisposed = value;
            OnPropertyChanged(nameof(IsDisposed));
        }
    }

    /// <summary>
    /// Only secondary displays can be closed.
    /// </summary>
    public bool IsCloseable => mSettings.IsSecondary;

    private bool mIsSelected;

    public bool IsSelected
    {
        get => mIsSelected;
        set
        {
            if (mIsSelected == value)
            {
                return;
            }

            mIsSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    private bool mFocusOnLoad;

    public bool FocusOnLoad
    {
        get => mFocusOnLoad;
        set
        {
            if (mFocusOnLoad == value)
            {
                return;
            }

            mFocusOnLoad = value;
            OnPropertyChanged(nameof(FocusOnLoad));
        }
    }

    public bool IsConfigurable => true;

    private string mHeaderText = null!;

    /// <summary>
    /// Shows the configured label, or the document title when the label is blank, falling back to
    /// "Loading..." before any title arrives.
    /// </summary>
    public string HeaderText
    {
        get => mHeaderText;
        private set
        {
            if (string.Equals(mHeaderText, value, StringComparison.Ordinal))
            {
                return;
            }

            mHeaderText = value;
            OnPropertyChanged(nameof(HeaderText));
        }
    }

    public event EventHandler? HeaderTextChanged;

    private readonly BrowserDisplaySettings mSettings;

    public DisplaySettings BaseSettings => mSettings;
    public BrowserDisplayContext DisplayContext { get; }

    private Uri mCurrentUri = null!;

    public Uri CurrentUri
    {
        get => mCurrentUri;
        set
        {
            // Uri overloads == to compare by value, so assigning an equal address raises no change
            // notification.
            if (mCurrentUri == value)
            {
                return;
            }

            mCurrentUri = value;
            OnPropertyChanged(nameof(CurrentUri));
        }
    }

    private double mZoomFactor;

    public double ZoomFactor
    {
        get => mZoomFactor;
        set
        {
            if (mZoomFactor == value)
            {
                return;
            }

            mZoomFactor = value;
            OnPropertyChanged(nameof(ZoomFactor));
        }
    }

    /// <summary>
    /// Last page title reported by the view, kept so that clearing the label can fall back to it.
    /// </summary>
    private string? mDocumentTitle;

    public bool OpenUrlsHere => mSettings.OpenUrlsHere;

    private IDisposable? mView;

    /// <summary>
    ///     Initializes the display model with the given config.
    /// </summary>
    public BrowserDisplayViewModel(BrowserDisplaySettings displaySettings, BrowserDisplayContext displayContext)
    {
        mSettings = displaySettings;
        DisplayContext = displayContext;

        HeaderText = mSettings.Label ?? "Loading...";

        // The Uri constructor throws UriFormatException for a relative or malformed InitialUrl.
        CurrentUri = new Uri(mSettings.InitialUrl);
        ZoomFactor = mSettings.ZoomFactor;

        // This registration is undone in Dispose.
        EventBus.Register(this, mSettings.EventScope);
    }

    public void HandleEvent(BrowserInitialUrlChanged _)
    {
        CurrentUri = new Uri(mSettings.InitialUrl);
    }

    public void HandleEvent(BrowserTabLabelChanged _)
    {
        // Example: label "  " with title "Docs" gives "Docs"; with no title reported yet it gives
        // "Loading...".
        HeaderText = string.IsNullOrWhiteSpace(mSettings.Label) ? mDocumentTitle ?? "Loading..." : mSettings.Label;
        // Unlike PropertyChanged, HeaderTextChanged fires even when the resulting text is
        // unchanged.
        HeaderTextChanged?.Invoke(this, EventArgs.Empty);
    }

    public void HandleEvent(BrowserTabZoomFactorChanged _)
    {
        ZoomFactor = mSettings.ZoomFactor;
    }

    public void HandleDocumentTitleChanged(string? newTitle)
    {
        // The title is stored even when a label hides it, so it is available if the label is later
        // cleared.
        mDocumentTitle = newTitle;

        if (string.IsNullOrWhiteSpace(mSettings.Label))
        {
            HeaderText = newTitle!;
            HeaderTextChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void HandleZoomFactorChangedByUser(double zoomFactor)
    {
        // Rounds to two decimals before storing, e.g. 1.2345 becomes 1.23. Only the settings are
        // written here, not the ZoomFactor property.
        mSettings.ZoomFactor = Math.Round(zoomFactor, 2);
    }

    public void HandleCoreWebView2InitializationCompleted()
    {
        // Re-applies the stored zoom once the web view has finished initializing.
        ZoomFactor = mSettings.ZoomFactor;
    }

    public void SetView(IDisposable view)
    {
        mView = view;
    }

    public void OpenUrl(string url)
    {
        CurrentUri = new Uri(url);
    }

    /// <inheritdoc />
    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls return early, so Disposed is raised at most once.
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            // The view passed to SetView is owned by this model and disposed with it.
            mView?.Dispose();

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        IsDisposed = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #region Interface Implementations

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
