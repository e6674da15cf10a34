using CommunityToolkit.Mvvm.ComponentModel;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// View model for an ARTCC status row in the Manage ARTCCs dialog.
/// </summary>
public partial class ArtccStatusViewModel : ObservableObject
{
    private CancellationTokenSource? mInstallCancellation;

    public ArtccStatusViewModel(ArtccSummary summary, bool isInstalled)
    {
        Summary = summary;
        Label = $"{summary.Id} - {summary.Name}";
        Refresh(isInstalled);
    }

    public ArtccSummary Summary { get; }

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

    /// <summary>
    /// An installed ARTCC whose data file is older than the server's summary can be installed again.
    /// </summary>
    public void Refresh(bool isInstalled)
    {
        var isOutdated = isInstalled &&
                         File.GetLastWriteTimeUtc(PathProvider.GetArtccDataFilePath(Summary.Id)) < Summary.LastUpdatedAt;
        IsMuted = !isInstalled;
        Status = !isInstalled ? "Not installed" : isOutdated ? "Update available" : "Installed";
        ShowInstallButton = !IsInstalling && (!isInstalled || isOutdated);
        ShowUninstallButton = !IsInstalling && isInstalled && !isOutdated;
    }

    public async Task Install(IArtccInstaller installer)
    {
        mInstallCancellation = new CancellationTokenSource();
        IsInstalling = true;
        ShowInstallButton = false;
        ShowUninstallButton = false;
        try
        {
            await installer.Install(Summary.Id, status => InstallProgress = status, mInstallCancellation.Token);
        }
        finally
        {
            IsInstalling = false;
            InstallProgress = null;
            mInstallCancellation.Dispose();
            mInstallCancellation = null;
        }
    }

    public void CancelInstall() => mInstallCancellation?.Cancel();
}
