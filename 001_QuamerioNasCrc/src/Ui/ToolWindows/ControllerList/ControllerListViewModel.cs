/*
 * Builds the Controllers tool window's list of open positions from open-position events, grouping
 * them by facility or by category. Each received position is assigned a group from its callsign
 * suffix and facility, turned into a fresh entry view model, and added to or replaced in that
 * group. Deleting removes the entry and drops any group left empty. Every change to Groups
 * rebuilds SortedGroups as a new collection. Secondary positions on a sector are hidden when
 * inactive or when the repository reports the sector active as primary, and a group is hidden when
 * all its entries are.
 */
using System.Collections.ObjectModel;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.OpenPositions;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Formatting;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

public class ControllerListViewModel : ToolWindowViewModel, IDisposable
{
    /// <summary>
    /// Replaced wholesale on each resort rather than edited, so the view sees one property change
    /// per rebuild.
    /// </summary>
    private ObservableCollection<ControllerGroupViewModel> mSortedGroups = [];

    public override double MinWidth => 105;
    public override bool IsMaximizable => false;
    public override string Title => "Controllers";

    public ObservableCollection<ControllerGroupViewModel> Groups { get; } = [];

    public ObservableCollection<ControllerGroupViewModel> SortedGroups
    {
        get => mSortedGroups;
        private set
        {
            if (Equals(SortedGroups, value))
            {
                return;
            }

            mSortedGroups = value;
            OnPropertyChanged(nameof(SortedGroups));
        }
    }

    /// <summary>
    /// Whitelist of suffixes; a position whose suffix is not listed is ignored entirely and never
    /// appears in any group.
    /// </summary>
    private static readonly string[] sValidCallsignSuffixes = ["RMP", "DEL", "GND", "TWR", "ATIS", "APP", "DEP", "CTR", "FSS", "TMU", "OBS", "SUP", "RDO", "FIS", "FMP", "AFIS"];
    private static readonly string[] sObserverCallsignSuffixes = ["OBS", "SUP"];
    private bool mIsDisposed;

    private readonly IOpenPositionRepository mOpenPositionRepository;

    private Profile Profile => mSessionManager.CurrentSession.Profile;

    public ControllerListViewModel(
        ISessionManager sessionManager,
        GeneralSettings generalSettings,
        IGlobalDialogService globalDialogService,
        IClientSessionDialogService clientSessionDialogService,
        INetworkClient networkClient,
        ICommandBus commandBus,
        IProfileRepository profileRepository,
        ILayoutManager layoutManager,
        IOpenPositionRepository openPositionRepository) : base(sessionManager, generalSettings, globalDialogService, clientSessionDialogService, commandBus, networkClient, profileRepository, layoutManager)
    {
        mOpenPositionRepository = openPositionRepository;
        Groups.CollectionChanged += OnGroupsCollectionChanged;
    }

    private void OnGroupsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // The second OrderBy is stable, so groups end up ordered by SortOrder with Name breaking
        // ties. Only adds and removes of groups trigger this, not changes to entries inside a
        // group.
        SortedGroups = new(Groups.OrderBy(y => y.Name).OrderBy(x => x.SortOrder));
    }

    public void HandleEvent(OpenPositionReceived evt)
    {
        // The third part of the split callsign is taken as the suffix.
        string callsignSuffix = evt.OpenPosition.Callsign.GetPrefixInfixSuffix().Item3;

        if (!sValidCallsignSuffixes.Contains(callsignSuffix))
        {
            return;
        }

        // Check order matters: ATIS wins even when a facility is set, OBS and SUP come next, and
        // only then does a FacilityId make a Normal group. Normal sort order is the numeric
        // position type, while Other, ATIS and Observers use 4, 5 and 6.
        GroupType groupType;
        int sortOrder;
        if (callsignSuffix == "ATIS")
        {
            groupType = GroupType.Atis;
            sortOrder = 5;
        }
        else if (sObserverCallsignSuffixes.Contains(callsignSuffix))
        {
            groupType = GroupType.Observers;
            sortOrder = 6;
        }
        else if (evt.OpenPosition.FacilityId != null)
        {
            groupType = GroupType.Normal;
            sortOrder = (int)evt.OpenPosition.Type;
        }
        else
        {
            groupType = GroupType.Other;
            sortOrder = 4;
        }

        // Groups are matched on this name, so each Normal facility gets its own "ID - Name" group,
        // while every other category shares one group named after its type.
        string groupName = groupType == GroupType.Normal ? evt.OpenPosition.FacilityId + " - " + evt.OpenPosition.FacilityName : groupType.Name();
        // Falls back to the type name when a Normal group's FacilityId is blank but not null.
        string shortGroupName = groupType == GroupType.Normal && !string.IsNullOrWhiteSpace(evt.OpenPosition.FacilityId) ? evt.OpenPosition.FacilityId : groupType.Name();

        ControllerGroupViewModel controllerGroupViewModel = Groups.FirstOrDefault(g => g.InternalName == groupName);

        if (controllerGroupViewModel == null)
        {
            // New groups take the current font size and compact view so they match existing
            // groups, and adding one triggers a resort.
            controllerGroupViewModel = new(mGeneralSettings, groupType, evt.OpenPosition.FacilityId, groupName, shortGroupName, sortOrder, mGeneralSettings.ControllerListFontSize, Profile.ControllerListSettings.CompactView);
            Groups.Add(controllerGroupViewModel);
        }

        AddOrUpdateEntry(controllerGroupViewModel, evt.OpenPosition);
    }

    public void HandleEvent(OpenPositionDeleted evt)
    {
        // The delete event carries only an Id, so the group is found by searching entries instead
        // of recomputing the group name.
        ControllerGroupViewModel group = Groups
            .FirstOrDefault(g => g.Controllers.Any(c => c.Id == evt.Id));

        if (group == null)
        {
            return;
        }

        int index = group.Controllers.ToList().FindIndex(c => c.Id == evt.Id);

        if (index >= 0)
        {
            ControllerListEntryViewModel entry = group.Controllers[index];

            group.Controllers.RemoveAt(index);

            // Removing the emptied group also rebuilds SortedGroups.
            if (group.Controllers.Count == 0)
            {
                Groups.Remove(group);
            }

            // Other entries on the same sector may need to be shown or hidden again once this one
            // is gone.
            if (entry.Sector != null)
            {
                HideOrUnhideMatchingEntries(entry.Sector);
            }
        }
    }

    public void HandleEvent(ControllerListSettingsChanged evt)
    {
        foreach (ControllerGroupViewModel group in Groups)
        {
            // Existing groups are updated here, and groups created later read the same settings in
            // their constructor.
            group.FontSize = mGeneralSettings.ControllerListFontSize;
            group.CompactView = Profile.ControllerListSettings.CompactView;
        }
    }

    private void AddOrUpdateEntry(ControllerGroupViewModel group, OpenPositionDto openPosition)
    {
        int index = group.Controllers.ToList().FindIndex(c => c.Id == openPosition.Id);

        // A fresh entry replaces the old object at the same index, so the entry keeps its place
        // within the group.
        ControllerListEntryViewModel entry = CreateEntry(openPosition);

        if (index >= 0)
        {
            group.Controllers[index] = entry;
        }
        else
        {
            group.Controllers.Add(entry);
        }

        if (entry.Sector != null)
        {
            HideOrUnhideMatchingEntries(entry.Sector);
        }
    }

    private void HideOrUnhideMatchingEntries(SectorSpec sector)
    {
        foreach (ControllerGroupViewModel group in Groups)
        {
            foreach (ControllerListEntryViewModel entry in group.Controllers)
            {
                if (entry.Sector == sector)
                {
                    // A primary entry is never hidden. A secondary one is hidden when inactive or
                    // when the sector is active as primary, the same rule CreateEntry uses for new
                    // entries.
                    entry.IsHidden = !entry.IsPrimary && (!entry.IsActive || mOpenPositionRepository.IsActiveAsPrimary(sector));
                }
            }

            // Recomputed for every group, since entries of one sector can sit in several groups.
            group.IsHidden = group.Controllers.All(c => c.IsHidden);
        }
    }

    private ControllerListEntryViewModel CreateEntry(OpenPositionDto openPosition)
    {
        string? formattedFrequency;

        // No role or no frequency shows nothing, an inactive position shows dashes, and only an
        // active one shows the formatted frequency.
        if (openPosition.Role == PositionRole.None)
        {
            formattedFrequency = null;
        }
        else if (!openPosition.Frequency.HasValue)
        {
            formattedFrequency = null;
        }
        else if (!openPosition.IsActive)
        {
            formattedFrequency = "---.---";
        }
        else
        {
            formattedFrequency = FrequencyFormatter.Format(openPosition.Frequency.Value);
        }

        string callsignCode, atcName;
        // Without a facility the name comes first, otherwise the handoff string leads. The ATIS
        // branch below overrides this label.
        string radarLabel = openPosition.FacilityId == null
            ? openPosition.Name + " " + openPosition.PrimaryHandoffString
            : openPosition.PrimaryHandoffString + " " + openPosition.Name;

        if (openPosition.Callsign.EndsWith("_ATIS"))
        {
            atcName = openPosition.FacilityId + " " + openPosition.Name;
            // An "A" or "D" infix appends "-A" or "-D" to the facility id. Any other infix uses
            // the bare facility id, or "???" when there is none.
            callsignCode = openPosition.Callsign.GetPrefixInfixSuffix().Item2 switch { "A" => openPosition.FacilityId + "-A", "D" => openPosition.FacilityId + "-D", _ => openPosition.FacilityId ?? "???" };
            radarLabel = atcName;
        }
        else if (openPosition.Role == PositionRole.None)
        {
            // Positions without a role prefix the facility id when present, and reuse that text as
            // their callsign code.
            atcName = string.IsNullOrEmpty(openPosition.FacilityId) ? openPosition.Name : openPosition.FacilityId + " " + openPosition.Name;
            callsignCode = atcName;
        }
        else if (openPosition.Role == PositionRole.FlightServiceStation)
        {
            atcName = "(S) " + openPosition.Name;
            callsignCode = "";
        }
        else if (openPosition.Role == PositionRole.ServiceProvider)
        {
            atcName = "(I) " + openPosition.Name;
            callsignCode = "";
        }
        else
        {
            atcName = openPosition.Name;
            callsignCode = "";
        }

        // A sector exists only when both the radar facility and sector ids are set. Entries
        // without one are never hidden.
        SectorSpec? sector = openPosition.RadarFacilityId != null && openPosition.SectorId != null ? new(openPosition.RadarFacilityId, openPosition.Subset, openPosition.SectorId) : null;

        bool isHidden = sector != null && !openPosition.IsPrimary && (!openPosition.IsActive || mOpenPositionRepository.IsActiveAsPrimary(sector));

        // Among the positional arguments are a flag that is true when the callsign is the
        // session's own, and an int that is 1 for positions with no role and 0 otherwise.
        return new ControllerListEntryViewModel(
            openPosition.Id,
            openPosition.Callsign,
            sector,
            formattedFrequency,
            openPosition.IsActive,
            openPosition.IsPrimary,
            openPosition.Callsign == Session.Callsign,
            atcName,
            callsignCode,
            openPosition.PrimaryHandoffString,
            openPosition.Callsign + " - " + openPosition.RealName,
            openPosition.Role == PositionRole.None ? 1 : 0,
            radarLabel,
            isHidden);
    }

    /// <summary>
    /// The flag makes repeated calls harmless, so the event bus unregistration runs at most once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    /// <summary>
    /// `new` hides the base Dispose, so which Dispose runs depends on the static type of the
    /// reference it is called through.
    /// </summary>
    public new void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
