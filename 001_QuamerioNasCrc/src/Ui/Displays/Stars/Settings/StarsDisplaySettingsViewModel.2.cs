using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;

/// <summary>
/// View model for STARS display settings.
/// </summary>
public partial class StarsDisplaySettingsViewModel : ObservableObject
{
    /// <summary>
    /// Backing list for Positions. It is created once and never replaced, so views bound to
    /// Positions see every later add or remove.
    /// </summary>
    private readonly ObservableCollection<PositionViewModel> _positions;

    /// <summary>
    /// Initializes a new instance of the <see cref="StarsDisplaySettingsViewModel"/> class.
    /// </summary>
    /// <param name="settings">Global settings.</param>
    public StarsDisplaySettingsViewModel(StarsDisplaySettings settings)
    {
        _positions = new ObservableCollection<PositionViewModel>();

        // Positions exposes the same instance as _positions, not a copy. Changes made through
        // either name appear in the bound list.
        Positions = _positions;
    }

    /// <summary>
    /// Gets the collection of positions available.
    /// </summary>
    public ObservableCollection<PositionViewModel> Positions { get; }

    /// <summary>
    /// Gets or sets the selected position.
    /// </summary>
    [ObservableProperty]
    private PositionViewModel? selectedPosition;

    /// <summary>
    /// Gets a command to handle position selected.
    /// </summary>
    [field: AllowNull]
    public IRelayCommand HandlePositionSelectedCommand => field ??= new RelayCommand(OnPositionSelected, CanSelectPosition);

    /// <summary>
    /// Gets a command to handle area selected.
    /// </summary>
    [field: AllowNull]
    public IRelayCommand HandleAreaSelectedCommand => field ??= new RelayCommand(OnAreaSelected, CanSelectArea);

    /// <summary>
    /// Gets the command to change the position.
    /// </summary>
    [field: AllowNull]
    public IRelayCommand ChangePositionCommand => field ??= new RelayCommand(OnPositionChanged, CanChangePosition);
}
