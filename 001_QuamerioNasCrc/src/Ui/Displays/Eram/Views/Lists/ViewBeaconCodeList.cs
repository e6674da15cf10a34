/*
 * Builds the CODE list of beacon codes and redraws it only when its inputs change. On each render,
 * NeedsUpdate gathers the profile's selected codes plus codes from flight plans tied to our ERAM
 * sector and compares them with the cached ViewState. The scroll manager separately reports scroll
 * changes, and either kind of change triggers PopulateList. PopulateList sorts the entries, skips
 * those scrolled off the top and lays the rest into columns of Text nodes, which also serve as
 * mouse targets.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Padding = Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes.Padding;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class ViewBeaconCodeList : ViewListBase {
    private readonly ITrackRepository mTrackRepository;
    private readonly ISessionManager mSessionManager;
    private readonly IFlightPlanRepository mFlightPlanRepository;

    /// <summary>
    /// Text nodes of the entries currently shown, kept separately so GetMouseEventNodes can expose
    /// them; cleared and refilled together with mEntriesWrapper.
    /// </summary>
    private readonly List<Text> mEntries = [];
    private readonly Row mEntriesWrapper;
    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly PageScrollManager mScrollManager;

    /// <summary>
    /// Last computed list contents and layout settings; null until the first NeedsUpdate, which
    /// sets it whenever it is null.
    /// </summary>
    private ViewState? mViewState;

    /// <summary>
    /// A Lines setting of 21 makes PopulateList use a single unbroken column, and the flag is also
    /// passed to the scroll manager.
    /// </summary>
    private bool IsMaxLines => ViewSettings.Lines == 21;
    private Profile Profile => mSessionManager.CurrentSession.Profile;

    /// <summary>
    /// Capacity of one page, e.g. the default 11 lines by 5 columns gives 55 codes.
    /// </summary>
    private int MaxDisplayedEntries => ViewSettings.Lines * ViewSettings.Columns;

    protected override BeaconCodeViewSettings ViewSettings => DisplaySettings.BeaconCodeViewSettings;
    protected override bool HasContent => mEntriesWrapper.Children.Count != 0;

    public ViewBeaconCodeList(
        EramDisplayContext displayContext, ISoundManager soundManager,
        ITrackRepository trackRepository, ISessionManager sessionManager, IFlightPlanRepository flightPlanRepository,
        IStyleManager styleManager, IAutoRepeatManager autoRepeatManager
    ) : base(
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueBeaconCodeView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentBeaconCodeView,
        PickPrecedenceManager.PickPrecedence.OpaqueBeaconCodeView,
        PickPrecedenceManager.PickPrecedence.SemiTransparentBeaconCodeView,
        styleManager.BeaconCodeViewMenuTitleSuppressionPickAreaOpaque,
        styleManager.BeaconCodeViewMenuTitleSuppressionPickAreaTransparent,
        styleManager.BeaconCodeViewBorder, styleManager.MoveFrameOutline, displayContext, soundManager, styleManager,
        MenuType.BeaconCodeView
    ) {
        mScrollManager = new PageScrollManager(EventScope);
        mTrackRepository = trackRepository;
        mSessionManager = sessionManager;
        mFlightPlanRepository = flightPlanRepository;

        SetTitle("CODE");

        var content = new Row();
        mEntriesWrapper = new Row {
            Padding = new Padding(0.5, 0.5, 0.5, 0.5, mStyles.BeaconCodeViewBodyEntry)
        };
        content.Children.Add(mEntriesWrapper);

        mScrollPickAreas = new ScrollPickAreas(
            mStyles.BeaconCodeViewScrollBarsDeemphasized, mStyles.BeaconCodeViewScrollBarsEmphasized,
            mStyles.BeaconCodeViewCursorSelectionEmphasis, mScrollManager, autoRepeatManager
        );
        content.Children.Add(mScrollPickAreas);

        mListContents.Children.Add(content);
    }

    public override void Render() {
        if (!IsVisible) return;

        var contentUpdate = NeedsUpdate();
        // The compound |= does not short-circuit, so the scroll manager is queried on every render
        // even when the contents already changed; mViewState is non-null here because NeedsUpdate
        // sets it when it is null.
        contentUpdate |= mScrollManager.QueryScrollStateChanged(
            mViewState!.Entries.Count, MaxDisplayedEntries, IsMaxLines
        );

        if (contentUpdate) PopulateList();

        base.Render();
    }

    private bool NeedsUpdate() {
        // ToList makes a new list, so flight-plan codes can be appended without changing the
        // profile's collection.
        var codes = Profile.SelectedBeaconCodes.ToList();

        var ourSector = mSessionManager.GetEramSector();

        if (ourSector is not null) {
            // Aircraft ids of tracks whose owner matches our sector, used to include flight plans
            // for those aircraft even when another sector assigned the code.
            List<string> ourTrackAircraftIds = mTrackRepository.GetAll()
                .Where(t => t.Owner.Matches(ourSector))
                .Select(t => t.AircraftId)
                .ToList();

            // A flight plan contributes its code if it has one and either our sector assigned it
            // or its aircraft is on one of our tracks; Except drops codes already selected in the
            // profile and also removes duplicates among the flight-plan codes.
            codes.AddRange(mFlightPlanRepository.GetAll()
                .Where(fp =>  fp.AssignedBeaconCode is not null
                    && (fp.BeaconCodeAssignedBy == ourSector || ourTrackAircraftIds.Contains(fp.AircraftId)))
                .Select(fp => fp.AssignedBeaconCode!.Value)
                .Except(Profile.SelectedBeaconCodes));
        }

        // An entry is manual when its code is among the profile's selected codes; the layout
        // settings are captured as well, so a settings change also forces a rebuild.
        var newViewState = new ViewState(
            codes.Select(c => new EntrySpec(c, Profile.SelectedBeaconCodes.Contains(c))).ToList(),
            ViewSettings.Lines, ViewSettings.Columns, ViewSettings.ManuallySort
        );

        // The comparison uses the custom Equals below, so an unchanged list keeps the cached state
        // and skips PopulateList.
        if (mViewState is null ||!mViewState.Equals(newViewState))
        {
            mViewState = newViewState;
            return true;
        }

        return false;
    }

    private void PopulateList() {
        mEntries.Clear();
        mEntriesWrapper.Children.Clear();

        if (mViewState is null) return;

        Column column = new();
        int columnsAdded = 0;
        int rowsAdded = 0;
        // With manual sorting, selected codes come first (false orders before true) and each group
        // is ascending; otherwise all codes ascend. Skipping TopLine entries shows the scrolled
        // page.
        foreach (var (code, isManual) in (ViewSettings.ManuallySort ?
                mViewState.Entries.OrderBy(c => !c.IsManual).ThenBy(c => c.Code) :
                mViewState.Entries.OrderBy(c => c.Code)
            ).Skip(mScrollManager.TopLine)) {
            var text = BuildText(code, isManual);
            mEntries.Add(text);
            column.Children.Add(text);

            rowsAdded++;

            // At the maximum line count no column breaks or column limit apply, so every remaining
            // entry lands in one column.
            if (!IsMaxLines) {
                // Example with 11 lines: the 11th entry closes the column and resets the row
                // count; columns after the first get their own padding.
                if (rowsAdded >= ViewSettings.Lines) {
                    rowsAdded = 0;
                    columnsAdded++;

                    mEntriesWrapper.Children.Add(column);
                    column = new Column {
                        Padding = new Padding(0.0, 0.0, 0.0, 1.0, mStyles.BeaconCodeViewBodyEntry)
                    };
                }

                // Stops after Columns full columns, e.g. 5 columns of 11 show at most 55 codes;
                // the fresh empty column is then skipped below.
                if (columnsAdded >= ViewSettings.Columns) break;
            }
        }

        // Adds a partly filled last column, or the only column when IsMaxLines is set.
        if (column.Children.Count != 0) mEntriesWrapper.Children.Add(column);
    }

    private Text BuildText(int code, bool isManual) {
        return new Text(
            new EramTextFragment(
                FormatCodeString(code, isManual), mStyles.BeaconCodeViewBodyEntry,
                selectionEmphasisStyle: mStyles.BeaconCodeViewBodyEntryWithEmphasis
            )
        ) {
            // Non-manual entries get a margin of 1 where manual ones get 0.
            CircumscriptionCursorEmphasisStyle = mStyles.BeaconCodeViewCursorSelectionEmphasis,
            Margin = new Margin(0.0, isManual ? 0 : 1, 0.0, 0.0, mStyles.BeaconCodeViewBodyEntry)
        };
    }

    private static string FormatCodeString(int code, bool isManual) {
        // Pads to four digits and marks manual codes with a trailing dot, e.g. manual code 7
        // becomes "0007.".
        return $"{code:0000}{(isManual ? '.' : "")}";
    }

    protected override List<Node> GetMouseEventNodes() {
        // Scroll pick areas come first, then each shown entry, then the base view's nodes.
        return [mScrollPickAreas, ..mEntries, ..base.GetMouseEventNodes()];
    }

    private sealed record EntrySpec(int Code, bool IsManual);

    private record ViewState(
        List<EntrySpec> Entries, int Lines, int Columns, bool ManuallySort
    ) {
        /// <summary>
        /// Compares the entry lists element by element, since generated record equality would
        /// compare only the list references; EntrySpec records compare by value.
        /// </summary>
        public virtual bool Equals(ViewState? other) {
            if (other is null) return false;

            return Lines == other.Lines && Columns == other.Columns && ManuallySort == other.ManuallySort
                && Entries.SequenceEqual(other.Entries);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
