using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

/// <summary>
/// Represents a group in the controller list.
/// </summary>
public class ControllerGroupViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Stays true until the constructor has set the initial IsCollapsed, so that loading a stored
    /// collapse state does not write it straight back and save the settings.
    /// </summary>
    private readonly bool mIsInitializing = true;
    private readonly GeneralSettings mGeneralSettings;
    private readonly string mInternalName;

    /// <summary>
    /// Creates a group in the controller list.
    /// </summary>
    /// <param name="generalSettings">The current general settings.</param>
    /// <param name="groupType">The group type.</param>
    /// <param name="facilityId">The facility ID.</param>
    /// <param name="name">The name of the group.</param>
    /// <param name="compactName">The facility's compact name.</param>
    /// <param name="sortOrder">The sort order.</param>
    /// <param name="fontSize">The initial font size.</param>
    /// <param name="compactView">Whether or not the initial view is compact.</param>
    public ControllerGroupViewModel(
        GeneralSettings generalSettings,
        GroupType groupType,
        string facilityId,
        string name,
        string compactName,
        int sortOrder,
        int fontSize,
        bool compactView)
    {
        mGeneralSettings = generalSettings;
        GroupType = groupType;
        FacilityId = facilityId;
        mInternalName = name;
        SortOrder = sortOrder;
        FontSize = fontSize;
        CompactView = compactView;
        CompactName = compactName;
        // Only ATIS and observer groups restore a stored collapse state; every other group type
        // starts expanded.
        IsCollapsed = GroupType switch
        {
            GroupType.Atis => mGeneralSettings.AtisCollapsed,
            GroupType.Observers => mGeneralSettings.ObserverCollapsed,
            _ => false
        };
        // Must come after IsCollapsed is assigned above; clearing the flag earlier would make
        // construction call Save.
        mIsInitializing = false;
        // SortedControllers stays empty until the first change to Controllers.
        Controllers.CollectionChanged += ControllerGroupViewModel_CollectionChanged;
        ToggleCollapsedCommand = new RelayCommand(ToggleCollapsed);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The group type.
    /// </summary>
    public GroupType GroupType { get; }

    /// <summary>
    /// The sorted controllers.
    /// </summary>
    public ObservableCollection<ControllerListEntryViewModel> SortedControllers
    {
        get;
        private set
        {
            if (Equals(field, value)) return;
            field = value;
            // Name includes the entry count while collapsed, so it can change whenever the
            // collection is replaced.
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged();
        }
    } = [];

    /// <summary>
    /// The facility this group corresponds to.
    /// </summary>
    public string FacilityId { get; }

    /// <summary>
    /// The full name of the group.
    /// </summary>
    public string Name => IsCollapsed ? $"{DisplayName} ({SortedControllers.Count})" : DisplayName;

    /// <summary>
    /// The display name of the group.
    /// </summary>
    public string DisplayName => CompactView ? CompactName : mInternalName;

    /// <summary>
    /// The name of the group.
    /// </summary>
    public string InternalName => mInternalName;

    /// <summary>
    /// The sort order.
    /// </summary>
    public int SortOrder { get; }

    /// <summary>
    /// Whether or not to display the Handoff ID.
    /// </summary>
    public bool DisplayHandoffId => GroupType.DisplaysHandoffId();

    public bool IsHidden
    {
        get;
        set => SetProperty(ref field, value);
    }

    public bool IsCollapsed
    {
        get;
        set
        {
            // Toggling changes Name, e.g. a group named "Observers" with three entries shows
            // "Observers (3)" while collapsed.
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Name));
            OnIsCollapsedChanged();
            OnPropertyChanged();
        }
    }

    public int FontSize
    {
        get;
        set => SetProperty(ref field, value);
    }

    public bool CompactView
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            // DisplayName switches between CompactName and the internal name, and Name is built
            // from DisplayName.
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged();
        }
    }

    public string CompactName { get; }


    public IRelayCommand ToggleCollapsedCommand { get; }

    public ObservableCollection<ControllerListEntryViewModel> Controllers { get; } = [];

    /// <summary>
    /// Called when the <see cref="Controllers"/> collection has been changed.
    /// Sorts the collection and updates the ObservableCollection.
    /// </summary>
    private void ControllerGroupViewModel_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Each OrderBy is a stable sort over the previous result, so the last key is the primary
        // one: active entries first, then by SortOrder1, then by SortOrder2. A new collection is
        // built on every change, so bindings receive a fresh instance rather than item events.
        SortedControllers = new ObservableCollection<ControllerListEntryViewModel>(Controllers
            .OrderBy(y => y.SortOrder2)
            .OrderBy(x => x.SortOrder1)
            .OrderByDescending(z => z.IsActive));
    }

    /// <summary>
    /// Called when the IsCollapsed setting is changed (not during initialization).
    /// Updates the general settings and saves them.
    /// </summary>
    private void OnIsCollapsedChanged()
    {
        if (mIsInitializing)
        {
            return;
        }

        // The collapse state of other group types is not persisted and starts expanded again on
        // the next construction.
        switch (GroupType)
        {
            case GroupType.Atis:
                mGeneralSettings.AtisCollapsed = IsCollapsed;
                mGeneralSettings.Save();
                break;
            case GroupType.Observers:
                mGeneralSettings.ObserverCollapsed = IsCollapsed;
                mGeneralSettings.Save();
                break;
        }
    }

    /// <summary>
    /// Called when a user has requested to toggle the collapsed state of this group.
    /// </summary>
    private void ToggleCollapsed()
    {
        IsCollapsed = !IsCollapsed;
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return;
        storage = value;
        OnPropertyChanged(propertyName);
    }
}
