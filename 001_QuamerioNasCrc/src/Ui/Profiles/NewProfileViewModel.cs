/*
 * Runs a cascading form for creating a profile. Picking an ARTCC loads its full data and lists its
 * facilities, a facility lists the display types it supports, and for STARS an area then lists
 * that area's positions. The ARTCC, facility, display type and area handlers reset the selections
 * and lists below their own level before refilling them, and pick the choice for the user when
 * only one exists. Install and uninstall events from the event bus rebuild the form through
 * Initialize. Creating saves a Profile holding one display window with the chosen settings,
 * publishes ProfileCreated and closes the view.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PropertyChanged;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class NewProfileViewModel : IViewCloser, IDisposable, INotifyPropertyChanged
{
    /// <summary>
    /// Makes Dispose idempotent, so EventBus.Unregister runs at most once.
    /// </summary>
    private bool mIsDisposed;

    /// <summary>
    /// Full ARTCC loaded by HandleArtccSelected. It is used later for STARS facility lookups and
    /// for the profile's ArtccId.
    /// </summary>
    private Artcc? mSelectedArtcc;

    private readonly IArtccRepository mArtccRepository;
    private readonly IProfileRepository mProfileRepository;

    public event PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<ArtccSummaryViewModel> ArtccSummaries { get; } = [];

    public ObservableCollection<FacilityViewModel> Facilities { get; } = [];

    public ObservableCollection<DisplayType> DisplayTypes { get; } = [];

    public ObservableCollection<StarsArea> StarsAreas { get; } = [];

    public ObservableCollection<PositionViewModel> Positions { get; } = [];

    public ArtccSummaryViewModel? SelectedArtccSummary { get; set; }

    public FacilityViewModel? SelectedFacility { get; set; }

    public DisplayType? SelectedDisplayType { get; set; }

    public StarsArea? SelectedStarsArea { get; set; }

    public PositionViewModel? SelectedPosition { get; set; }

    /// <summary>
    /// True only while STARS is the chosen display type. CanCreateProfile uses it to also require
    /// an area and a position.
    /// </summary>
    public bool IsStars { get; set; }

    public bool IsNameFieldEnabled { get; set; }

    /// <summary>
    /// Every change to Name makes CreateProfileCommand re-query CanCreateProfile, so the create
    /// action tracks the typed name.
    /// </summary>
    [OnChangedMethod(nameof(NotifyCanExecuteChanged))]
    public string Name { get; set; } = "";

    /// <summary>
    /// Assigned by the hosting view. It is invoked only after a profile has been saved and is
    /// skipped when unset.
    /// </summary>
    public Action? CloseView { get; set; }

    public IAsyncCommand InitializeCommand { get; }

    public IRelayCommand ShowManageInstalledArtccsDialogCommand { get; }

    public IAsyncCommand HandleArtccSelectedCommand { get; }

    public IRelayCommand HandleFacilitySelectedCommand { get; }

    public IRelayCommand HandleDisplayTypeSelectedCommand { get; }

    public IRelayCommand HandleStarsAreaSelectedCommand { get; }

    public IRelayCommand HandlePositionSelectedCommand { get; }

    public IRelayCommand CreateProfileCommand { get; }

    public NewProfileViewModel(IGlobalDialogService dialogService, IArtccRepository artccRepository, IProfileRepository profileRepository)
    {
        mArtccRepository = artccRepository;
        mProfileRepository = profileRepository;

        InitializeCommand = new AsyncCommand(Initialize);
        ShowManageInstalledArtccsDialogCommand = new RelayCommand(dialogService.ShowManageArtccsDialog);
        HandleArtccSelectedCommand = new AsyncCommand(HandleArtccSelected);
        HandleFacilitySelectedCommand = new RelayCommand(HandleFacilitySelected);
        HandleDisplayTypeSelectedCommand = new RelayCommand(HandleDisplayTypeSelected);
        HandleStarsAreaSelectedCommand = new RelayCommand(HandleStarsAreaSelected);
        HandlePositionSelectedCommand = new RelayCommand(HandlePositionSelected);
        // CreateProfile can run only while CanCreateProfile returns true.
        CreateProfileCommand = new RelayCommand(CreateProfile, CanCreateProfile);

        // Registering routes bus events to the HandleEvent overloads below. Dispose must
        // unregister, or the bus keeps delivering to this instance.
        EventBus.Register(this);
    }

    /// <summary>
    /// Rebuilds the list and then selects the newly installed ARTCC. First throws
    /// InvalidOperationException if no installed summary has the event's ID.
    /// </summary>
    public async void HandleEvent(ArtccInstalled evt)
    {
        await Initialize();
        SelectedArtccSummary = ArtccSummaries.First(s => s.ArtccSummary.Id == evt.ArtccId);
    }

    public async void HandleEvent(ArtccUninstalled a)
    {
        // The ID is captured first because Initialize clears SelectedArtccSummary.
        var selectedId = SelectedArtccSummary?.ArtccSummary.Id;
        await Initialize();
        // Restores the previous selection if it is still installed. If the uninstalled ARTCC was
        // the selected one, FirstOrDefault yields null and nothing stays selected.
        SelectedArtccSummary = ArtccSummaries.FirstOrDefault(s => s.ArtccSummary.Id == selectedId);
    }

    /// <summary>
    /// Puts the whole form back to its empty state, then reloads the installed ARTCC summaries.
    /// </summary>
    private async Task Initialize()
    {
        SelectedArtccSummary = null;
        SelectedFacility = null;
        SelectedDisplayType = null;
        SelectedStarsArea = null;
        SelectedPosition = null;
        IsStars = false;
        Facilities.Clear();
        DisplayTypes.Clear();
        StarsAreas.Clear();
        Positions.Clear();
        IsNameFieldEnabled = false;
        Name = "";

        ArtccSummaries.Clear();
        // Summaries are listed alphabetically by name.
        mArtccRepository.GetInstalledArtccSummaries().OrderBy(s => s.Name).ToList()
            .ForEach(s => ArtccSummaries.Add(new ArtccSummaryViewModel(s)));

        // With exactly one ARTCC installed, it is selected and its facilities are loaded at once,
        // so the user skips that step.
        if (ArtccSummaries.Count == 1)
        {
            SelectedArtccSummary = ArtccSummaries[0];
            await HandleArtccSelected();
        }
    }

    /// <summary>
    /// Loads the full ARTCC asynchronously by the selected summary's ID before rebuilding the
    /// facility list.
    /// </summary>
    private async Task HandleArtccSelected()
    {
        if (SelectedArtccSummary == null)
            return;

        mSelectedArtcc = await mArtccRepository.Load(SelectedArtccSummary.ArtccSummary.Id);

        SelectedFacility = null;
        Facilities.Clear();
        SelectedDisplayType = null;
        DisplayTypes.Clear();
        SelectedStarsArea = null;
        StarsAreas.Clear();
        SelectedPosition = null;
        Positions.Clear();
        IsStars = false;
        IsNameFieldEnabled = false;
        Name = "";

        // Facilities are ordered by SortOrder(), with Id breaking ties, so facilities of equal
        // rank still appear in a stable order.
        mSelectedArtcc.GetAllFacilities().OrderBy(f => f.SortOrder()).ThenBy(f => f.Id)
            .ToList().ForEach(f => Facilities.Add(new FacilityViewModel(f)));

        if (Facilities.Count == 1)
        {
            SelectedFacility = Facilities[0];
        }
    }

    private void HandleFacilitySelected()
    {
        if (SelectedFacility == null)
            return;

        SelectedDisplayType = null;
        DisplayTypes.Clear();
        SelectedStarsArea = null;
        StarsAreas.Clear();
        SelectedPosition = null;
        Positions.Clear();
        IsStars = false;
        IsNameFieldEnabled = false;
        Name = "";

        // Only display types the facility reports as valid are offered. They are listed in check
        // order: Eram, Stars, Asdex, TowerCab.
        if (SelectedFacility.Facility.IsValidForDisplayType(DisplayType.Eram))
            DisplayTypes.Add(DisplayType.Eram);
        if (SelectedFacility.Facility.IsValidForDisplayType(DisplayType.Stars))
            DisplayTypes.Add(DisplayType.Stars);
        if (SelectedFacility.Facility.IsValidForDisplayType(DisplayType.Asdex))
            DisplayTypes.Add(DisplayType.Asdex);
        if (SelectedFacility.Facility.IsValidForDisplayType(DisplayType.TowerCab))
            DisplayTypes.Add(DisplayType.TowerCab);

        if (DisplayTypes.Count == 1)
        {
            SelectedDisplayType = DisplayTypes[0];
        }
    }

    /// <summary>
    /// Needs a display type, a loaded ARTCC and a facility; if any is missing, the method does
    /// nothing.
    /// </summary>
    private void HandleDisplayTypeSelected()
    {
        if (SelectedDisplayType == null)
            return;

        if (mSelectedArtcc == null)
            return;

        if (SelectedFacility == null)
            return;

        SelectedStarsArea = null;
        StarsAreas.Clear();
        SelectedPosition = null;
        Positions.Clear();
        IsStars = false;

        if (SelectedDisplayType == DisplayType.Stars)
        {
            IsStars = true;
            // If the facility has no STARS facility record, the area list stays empty. IsStars
            // remains true, so CanCreateProfile stays false.
            var starsFacility = mSelectedArtcc.GetStarsFacility(SelectedFacility.Facility);
            if (starsFacility == null)
                return;

            Name = "";
            // Only areas used by at least one of the facility's positions are listed. For example,
            // with areas A and B but positions only in A, just A appears and is auto-selected.
            starsFacility.StarsConfiguration.Areas.Where(a =>
                    SelectedFacility.Facility.Positions.Exists(p => p.StarsConfiguration?.AreaId == a.Id)).ToList()
                .ForEach(a => StarsAreas.Add(a));

            if (StarsAreas.Count == 1)
            {
                SelectedStarsArea = StarsAreas[0];
            }

            // For STARS, name entry opens only once a position is chosen.
            IsNameFieldEnabled = SelectedPosition != null;
        }
        else
        {
            // Other display types need no area or position, so the name can be entered right away.
            IsNameFieldEnabled = true;
        }
    }

    /// <summary>
    /// Rebuilds the position list for the chosen STARS area and clears the name, which must be
    /// re-entered.
    /// </summary>
    private void HandleStarsAreaSelected()
    {
        if (SelectedDisplayType == null)
            return;

        if (mSelectedArtcc == null)
            return;

        if (SelectedFacility == null)
            return;

        if (SelectedStarsArea == null)
            return;

        SelectedPosition = null;
        Positions.Clear();
        IsNameFieldEnabled = false;
        Name = "";

        if (SelectedDisplayType == DisplayType.Stars)
        {
            var starsFacility = mSelectedArtcc.GetStarsFacility(SelectedFacility.Facility);
            if (starsFacility == null)
                return;

            // Keeps only the facility's positions whose STARS configuration points at the chosen
            // area. Positions without a STARS configuration never match.
            foreach (var position in SelectedFacility.Facility.Positions.Where(p =>
                         p.StarsConfiguration?.AreaId == SelectedStarsArea.Id))
            {
                Positions.Add(new PositionViewModel(position));
            }

            if (Positions.Count == 1)
            {
                SelectedPosition = Positions[0];
            }
        }
    }

    /// <summary>
    /// Re-evaluated on each position change, so clearing the position locks the name field again.
    /// </summary>
    private void HandlePositionSelected()
    {
        IsNameFieldEnabled = SelectedPosition != null;
    }

    private void NotifyCanExecuteChanged() => CreateProfileCommand.NotifyCanExecuteChanged();

    /// <summary>
    /// Needs a facility and a non-empty name, plus an area and a position when IsStars. For
    /// example, ERAM with a facility and the name "Test" gives true, while STARS with no position
    /// gives false.
    /// </summary>
    private bool CanCreateProfile() => SelectedFacility != null && (!IsStars ||
                                                                    (SelectedStarsArea != null && SelectedPosition != null)) &&
                                       Name.Length > 0;

    private void CreateProfile()
    {
        // Guards against missing selections. Each missing value throws ArgumentNullException
        // instead of producing a partial profile.
        ArgumentNullException.ThrowIfNull(mSelectedArtcc);
        ArgumentNullException.ThrowIfNull(SelectedFacility);
        ArgumentNullException.ThrowIfNull(SelectedDisplayType);
        if (SelectedDisplayType == DisplayType.Stars)
        {
            ArgumentNullException.ThrowIfNull(SelectedStarsArea);
            ArgumentNullException.ThrowIfNull(SelectedPosition);
        }

        var profile = new Profile
        {
            Name = Name,
            ArtccId = mSelectedArtcc.Id
        };

        // Maps the display type to its settings object, each carrying the facility ID. STARS also
        // stores the area and position IDs; the null-forgiving operators rest on the checks just
        // above.
        DisplaySettings settings = SelectedDisplayType switch
        {
            DisplayType.Eram => new EramDisplaySettings
            {
                FacilityId = SelectedFacility.Facility.Id
            },
            DisplayType.Stars => new StarsDisplaySettings
            {
                FacilityId = SelectedFacility.Facility.Id,
                AreaId = SelectedStarsArea!.Id,
                PositionId = SelectedPosition!.Position.Id
            },
            DisplayType.Asdex => new AsdexDisplaySettings
            {
                FacilityId = SelectedFacility.Facility.Id
            },
            DisplayType.SaabSaid => new SaabSaidDisplaySettings
            {
                FacilityId = SelectedFacility.Facility.Id
            },
            DisplayType.TowerCab => new TowerCabDisplaySettings
            {
                FacilityId = SelectedFacility.Facility.Id
            },
            _ => throw new NotImplementedException($"Unsupported display type: {SelectedDisplayType}")
        };

        // The profile gets a single display window that holds these settings and selects them by
        // their Id.
        profile.DisplayWindowSettings.Add(new DisplayWindowSettings());
        profile.DisplayWindowSettings[0].DisplaySettings.Add(settings);
        profile.DisplayWindowSettings[0].SelectedDisplayId = settings.Id;

        Log.Information("Creating profile {ProfileName} with ID {ProfileId}", profile.Name, profile.Id);
        mProfileRepository.Save(profile);

        // Publishing after Save means listeners see a profile that has already been stored.
        EventBus.Publish(this, new ProfileCreated(profile, true));

        CloseView?.Invoke();
    }

    /// <summary>
    /// Standard dispose pattern: the bus is unregistered only on an explicit Dispose, and the flag
    /// is set either way.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
