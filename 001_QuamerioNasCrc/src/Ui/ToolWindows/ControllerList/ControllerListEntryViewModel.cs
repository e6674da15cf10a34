using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Media;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Commands;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

/// <summary>
/// View model for a controller list entry.
/// </summary>
public class ControllerListEntryViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Creates a controller list entry.
    /// </summary>
    /// <param name="id">Position ID.</param>
    /// <param name="callsign">Callsign.</param>
    /// <param name="sector">Sector.</param>
    /// <param name="frequency">Frequency.</param>
    /// <param name="isActive">Whether the position is currently active.</param>
    /// <param name="isPrimary">Whether the position is the primary position for its sector/frequency.</param>
    /// <param name="isOurPosition">Whether the position is the controller's current position.</param>
    /// <param name="name">The full name of the facility.</param>
    /// <param name="compactName">The compact/display name of the facility.</param>
    /// <param name="primaryHandoffString">The string to display for the position's handoff ID.</param>
    /// <param name="toolTip">The tool tip message.</param>
    /// <param name="sortOrder1">The <see cref="FacilityType"/> of the position.</param>
    /// <param name="sortOrder2">The identifier/callsign of the position's source facility.</param>
    /// <param name="isHidden">Whether the position is hidden.</param>
    public ControllerListEntryViewModel(
        string id,
        string callsign,
        SectorSpec? sector,
        string? frequency,
        bool isActive,
        bool isPrimary,
        bool isOurPosition,
        string name,
        string compactName,
        string primaryHandoffString,
        string toolTip,
        int sortOrder1,
        string sortOrder2,
        bool isHidden)
    {
        Id = id;
        Callsign = callsign;
        Sector = sector;
        Frequency = frequency;
        IsActive = isActive;
        IsPrimary = isPrimary;
        IsOurPosition = isOurPosition;
        Name = name;
        CompactName = compactName;
        PrimaryHandoffString = primaryHandoffString;
        ToolTip = toolTip;
        // SortOrder1 and SortOrder2 are read-only after construction; an entry must be replaced in
        // the group for its sort keys to change.
        SortOrder1 = sortOrder1;
        SortOrder2 = sortOrder2;
        IsHidden = isHidden;
        RequestChatWindowCommand = new RelayCommand<string>(RequestChatWindow);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Position ID.
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Callsign.
    /// </summary>
    public string Callsign { get; }

    /// <summary>
    /// Sector.
    /// </summary>
    public SectorSpec? Sector
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Frequency.
    /// </summary>
    public string? Frequency
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// Whether the position is currently active.
    /// </summary>
    public bool IsActive
    {
        get;
        set
        {
            // Changing this also changes Foreground. The owning group does not reorder because of
            // it; its SortedControllers is rebuilt only when that group's Controllers collection
            // changes.
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Foreground));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Whether the position is the primary position for its sector/frequency.
    /// </summary>
    public bool IsPrimary
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// Whether the position is the controller's current position.
    /// </summary>
    public bool IsOurPosition
    {
        get;
        set
        {
            // Foreground depends on this value as well as on IsActive.
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Foreground));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The full name of the facility.
    /// </summary>
    public string Name
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// The compact/display name of the facility.
    /// </summary>
    public string CompactName
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// The string to display for the position's handoff ID.
    /// </summary>
    public string? PrimaryHandoffString
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// The tool tip message.
    /// </summary>
    public string ToolTip
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// The <see cref="FacilityType"/> of the position.
    /// </summary>
    public int SortOrder1 { get; }

    /// <summary>
    /// The identifier/callsign of the position's source facility.
    /// </summary>
    public string SortOrder2 { get; }

    public bool IsHidden
    {
        get;
        set => SetProperty(ref field, value);
    }

    public IRelayCommand<string> RequestChatWindowCommand { get; }

    /// <summary>
    /// Opens the chat tab for the given callsign.
    /// </summary>
    /// <param name="callsign">The callsign of a controller/user.</param>
    private void RequestChatWindow(string? callsign)
    {
        // An entry for our own position never opens a chat.
        if (IsOurPosition)
            return;

        // Publishes the command parameter, not this entry's Callsign; a null parameter is passed
        // on as it is.
        EventBus.Publish(this, new ChatTabRequested(callsign, true));
    }

    /// <summary>
    /// The foreground colour for the position.
    /// </summary>
    public IBrush Foreground
    {
        get
        {
            // The colour is chosen from the pair IsOurPosition and IsActive, with our own position
            // using its own pair of shades. A new brush is built on every read.
            if (IsOurPosition && IsActive)
            {
                Color.TryParse("#1696B0", out var color);
                return new SolidColorBrush(color);
            }
            if (IsOurPosition && !IsActive)
            {
                Color.TryParse("#0E5C6C", out var color);
                return new SolidColorBrush(color);
            }
            if (!IsOurPosition && IsActive)
            {
                Color.TryParse("LightGray", out var color);
                return new SolidColorBrush(color);
            }
            if (!IsOurPosition && !IsActive)
            {
                Color.TryParse("DimGray", out var color);
                return new SolidColorBrush(color);
            }

            Color.TryParse("DimGray", out var color2);
            return new SolidColorBrush(color2);
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Uses the default equality comparer, so strings compare by value and assigning an equal
    /// string raises no notification.
    /// </summary>
    private void SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return;
        storage = value;
        OnPropertyChanged(propertyName);
    }
}
