using CommunityToolkit.Mvvm.ComponentModel;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// View model for an ARTCC status row in the Manage ARTCCs dialog.
/// </summary>
public partial class ArtccStatusViewModel : ObservableObject
{
    /// <summary>
    /// Gets the display label.
    /// </summary>
    [ObservableProperty]
    public partial string Label { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this ARTCC is muted.
    /// </summary>
    [ObservableProperty]
    public partial bool IsMuted { get; private set; }

    /// <summary>
    /// Gets the status text.
    /// </summary>
    [ObservableProperty]
    public partial string? Status { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether the ARTCC is being installed.
    /// </summary>
    [ObservableProperty]
    public partial bool IsInstalling { get; set; }

    /// <summary>
    /// Gets or sets the install message.
    /// </summary>
    [ObservableProperty]
    public partial string? InstallProgress { get; set; }

    /// <summary>
    /// Gets a value indicating whether to show the install button.
    /// </summary>
    [ObservableProperty]
    public partial bool ShowInstallButton { get; private set; }

    /// <summary>
    /// Gets a value indicating whether to show the uninstall button.
    /// </summary>
    [ObservableProperty]
    public partial bool ShowUninstallButton { get; private set; }
}
