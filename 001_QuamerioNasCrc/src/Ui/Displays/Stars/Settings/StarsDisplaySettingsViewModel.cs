/*
 * Backs the STARS display settings window. A few toggle properties write straight into the shared
 * display settings and, for some of them, publish an event. A cascading facility → area → position
 * picker ends in a position change. The constructor restores the stored facility, area and
 * position in that order, because areas can only be listed once a facility is selected, and
 * positions only once an area is too. The selection handlers clear the lower levels and refill
 * them. ChangePositionCommand is enabled only when a new, different position is fully chosen while
 * not signed in.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

using PropertyChanged;

using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;

public class StarsDisplaySettingsViewModel : IViewCloser, INotifyPropertyChanged
{
    /// <summary>
    /// The early return means DisplaySettingsChanged is published only on a real change. The event
    /// goes to the settings' own EventScope.
    /// </summary>
    public bool DisplayWindsInSsa
    {
        get => mDisplayContext.Settings.DisplayWindsInSsa;
        set
        {
            if (DisplayWindsInSsa == value)
            {
                return;
            }

            mDisplayContext.Settings.DisplayWindsInSsa = value;
            RaiseSettingsChangedEvent();
        }
    }

    /// <summary>
    /// Works like DisplayWindsInSsa, but publishes TopDownModeChanged instead.
    /// </summary>
    public bool TopDownModeEnabled
    {
        get => mDisplayContext.Settings.TopDownModeEnabled;
        set
        {
            if (TopDownModeEnabled == value)
            {
                return;
            }

            mDisplayContext.Settings.TopDownModeEnabled = value;
            RaiseTopDownModeChangedEvent();
        }
    }

    /// <summary>
    /// Stores the value without publishing any event.
    /// </summary>
    public bool DisableMousePanZoom
    {
        get => mDisplayContext.Settings.DisableMousePanZoom;
        set
        {
            if (DisableMousePanZoom == value)
            {
                return;
            }

            mDisplayContext.Settings.DisableMousePanZoom = value;
        }
    }

    private readonly StarsDisplayContext mDisplayContext;
    private readonly ISessionManager mSessionManager;

    public ObservableCollection<FacilityViewModel> Facilities { get; } = [];
    public ObservableCollection<StarsArea> Areas { get; } = [];
    public ObservableCollection<PositionViewModel> Positions { get; } = [];

    /// <summary>
    /// Signing in disables position changes; CanChangePosition checks this first.
    /// </summary>
    public bool PositionChangeEnabled => !mDisplayContext.IsSignedIn;

    public FacilityViewModel? SelectedFacility { get; set; }

    public StarsArea? SelectedArea { get; set; }

    public PositionViewModel? SelectedPosition { get; set; }

    public IRelayCommand HandleFacilitySelectedCommand { get; }

    public IRelayCommand HandleAreaSelectedCommand { get; }

    public IRelayCommand HandlePositionSelectedCommand { get; }

    public IRelayCommand ChangePositionCommand { get; }

    public StarsDisplaySettingsViewModel(StarsDisplayContext displayContext, ISessionManager sessionManager)
    {
        mDisplayContext = displayContext;
        mSessionManager = sessionManager;

        HandleFacilitySelectedCommand = new RelayCommand(HandleFacilitySelected);
        HandleAreaSelectedCommand = new RelayCommand(HandleAreaSelected);
        HandlePositionSelectedCommand = new RelayCommand(HandlePositionSelected);
        // The command's enabled state is not tracked automatically. HandleAreaSelected and
        // HandlePositionSelected call NotifyCanExecuteChanged so the view asks CanChangePosition
        // again.
        ChangePositionCommand = new RelayCommand(ChangePosition, CanChangePosition);

        // if this is a facility with child facilities (i.e. A80's scope) and is secondary, populate the child facilities
        if (mSessionManager.CurrentSession.PrimaryDisplayType.IsRadar() && mDisplayContext.Settings.IsSecondary)
        {
            // The primary facility is prepended to its descendants, and only those valid for STARS
            // are kept. They are sorted by SortOrder, then Id.
            mSessionManager.CurrentSession.PrimaryFacility.GetDescendentFacilities()
                .Prepend(mSessionManager.CurrentSession.PrimaryFacility)
                .Where(f => f.IsValidForDisplayType(DisplayType.Stars))
                .OrderBy(f => f.SortOrder()).ThenBy(f => f.Id)
                .ToList()
                .ForEach(f => Facilities.Add(new FacilityViewModel(f)));
        }
        else
        {
            // not a radar scope, or a primary scope, just add the primary facility
            Facilities.Add(new FacilityViewModel(mSessionManager.CurrentSession.PrimaryFacility));
        }


        // If the stored facility id is not in the list, this stays null, the populate steps below
        // are skipped, and Areas and Positions stay empty.
        SelectedFacility = Facilities.FirstOrDefault(f => f.Facility.Id == mDisplayContext.Settings.FacilityId);

        if (SelectedFacility is not null)
        {
            PopulateAreas();
        }

        SelectedArea = Areas.FirstOrDefault(a => a.Id == mDisplayContext.Settings.AreaId);

        if (SelectedFacility is not null && SelectedArea is not null)
        {
            PopulatePositions();
        }

        // Positions is empty when no area was restored, so this is null in that case.
        SelectedPosition = Positions.FirstOrDefault(p => p.Position.Id == mDisplayContext.Settings.PositionId);
    }

    private void RaiseSettingsChangedEvent()
    {
        EventBus.Publish(this, DisplaySettingsChanged.Instance, mDisplayContext.Settings.EventScope);
    }

    private void RaiseTopDownModeChangedEvent()
    {
        EventBus.Publish(this, TopDownModeChanged.Instance, mDisplayContext.Settings.EventScope);
    }

    /// <summary>
    /// The selections are nulled alongside their lists so no stale area or position outlives the
    /// facility that produced it. When exactly one area remains, it is chosen automatically;
    /// otherwise the stored area is restored, or none if it no longer exists.
    /// </summary>
    private void HandleFacilitySelected()
    {
        if (SelectedFacility is null)
        {
            return;
        }

        // clear out the existing areas and positions
        SelectedArea = null;
        Areas.Clear();
        SelectedPosition = null;
        Positions.Clear();

        PopulateAreas();

        if (Areas.Count == 1)
        {
            // auto-select the only area
            SelectedArea = Areas[0];
        }
        else
        {
            // select the user's last area
            SelectedArea = Areas.FirstOrDefault(a => a.Id == mDisplayContext.Settings.AreaId);
        }
    }

    /// <summary>
    /// Adds to Areas without clearing it, so callers must clear first. It throws if no facility is
    /// selected. It lists only areas that at least one position of the selected facility refers to.
    /// For example, with areas A and B but positions only in A, only A is listed.
    /// </summary>
    private void PopulateAreas()
    {
        ArgumentNullException.ThrowIfNull(SelectedFacility, nameof(SelectedFacility));
        var facility = mSessionManager.CurrentSession.Artcc.GetStarsFacility(SelectedFacility.Facility);

        // no STARS configuration for this facility
        if (facility is null)
        {
            return;
        }

        facility.StarsConfiguration.Areas
            .Where(a => SelectedFacility.Facility.Positions.Any(p => p.StarsConfiguration is not null && p.StarsConfiguration.AreaId == a.Id))
            .ToList()
            .ForEach(a => Areas.Add(a));
    }

    private void HandleAreaSelected()
    {
        if (SelectedFacility is null)
        {
            return;
        }

        if (SelectedArea is null)
        {
            return;
        }

        // clear out the existing positions
        SelectedPosition = null;
        Positions.Clear();

        PopulatePositions();

        if (Positions.Count == 1)
        {
            // auto-select the only position
            SelectedPosition = Positions[0];
        }
        else
        {
            // select the user's last position
            SelectedPosition = Positions.FirstOrDefault(p => p.Position.Id == mDisplayContext.Settings.PositionId);
        }

        ChangePositionCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// The STARS facility lookup serves only as a guard. Positions themselves come from the
    /// selected facility and must match the selected area. A position with no StarsConfiguration
    /// yields null for AreaId and drops out. Ordering by !Starred puts starred positions first
    /// (false sorts before true), then sorts by name.
    /// </summary>
    private void PopulatePositions()
    {
        ArgumentNullException.ThrowIfNull(SelectedFacility, nameof(SelectedFacility));
        ArgumentNullException.ThrowIfNull(SelectedArea, nameof(SelectedArea));

        var facility = mSessionManager.CurrentSession.Artcc.GetStarsFacility(SelectedFacility.Facility);

        // no STARS configuration for this facility
        if (facility is null)
        {
            return;
        }

        foreach (var position in SelectedFacility.Facility.Positions.Where(p => p.StarsConfiguration?.AreaId == SelectedArea.Id)
            .OrderBy(p => !p.Starred).ThenBy(p => p.Name))
        {
            Positions.Add(new PositionViewModel(position));
        }
    }

    private void HandlePositionSelected()
    {
        ChangePositionCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Besides the null checks, this rejects picking the position already stored in settings. The
    /// attribute lets ChangePosition use the three selections without further null checks once this
    /// returns true.
    /// </summary>
    [MemberNotNullWhen(true, nameof(SelectedFacility), nameof(SelectedArea), nameof(SelectedPosition))]
    private bool CanChangePosition()
    {
        return PositionChangeEnabled && SelectedFacility is not null && SelectedArea is not null && SelectedPosition is not null && SelectedPosition.Position.Id != mDisplayContext.Settings.PositionId;
    }

    private void ChangePosition()
    {
        // Checked again here because the command can be executed without the view first asking
        // CanExecute.
        if (!CanChangePosition())
        {
            return;
        }

        mDisplayContext.ChangePosition(SelectedFacility.Facility, SelectedArea, SelectedPosition.Position);
        CloseView?.Invoke();
    }

    /// <summary>
    /// Set by the view; when null, a successful position change simply leaves the window open.
    /// </summary>
    public Action? CloseView { get; set; }

    #region INotifyPropertyChanged Implementation

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion
}
