using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using NuGet.Versioning;
using Quamerio.Nas.Crc.Common.Event;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// View model for managing installed ARTCCs.
/// </summary>
/// <param name="viewSetter">A callback to set the view.</param>
/// <param name="viewCloser">A callback to close the view.</param>
public partial class ManageArtccsViewModel(ViewSetter viewSetter, ViewCloser viewCloser) : ObservableObject
{
    /// <summary>
    /// Gets the initialize command.
    /// </summary>
    [field: AllowNull]
    public IAsyncCommand InitializeCommand => field ??= new AsyncCommand(OnInitialized);

    /// <summary>
    /// Gets a command to handle the view closing event.
    /// </summary>
    [field: AllowNull]
    public IRelayCommand HandleViewClosingCommand => field ??= new RelayCommand<CancelEventArgs>(OnViewClosing);

    /// <summary>
    /// Gets the action command to install an ARTCC.
    /// </summary>
    [field: AllowNull]
    public IAsyncCommand<ArtccStatusViewModel> InstallArtccCommand
        => field ??= new AsyncCommand<ArtccStatusViewModel>(OnInstallArtcc);

    /// <summary>
    /// Gets the action command to uninstall an ARTCC.
    /// </summary>
    [field: AllowNull]
    public IAsyncCommand<ArtccStatusViewModel> UninstallArtccCommand
        => field ??= new AsyncCommand<ArtccStatusViewModel>(OnUninstallArtcc);

    /// <summary>
    /// Gets the action command to cancel an ARTCC install.
    /// </summary>
    [field: AllowNull]
    public IAsyncCommand<ArtccStatusViewModel> CancelInstallCommand
        => field ??= new AsyncCommand<ArtccStatusViewModel>(OnCancelInstall);

    /// <summary>
    /// Gets or sets the sorted ARTCCs.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<ArtccStatusViewModel> sortedArtccs = [];
}
