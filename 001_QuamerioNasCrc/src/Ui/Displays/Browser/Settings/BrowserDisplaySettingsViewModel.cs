using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;

/// <summary>
/// One entry in the zoom picker: a scale factor, where 1.0 is 100%, and the text shown for it. Both
/// are fixed at construction.
/// </summary>
public class ZoomFactorOption : INotifyPropertyChanged
{
    public ZoomFactorOption(double zoomFactor, string label)
    {
        ZoomFactor = zoomFactor;
        Label = label;
    }

    public double ZoomFactor { get; }
    public string Label { get; }

    public event PropertyChangedEventHandler? PropertyChanged;
}

public partial class BrowserDisplaySettingsViewModel : INotifyPropertyChanged, IViewCloser
{
    private readonly BrowserDisplayContext mDisplayContext;
    private readonly ISessionManager mSessionManager;

    public BrowserDisplaySettingsViewModel(BrowserDisplayContext displayContext, ISessionManager sessionManager)
    {
        mDisplayContext = displayContext;
        mSessionManager = sessionManager;

        // Load initial values
        InitialUrl = mDisplayContext.Settings.InitialUrl;
        Label = mDisplayContext.Settings.Label;

        // The session's common URLs are copied once here. Later changes to that list do not appear
        // in this panel.
        foreach (var url in mSessionManager.CurrentSession.Artcc.CommonUrls)
        {
            CommonUrls.Add(url);
        }

        // Configure zoom factors with friendly labels.
        ZoomFactors.Add(new ZoomFactorOption(0.25, "25%"));
        ZoomFactors.Add(new ZoomFactorOption(0.33, "33%"));
        ZoomFactors.Add(new ZoomFactorOption(0.50, "50%"));
        ZoomFactors.Add(new ZoomFactorOption(0.67, "67%"));
        ZoomFactors.Add(new ZoomFactorOption(0.75, "75%"));
        ZoomFactors.Add(new ZoomFactorOption(0.80, "80%"));
        ZoomFactors.Add(new ZoomFactorOption(0.90, "90%"));
        ZoomFactors.Add(new ZoomFactorOption(1.00, "100%"));
        ZoomFactors.Add(new ZoomFactorOption(1.10, "110%"));
        ZoomFactors.Add(new ZoomFactorOption(1.25, "125%"));
        ZoomFactors.Add(new ZoomFactorOption(1.50, "150%"));
        ZoomFactors.Add(new ZoomFactorOption(1.75, "175%"));
        ZoomFactors.Add(new ZoomFactorOption(2.00, "200%"));
        ZoomFactors.Add(new ZoomFactorOption(2.50, "250%"));
        ZoomFactors.Add(new ZoomFactorOption(3.00, "300%"));
        ZoomFactors.Add(new ZoomFactorOption(4.00, "400%"));
        ZoomFactors.Add(new ZoomFactorOption(5.00, "500%"));

        // Matching allows a 0.01 tolerance, so a stored 0.333 still selects "33%". A stored factor
        // not within 0.01 of any option leaves the selection null.
        SelectedZoomFactor = ZoomFactors.FirstOrDefault(z => Math.Abs(z.ZoomFactor - mDisplayContext.Settings.ZoomFactor) < 0.01);

        UseCurrentUrlCommand = new RelayCommand(UseCurrentUrl, IsCurrentUrlAvailable);
        // SaveCommand is assigned after InitialUrl and Label are set above. During those earlier
        // assignments it is still null.
        SaveCommand = new RelayCommand(Save, CanSave);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string InitialUrl
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
            {
                return;
            }

            field = value;
            // CanSave reads InitialUrl, so every change must re-query whether Save is enabled.
            NotifyCanExecuteChanged();
        }
    }

    public string Label
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal))
            {
                return;
            }

            field = value;
            NotifyCanExecuteChanged();
        }
    }

    public ObservableCollection<ZoomFactorOption> ZoomFactors
    {
        get;
        set
        {
            if (Equals(ZoomFactors, value))
            {
                return;
            }

            field = value;
        }
    } = [];

    public ObservableCollection<CommonUrl> CommonUrls { get; } = [];

    public ZoomFactorOption? SelectedZoomFactor
    {
        get;
        set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether URLs should be opened in this browser or delegated to the OS.
    /// </summary>
    public bool OpenUrlsHere
    {
        // The value is read from and written to the display settings directly, so a change applies
        // as soon as it is set.
        get => mDisplayContext.Settings.OpenUrlsHere;
        set
        {
            if (OpenUrlsHere == value)
            {
                return;
            }

            mDisplayContext.Settings.OpenUrlsHere = value;
            OnOpenUrlsHereChanged();
        }
    }

    public Action? CloseView
    {
        get;
        set
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
        }
    }

    public IRelayCommand UseCurrentUrlCommand { get; }
    public IRelayCommand SaveCommand { get; }

    private void NotifyCanExecuteChanged()
    {
        // The null check is needed because the setters run in the constructor before SaveCommand
        // exists.
        SaveCommand?.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Ensures only one browser can claim "Open URLs Here" at a time by clearing the flag everywhere
    /// except on this instance.
    /// </summary>
    private void OnOpenUrlsHereChanged()
    {
        // Turning the flag off only affects this browser. Other browsers are touched only when it
        // is turned on.
        if (!OpenUrlsHere)
        {
            return;
        }

        var mySessionDisplays = mSessionManager.CurrentSession.Profile.DisplayWindowSettings;

        foreach (var displaySettings in mySessionDisplays)
        {
            foreach (var browserSetting in displaySettings.DisplaySettings.OfType<BrowserDisplaySettings>())
            {
                // Every browser in the profile gets a value chosen by Id. This one is set true and
                // all others false, leaving at most one claimant.
                browserSetting.OpenUrlsHere = browserSetting.Id == mDisplayContext.Settings.Id;
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the Save button should be enabled.
    /// </summary>
    private bool CanSave() => IsValidUrl(InitialUrl);

    /// <summary>
    /// A URL is valid when it parses as an absolute Uri. A null URL fails the parse. The parsed result is
    /// discarded; this is a validity check only.
    /// </summary>
    internal static bool IsValidUrl(string? url) =>
        Uri.TryCreate(url, new UriCreationOptions { DangerousDisablePathAndQueryCanonicalization = true}, out _);

    /// <summary>
    /// Copies the browser's current URL into the editable InitialUrl field.
    /// </summary>
    private void UseCurrentUrl()
    {
        // An empty or whitespace current URL leaves the field as it was.
        if (!string.IsNullOrWhiteSpace(mDisplayContext.CurrentUrl))
        {
            InitialUrl = mDisplayContext.CurrentUrl;
        }
    }

    /// <summary>
    /// Gets a value indicating whether "Use Current URL" should be enabled.
    /// </summary>
    private bool IsCurrentUrlAvailable()
    {
        return !string.IsNullOrWhiteSpace(mDisplayContext.CurrentUrl);
    }

    /// <summary>
    /// Writes the edited values to the display settings and tells the open tab which of them
    /// changed.
    /// </summary>
    private void Save()
    {
        var settings = mDisplayContext.Settings;

        if (!string.Equals(settings.InitialUrl, InitialUrl, StringComparison.Ordinal))
        {
            settings.InitialUrl = InitialUrl;
            EventBus.Publish(this, BrowserInitialUrlChanged.Instance, settings.EventScope);
        }

        var label = string.IsNullOrWhiteSpace(Label) ? null : Label;
        if (!string.Equals(settings.Label, label, StringComparison.Ordinal))
        {
            settings.Label = label;
            EventBus.Publish(this, BrowserTabLabelChanged.Instance, settings.EventScope);
        }

        if (SelectedZoomFactor != null && settings.ZoomFactor != SelectedZoomFactor.ZoomFactor)
        {
            settings.ZoomFactor = SelectedZoomFactor.ZoomFactor;
            EventBus.Publish(this, BrowserTabZoomFactorChanged.Instance, settings.EventScope);
        }

        CloseView?.Invoke();
    }
}
