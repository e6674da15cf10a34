/*
 * Builds the add-display dialog's choices from the current session's ARTCC and, on confirm,
 * creates display settings and passes them either to the owning display window or to the session
 * for a new window. Changing the display type refills facilities, which refills areas, which
 * refills positions. Each handler clears its list and selection, picks a default, enables the list
 * only when there is more than one choice, then calls the next handler, so a change at any level
 * resets everything below it. The chain ends by re-checking AddDisplayCommand, which a successful
 * add follows by closing the view through CloseView.
 */
using System.Collections.ObjectModel;
using PropertyChanged;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// Adds a display of the session's ARTCC, as a tab of the given window or, without one, in a new
/// window. The lists cascade: display type, then facility, then for STARS the area and position.
/// </summary>
[AddINotifyPropertyChangedInterface]
public class AddDisplayViewModel : IViewCloser
{
    /// <summary>
    /// Null when the dialog opens a new window rather than adding a tab.
    /// </summary>
    private readonly DisplayWindowViewModel? mDisplayWindowViewModel;
    private readonly ClientSession mSession;

    public AddDisplayViewModel(DisplayWindowViewModel? displayWindowViewModel, ISessionManager sessionManager)
    {
        mDisplayWindowViewModel = displayWindowViewModel;
        // The session is read once here; the lists and the final add all use this one.
        mSession = sessionManager.CurrentSession;
        Title = displayWindowViewModel == null ? "New Display Window" : "Add Display Tab";

        var facilities = mSession.Artcc.GetAllFacilities();
        // Each facility-bound type is offered only if at least one facility of the ARTCC is valid
        // for it, in this fixed order.
        foreach (var type in new[] { DisplayType.Eram, DisplayType.Stars, DisplayType.Asdex, DisplayType.SaabSaid, DisplayType.TowerCab })
        {
            if (facilities.Exists(f => f.IsValidForDisplayType(type)))
            {
                DisplayTypes.Add(type);
            }
        }

        // Browser needs no facility, so it is always offered, last in the list.
        DisplayTypes.Add(DisplayType.Browser);
        mSession.Artcc.CommonUrls.ForEach(RecentUrls.Add);

        DisplayTypeChangedCommand = new RelayCommand(HandleDisplayTypeChanged);
        FacilityChangedCommand = new RelayCommand(HandleFacilityChanged);
        AreaChangedCommand = new RelayCommand(HandleAreaChanged);
        // A position change only affects whether Add can run. The lambda reads AddDisplayCommand
        // when it runs, after the next line has assigned it.
        PositionChangedCommand = new RelayCommand(() => AddDisplayCommand!.NotifyCanExecuteChanged());
        AddDisplayCommand = new RelayCommand(AddDisplay, CanAddDisplay);
    }

    public string Title { get; }
    public ObservableCollection<DisplayType> DisplayTypes { get; } = [];
    public DisplayType? SelectedDisplayType { get; set; }
    public bool IsWebDisplay => SelectedDisplayType == DisplayType.Browser;
    public bool ShowAreaAndPosition => SelectedDisplayType == DisplayType.Stars;
    public ObservableCollection<Facility> Facilities { get; } = [];
    public Facility? SelectedFacility { get; set; }
    public bool IsFacilityListEnabled { get; private set; }
    public ObservableCollection<StarsArea> Areas { get; } = [];
    public StarsArea? SelectedArea { get; set; }
    public bool IsAreaListEnabled { get; private set; }
    public ObservableCollection<Position> Positions { get; } = [];
    public Position? SelectedPosition { get; set; }
    public bool IsPositionListEnabled { get; private set; }
    public ObservableCollection<CommonUrl> RecentUrls { get; } = [];
    public string Url { get; set; } = "";
    public string TabLabel { get; set; } = "";
    public Action? CloseView { get; set; }

    public IRelayCommand DisplayTypeChangedCommand { get; }
    public IRelayCommand FacilityChangedCommand { get; }
    public IRelayCommand AreaChangedCommand { get; }
    public IRelayCommand PositionChangedCommand { get; }
    public IRelayCommand AddDisplayCommand { get; }

    /// <summary>
    /// PropertyChanged calls On&lt;Name&gt;Changed methods by convention, so each edit of Url
    /// re-checks whether a browser display can be added.
    /// </summary>
    private void OnUrlChanged() => AddDisplayCommand.NotifyCanExecuteChanged();

    private void HandleDisplayTypeChanged()
    {
        Facilities.Clear();
        SelectedFacility = null;
        // With no type or Browser selected, the facility list stays empty and SelectedFacility
        // stays null.
        if (SelectedDisplayType is { } type && type != DisplayType.Browser)
        {
            mSession.Artcc.GetAllFacilities().Where(f => f.IsValidForDisplayType(type))
                .OrderBy(f => f.SortOrder()).ThenBy(f => f.Id).ToList().ForEach(Facilities.Add);
            // Prefers the session's primary facility when it is in the list; otherwise the first
            // entry, or null if the list is empty.
            SelectedFacility = Facilities.FirstOrDefault(f => f.Id == mSession.PrimaryFacility?.Id) ?? Facilities.FirstOrDefault();
        }

        // A single facility is still selected but the list is disabled, as there is nothing to
        // choose.
        IsFacilityListEnabled = Facilities.Count > 1;

        // Cascades so areas and positions are rebuilt for the new facility, or cleared when there
        // is none.
        HandleFacilityChanged();
    }

    private void HandleFacilityChanged()
    {
        Areas.Clear();
        SelectedArea = null;
        // Areas are filled only for STARS, and only when the ARTCC resolves the selected facility
        // to a STARS facility.
        if (SelectedDisplayType == DisplayType.Stars && SelectedFacility != null &&
            mSession.Artcc.GetStarsFacility(SelectedFacility) is { } starsFacility)
        {
            // Only areas holding a position of this facility are offered.
            starsFacility.StarsConfiguration!.Areas
                .Where(a => SelectedFacility.Positions.Exists(p => p.StarsConfiguration?.AreaId == a.Id))
                .ToList().ForEach(Areas.Add);
            // The first offered area is selected by default; none if the facility has no area with
            // a position.
            SelectedArea = Areas.FirstOrDefault();
        }

        IsAreaListEnabled = Areas.Count > 1;

        HandleAreaChanged();
    }

    /// <summary>
    /// Positions already held by a STARS display of the session are left out.
    /// </summary>
    private void HandleAreaChanged()
    {
        Positions.Clear();
        SelectedPosition = null;
        if (SelectedArea != null && SelectedFacility != null)
        {
            // Ids of positions already used by this session's STARS displays, so one position
            // can't be opened twice.
            var usedPositionIds = mSession.GetStarsPositionIds();
            SelectedFacility.Positions
                .Where(p => p.StarsConfiguration?.AreaId == SelectedArea.Id && !usedPositionIds.Contains(p.Id!))
                .OrderBy(p => !p.Starred).ThenBy(p => p.Name).ToList().ForEach(Positions.Add);
            SelectedPosition = Positions.FirstOrDefault();
        }

        IsPositionListEnabled = Positions.Count > 1;
        // Every change at any level of the chain ends here, so the Add button always reflects the
        // new selections.
        AddDisplayCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// STARS needs an area and a position; an area implies a facility, as areas are only filled
    /// with one selected. Browser needs a valid URL, and other types need a facility.
    /// </summary>
    private bool CanAddDisplay() => SelectedDisplayType switch
    {
        null => false,
        DisplayType.Browser => BrowserDisplaySettingsViewModel.IsValidUrl(Url),
        DisplayType.Stars => SelectedArea != null && SelectedPosition != null,
        _ => SelectedFacility != null
    };

    private void AddDisplay()
    {
        // Guards against Execute being called while the command is disabled.
        if (!CanAddDisplay())
        {
            return;
        }

        // For every facility-bound type CanAddDisplay ensured a facility, so the empty fallback
        // only arises for Browser, which doesn't use it.
        var facilityId = SelectedFacility?.Id ?? "";
        DisplaySettings settings = SelectedDisplayType switch
        {
            DisplayType.Eram => new EramDisplaySettings { FacilityId = facilityId },
            DisplayType.Stars => new StarsDisplaySettings
            {
                FacilityId = facilityId,
                AreaId = SelectedArea!.Id,
                PositionId = SelectedPosition!.Id
            },
            DisplayType.Asdex => new AsdexDisplaySettings { FacilityId = facilityId },
            DisplayType.SaabSaid => new SaabSaidDisplaySettings { FacilityId = facilityId },
            DisplayType.TowerCab => new TowerCabDisplaySettings { FacilityId = facilityId },
            _ => new BrowserDisplaySettings
            {
                InitialUrl = Url.Trim(),
                Label = string.IsNullOrWhiteSpace(TabLabel) ? null : TabLabel.Trim()
            }
        };
        // Every display added through this dialog is marked secondary.
        settings.IsSecondary = true;

        // With an owning window the display becomes a tab there; otherwise the session opens a new
        // window for it.
        if (mDisplayWindowViewModel != null)
        {
            mDisplayWindowViewModel.AddDisplay(settings);
        }
        else
        {
            mSession.AddDisplayWindow(settings);
        }

        CloseView?.Invoke();
    }
}
