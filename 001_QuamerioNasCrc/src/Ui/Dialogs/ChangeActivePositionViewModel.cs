/*
 * Backs a dialog that lets the user switch the position they hold in one facility to another
 * position in the same facility. The constructor looks up the facility and the current position in
 * the current session. It then fills either a flat list of ERAM positions, or the list of STARS
 * areas plus the positions in the current position's area. Choosing an area through
 * HandleStarsAreaSelectedCommand clears the selection and rebuilds Positions. The change command
 * can run only while a position is selected; it asks the session to make the switch and then
 * invokes CloseView.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Formatting;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public class ChangeActivePositionViewModel : INotifyPropertyChanged, IViewCloser
{
    private readonly ISessionManager mSessionManager;
    private readonly Facility mFacility;
    private readonly Position mCurrentPosition;

    private bool mIsStars;
    private StarsArea? mSelectedStarsArea;
    private PositionViewModel? mSelectedPosition;
    /// <summary>
    /// Set from outside through CloseView and invoked only after the session has finished the
    /// change.
    /// </summary>
    private Action? mCloseView;

    public event PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<StarsArea> StarsAreas { get; } = [];
    public ObservableCollection<PositionViewModel> Positions { get; } = [];

    public bool IsStars
    {
        get => mIsStars;
        set
        {
            if (mIsStars == value)
            {
                return;
            }

            mIsStars = value;
            OnPropertyChanged();
        }
    }

    public StarsArea? SelectedStarsArea
    {
        get => mSelectedStarsArea;
        set
        {
            if (Equals(mSelectedStarsArea, value))
            {
                return;
            }

            mSelectedStarsArea = value;
            OnPropertyChanged();
        }
    }

    public string CurrentPositionLabel { get; }
    public PositionViewModel? SelectedPosition
    {
        get => mSelectedPosition;
        set
        {
            if (Equals(mSelectedPosition, value))
            {
                return;
            }

            mSelectedPosition = value;
            OnPropertyChanged();
        }
    }

    public Action? CloseView
    {
        get => mCloseView;
        set
        {
            if (Equals(mCloseView, value))
            {
                return;
            }

            mCloseView = value;
            OnPropertyChanged();
        }
    }

    public IRelayCommand HandleStarsAreaSelectedCommand { get; }
    public IRelayCommand HandlePositionSelectedCommand { get; }
    public IAsyncCommand ChangeActivePositionCommand { get; }

    /// <summary>
    /// First throws if currentPositionId matches none of the facility's positions. If the position
    /// has neither an ERAM nor a STARS configuration, both lists stay empty and IsStars stays
    /// false.
    /// </summary>
    public ChangeActivePositionViewModel(ISessionManager sessionManager, string facilityId, string currentPositionId)
    {
        mSessionManager = sessionManager;
        mFacility = mSessionManager.CurrentSession.Artcc.FindFacility(facilityId);
        mCurrentPosition = mFacility.Positions.First(p => p.Id == currentPositionId);

        // Combines the name and the formatted frequency into one label, shown as "Name -
        // frequency".
        CurrentPositionLabel = $"{mCurrentPosition.Name} - {FrequencyFormatter.Format(mCurrentPosition.Frequency)}";

        HandleStarsAreaSelectedCommand = new RelayCommand(HandleStarsAreaSelected);
        HandlePositionSelectedCommand = new RelayCommand(HandlePositionSelected);
        // The predicate is only re-read when RaiseCanExecuteChanged runs, so the selection
        // handlers call it after each change.
        ChangeActivePositionCommand = new AsyncCommand(ChangeActivePosition, () => SelectedPosition != null);

        // ERAM is checked first, so a position that has both configurations is treated as ERAM.
        if (mCurrentPosition.EramConfiguration != null)
        {
            IsStars = false;
            PopulateEramPositions();
        }
        else if (mCurrentPosition.StarsConfiguration != null)
        {
            IsStars = true;
            PopulateStarsAreas();
            // Pre-selects the current position's area. If no listed area has that id, nothing is
            // selected and Positions stays empty.
            SelectedStarsArea = StarsAreas.FirstOrDefault(a => a.Id == mCurrentPosition.StarsConfiguration.AreaId);
            if (SelectedStarsArea != null)
            {
                PopulateStarsPositions();
            }
        }
    }

    /// <summary>
    /// Lists every other position in the facility. OrderBy(!Starred) puts starred positions first
    /// because false sorts before true, and ThenBy orders by name within each group.
    /// </summary>
    private void PopulateEramPositions()
    {
        foreach (var position in mFacility.Positions
                     .Where(p => p.Id != mCurrentPosition.Id)
                     .OrderBy(p => !p.Starred)
                     .ThenBy(p => p.Name))
        {
            Positions.Add(new PositionViewModel(position));
        }
    }

    private void PopulateStarsAreas()
    {
        // Clearing before the null check leaves no stale areas when the facility has no STARS
        // configuration.
        StarsAreas.Clear();

        if (mFacility.StarsConfiguration == null)
        {
            return;
        }

        // Keeps only the areas that at least one facility position points to, so the area list has
        // no empty entries.
        mFacility.StarsConfiguration.Areas
            .Where(a => mFacility.Positions.Exists(p => p.StarsConfiguration != null && p.StarsConfiguration.AreaId == a.Id))
            .ToList()
            .ForEach(StarsAreas.Add);
    }

    private void PopulateStarsPositions()
    {
        Positions.Clear();

        if (SelectedStarsArea == null)
        {
            return;
        }

        // Positions whose ids the session returns here are left out, along with any callsign not
        // ending in _APP or _DEP.
        var existingStarsPositionIds = mSessionManager.CurrentSession.GetStarsPositionIds();

        foreach (var position in mFacility.Positions
                     .Where(p => p.StarsConfiguration != null && p.StarsConfiguration.AreaId == SelectedStarsArea.Id)
                     .Where(p => !existingStarsPositionIds.Contains(p.Id))
                     .Where(p => p.Callsign.EndsWith("_APP") || p.Callsign.EndsWith("_DEP"))
                     .OrderBy(p => !p.Starred)
                     .ThenBy(p => p.Name))
        {
            Positions.Add(new PositionViewModel(position));
        }
        
        // A lone candidate is selected automatically, so the user does not have to pick it.
        if (Positions.Count == 1)
        {
            SelectedPosition = Positions[0];
        }
    }

    /// <summary>
    /// Area changes are ignored in ERAM mode and when the selection has been cleared.
    /// </summary>
    private void HandleStarsAreaSelected()
    {
        if (!IsStars)
        {
            return;
        }

        if (SelectedStarsArea == null)
        {
            return;
        }

        // Clearing first stops a position from the previous area from staying selected.
        // PopulateStarsPositions may select again if it finds exactly one candidate.
        SelectedPosition = null;
        PopulateStarsPositions();
        AsyncCommandBase.RaiseCanExecuteChanged();
    }

    private void HandlePositionSelected()
    {
        AsyncCommandBase.RaiseCanExecuteChanged();
    }

    private async Task ChangeActivePosition()
    {
        // The command's predicate should already block this case; the guard throws if the method
        // is run directly with nothing selected.
        ArgumentNullException.ThrowIfNull(SelectedPosition);

        await mSessionManager.CurrentSession.ChangeActivePosition(mFacility.Id, mCurrentPosition, SelectedPosition.Position);

        // Runs only after the awaited change returns, so if the change throws, the dialog stays
        // open.
        CloseView?.Invoke();
    }

    /// <summary>
    /// CallerMemberName fills in the name of the calling property setter.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
