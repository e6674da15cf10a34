using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// View model for managing installed ARTCCs.
/// </summary>
/// <param name="viewSetter">A callback to set the view.</param>
/// <param name="viewCloser">A callback to close the view.</param>
public partial class ManageArtccsViewModel(IArtccRepository artccRepository, IArtccInstaller artccInstaller,
    IGlobalDialogService dialogService, ViewSetter viewSetter, ViewCloser viewCloser) : ObservableObject
{
    private bool mCloseWhenIdle;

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
    public partial ObservableCollection<ArtccStatusViewModel> SortedArtccs { get; set; } = [];

    private Task OnInitialized()
    {
        SortedArtccs = new ObservableCollection<ArtccStatusViewModel>(artccRepository.GetAllArtccSummaries()
            .OrderBy(s => s.Id)
            .Select(s => new ArtccStatusViewModel(s, artccRepository.IsInstalled(s.Id))));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Closing while installs run cancels them; the view is disabled and closes once they have stopped.
    /// </summary>
    private void OnViewClosing(CancelEventArgs e)
    {
        var installing = SortedArtccs.Where(a => a.IsInstalling).ToList();
        if (installing.Count == 0)
        {
            return;
        }

        e.Cancel = true;
        mCloseWhenIdle = true;
        viewSetter(false);
        installing.ForEach(a => a.CancelInstall());
    }

    private async Task OnInstallArtcc(ArtccStatusViewModel artcc)
    {
        try
        {
            await artcc.Install(artccInstaller);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error installing ARTCC {Id}", artcc.Summary.Id);
            dialogService.ShowMessage("Error", $"Failed to install {artcc.Summary.Id}: {e.Message}", true);
        }

        artcc.Refresh(artccRepository.IsInstalled(artcc.Summary.Id));
        if (mCloseWhenIdle && !SortedArtccs.Any(a => a.IsInstalling))
        {
            viewCloser();
        }
    }

    private Task OnUninstallArtcc(ArtccStatusViewModel artcc)
    {
        if (dialogService.Confirm($"Are you sure you want to uninstall {artcc.Summary.Id}?"))
        {
            artccInstaller.Uninstall(artcc.Summary.Id);
            artcc.Refresh(artccRepository.IsInstalled(artcc.Summary.Id));
        }

        return Task.CompletedTask;
    }

    private Task OnCancelInstall(ArtccStatusViewModel artcc)
    {
        artcc.CancelInstall();
        return Task.CompletedTask;
    }
}

/// <summary>
/// Enables or disables the view.
/// </summary>
public delegate void ViewSetter(bool isEnabled);

public delegate void ViewCloser();
