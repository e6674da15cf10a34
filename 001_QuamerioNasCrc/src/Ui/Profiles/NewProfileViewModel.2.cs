using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Commands;
using Quamerio.Nas.Crc.Commands.Messages;
using Quamerio.Nas.Crc.Common.Event;
using Quamerio.Nas.Crc.Data;
using Quamerio.Nas.Crc.Services.Interfaces;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Views.Profiles;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// View model for the new profile dialog.
/// </summary>
public partial class NewProfileViewModel : ObservableObject
{
    /// <summary>
    /// Gets the initialize command.
    /// </summary>
    [field: AllowNull]
    public IAsyncCommand InitializeCommand => field ??= new AsyncCommand(OnInitialized);

    /// <summary>
    /// Gets the command to launch the Manage ARTCCs dialog.
    /// </summary>
    [field: AllowNull]
    public IRelayCommand ShowManageInstalledArtccsDialogCommand
        => field ??= new RelayCommand(OnShowManageInstalledArtccsDialog);

    /// <summary>
    /// Gets the available ARTCCs.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<ArtccSummaryViewModel>? ArtccSummaries { get; private set; }

    /// <summary>
    /// Gets or sets the selected ARTCC summary VM.
    /// </summary>
    [ObservableProperty]
    private ArtccSummaryViewModel? selectedArtccSummary;

    /// <summary>
    /// Gets a command to handle ARTCC being selected.
    /// </summary>
    [field: AllowNull]
    public IAsyncCommand HandleArtccSelectedCommand => field ??= new AsyncCommand(OnArtccSelected, CanSelectArtcc);

    /// <summary>
    /// Gets the available facilities for the selected ARTCC.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<FacilityViewModel>? Facilities { get; private set; }

    /// <summary>
    /// Gets or sets the selected facility.
    /// </summary>
    [ObservableProperty]
    private FacilityViewModel? selectedFacility;

    /// <summary>
    /// Gets a command to handle facility being selected.
    /// </summary>
    [field: AllowNull]
    public IRelayCommand HandleFacilitySelectedCommand => field ??= new RelayCommand(OnFacilitySelected, CanSelectFacility);

    /// <summary>
    /// Gets the available display types.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<DisplayTypeViewModel>? displayTypes;
}
