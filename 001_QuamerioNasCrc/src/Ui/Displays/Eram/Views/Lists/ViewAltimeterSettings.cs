/*
 * Shows altimeter settings for a list of requested stations as a scrollable grid of entries, built
 * from METAR and navigation data. Each render takes a snapshot of every station's observation
 * time, staleness and altimeter value. It rebuilds the entry rows only when that snapshot or the
 * scroll position changes, then lays the current page out in columns. Clicking an entry selects it
 * and requests a delete popup; the PopupClosed handler removes the station if the popup was picked
 * and clears the selection. The constructor registers the view on the event bus and Dispose
 * unregisters it.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Weather;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class ViewAltimeterSettings : ViewListBase, IDisposable
{
    const int X_PADDING = 6;
    const int Y_PADDING = 8;
    const int ENTRY_SPACING = 4;

    readonly IMetarRepository mMetarRepository;
    readonly INavDataRepository mNavDataRepository;
    /// <summary>
    /// Built rows for every requested station, in display order; rebuilt whenever the view state
    /// changes.
    /// </summary>
    readonly List<EntrySpec> mAllEntries = [];
    /// <summary>
    /// Rows on the current scroll page only, refilled by PopulateList; used for mouse hit testing
    /// and selection clearing.
    /// </summary>
    readonly List<Row> mVisibleEntries = [];
    readonly Row mEntriesWrapper;
    readonly ScrollPickAreas mScrollPickAreas;
    readonly PageScrollManager mScrollManager;

    /// <summary>
    /// Last rendered snapshot, compared against a fresh one each render to decide whether rows must
    /// be rebuilt.
    /// </summary>
    ViewState? mViewState;
    /// <summary>
    /// Station whose entry was clicked and whose delete popup is pending; null when nothing is
    /// selected.
    /// </summary>
    string? mSelectedStationId;

    /// <summary>
    /// Index 1 is the text because BuildEntry adds the tear-off at index 0 and the text second.
    /// </summary>
    IEnumerable<Text> VisibleText => mVisibleEntries.Select(e => (Text)e.Children[1]);

    protected override AltimeterSettingsViewSettings ViewSettings => DisplaySettings.AltimeterSettingsViewSettings;

    protected override bool HasContent => mEntriesWrapper.Children.Count > 0;

    public ViewAltimeterSettings(
        EramDisplayContext displayContext,
        ISoundManager soundManager,
        IMetarRepository metarRepository,
        INavDataRepository navDataRepository,
        IStyleManager styleManager,
        IAutoRepeatManager autoRepeatManager
    )
        : base(
            DisplayPrecedenceManager.DisplayPrecedence.OpaqueAltimeterSettingsView,
            DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentAltimeterSettingsView,
            PickPrecedenceManager.PickPrecedence.OpaqueAltimeterSettingsView,
            PickPrecedenceManager.PickPrecedence.SemiTransparentAltimeterSettingsView,
            styleManager.AltimeterSettingsViewMenuTitleSuppressionPickAreaOpaque,
            styleManager.AltimeterSettingsViewMenuTitleSuppressionPickAreaTransparent,
            styleManager.AltimeterSettingsViewBorder,
            styleManager.MoveFrameOutline,
            displayContext,
            soundManager,
            styleManager,
            MenuType.AltimeterSettingsView
        )
    {
        mMetarRepository = metarRepository;
        mNavDataRepository = navDataRepository;

        // Scroll state is shared with the scroll pick areas built below, so their scroll actions
        // and Render's page queries use the same position.
        mScrollManager = new PageScrollManager(EventScope);

        SetTitle("ALTIM SET");
        // The outer row places the scroll pick areas beside the column container that PopulateList
        // refills.
        var wrapper = new Row();
        mEntriesWrapper = new Row
        {
            Padding = new Padding(Y_PADDING, X_PADDING),
            MinWidth = new HorizontalMeasurement(14, mStyles.AltimeterSettingsViewEntry, 13),
        };
        wrapper.Children.Add(mEntriesWrapper);
        mScrollPickAreas = new ScrollPickAreas(
            mStyles.CheckListViewScrollPickAreasDeemphasized,
            mStyles.CheckListViewScrollPickAreasEmphasized,
            mStyles.CheckListViewMenuCursorEmphasis,
            mScrollManager,
            autoRepeatManager
        );
        wrapper.Children.Add(mScrollPickAreas);
        mListContents.Children.Add(wrapper);

        EventBus.Register(this, EventScope);
    }

    /// <summary>
    /// Resumes METAR monitoring for stations already requested; the call is skipped when the list
    /// is empty.
    /// </summary>
    public override async Task Initialize()
    {
        if (DisplaySettings.RequestedAltimeters.Count > 0)
        {
            await mMetarRepository.MonitorMetars(DisplaySettings.RequestedAltimeters);
        }
    }

    /// <summary>
    /// Reacts to any popup closing while this view is visible with a selection; the selection is
    /// cleared whether or not the deletion was picked.
    /// </summary>
    public void HandleEvent(PopupClosed evt)
    {
        if (!IsVisible)
        {
            return;
        }

        var target = mSelectedStationId;
        if (target is null)
        {
            return;
        }

        if (evt.Picked)
        {
            _ = DisplaySettings.RequestedAltimeters.Remove(target);
        }

        VisibleText.ToList().ForEach(t => t.IsSelected = false);
        mSelectedStationId = null;
    }

    public override void Render()
    {
        if (!IsVisible)
        {
            return;
        }

        var needsUpdate = false;

        var viewState = GetViewState();
        // On the first render mViewState is null, so the comparison below also sees a column
        // change and scrolls to the top.
        if (mViewState is null || !mViewState.Equals(viewState))
        {
            // A different column count changes the page size, so the old top line no longer fits
            // and the view restarts at the top.
            if (mViewState?.Columns != viewState.Columns)
            {
                mScrollManager.ScrollToTop();
            }

            mViewState = viewState;

            mAllEntries.Clear();
            mAllEntries.AddRange(viewState.Altimeters.Select(e => BuildEntry(e)));
            needsUpdate = true;
        }

        // The page size is columns times lines per column. For example, 2 columns with 12 lines
        // gives 24 entries per page.
        needsUpdate = mScrollManager.QueryScrollStateChanged(mAllEntries.Count, ViewSettings.Columns * GetMaxLines(), false) || needsUpdate;

        if (needsUpdate)
        {
            PopulateList();
        }

        // Runs on every render, even without a rebuild, so a change to the tear-off setting shows
        // up right away.
        mAllEntries.Select(e => e.Tearoff).ToList().ForEach(t => t.Visibility = ViewSettings.ShowTearoffs ? Visibility.Visible : Visibility.Hidden);

        base.Render();
    }

    ViewState GetViewState() => new(GetAltimeterSpecs(), ViewSettings.Lines, ViewSettings.Columns);

    List<AltimeterSpec> GetAltimeterSpecs()
    {
        var altimeters = new List<AltimeterSpec>();
        // Reversing puts the last requested station first in the list.
        foreach (var stationId in DisplaySettings.RequestedAltimeters.AsEnumerable().Reverse())
        {
            GetAltimeterData(stationId, out var observationTime, out var observationIsStale, out var altimeter, out var altimeterIsBelowStd);
            altimeters.Add(
                new AltimeterSpec(
                    StationId: stationId,
                    DisplayedStationId: GetDisplayedStationId(stationId),
                    ObservationTime: observationTime,
                    IsStale: observationIsStale,
                    AltimeterSetting: altimeter,
                    IsBelow2992: altimeterIsBelowStd
                )
            );
        }

        return altimeters;
    }

    /// <summary>
    /// Defaults stand when there is no METAR: a blank time and "-M-" as the setting.
    /// </summary>
    void GetAltimeterData(
        string stationId,
        out string observationTime,
        out bool observationIsStale,
        out string altimeter,
        out bool altimeterIsBelowStd
    )
    {
        observationTime = "";
        observationIsStale = false;
        altimeter = "-M-";
        altimeterIsBelowStd = false;
        var metar = mMetarRepository.GetMetar(stationId);
        if (metar is null)
        {
            return;
        }

        observationTime = GetObservationTime(metar, out observationIsStale, out var isTooOld);
        // Past 120 minutes the time still shows, but the setting stays "-M-".
        if (isTooOld)
        {
            return;
        }

        if (metar.Altimeter is not null)
        {
            GetAltimeter(metar.Altimeter, out altimeter, out altimeterIsBelowStd);
        }
    }

    /// <summary>
    /// Stale means observed more than 65 minutes ago. For example, an observation at 1200Z checked
    /// at 1310Z is 70 minutes old: it is stale but not too old, and the time reads "1200". Any
    /// exception leaves both flags false and returns an empty time.
    /// </summary>
    static string GetObservationTime(global::Quamerio.Nas.Common.Metar metar, out bool isStale, out bool isTooOld)
    {
        isStale = false;
        isTooOld = false;
        try
        {
            var currentTime = DateTime.UtcNow;
            isStale = metar.ObservationTime.AddMinutes(65) < currentTime;
            isTooOld = metar.ObservationTime.AddMinutes(120) < currentTime;
            return metar.ObservationTime.ToString("HHmm");
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// The first digit is dropped for display. For example, "2985" parses to 2985, is below 2992
    /// and shows as "985", while "3012" shows as "012".
    /// </summary>
    static void GetAltimeter(string rawAltimeter, out string displayAltimeter, out bool isBelowStd)
    {
        var altimeter = int.Parse(rawAltimeter);
        isBelowStd = altimeter < 2992;
        displayAltimeter = altimeter.ToString()[1..];
    }

    /// <summary>
    /// Children are ordered tear-off then text; VisibleText and the selection logic rely on this
    /// order.
    /// </summary>
    EntrySpec BuildEntry(AltimeterSpec entry)
    {
        var entryWrapper = new Row();
        var tearoff = new TearOffArea(
            notTornOffStyle: mStyles.AltimeterSettingsViewTearOffNotTornOff,
            tornOffStyle: mStyles.AltimeterSettingsViewTearOffTornOff,
            borderStyle: mStyles.AltimeterSettingsViewBorder,
            cursorStyle: mStyles.AltimeterSettingsViewCursorSelection
        );
        entryWrapper.Children.Add(tearoff);

        var text = BuildText(entry);
        entryWrapper.Children.Add(text);

        return new EntrySpec(entry.StationId, Row: entryWrapper, Tearoff: tearoff, Text: text);
    }

    /// <summary>
    /// Builds five fragments: station ID padded to five characters ("DEN" becomes "DEN  "), a
    /// space, the observation time, a space and the setting. A stale time and a setting below 2992
    /// get attention styles.
    /// </summary>
    Text BuildText(AltimeterSpec altimeter)
    {
        var spaceText = new EramTextFragment(" ", mStyles.AltimeterSettingsViewEntry);
        var visibleText = new List<EramTextFragment>(5)
        {
            new(altimeter.DisplayedStationId.PadRight(5), mStyles.AltimeterSettingsViewEntry, selectionEmphasisStyle: mStyles.AltimeterSettingsViewEntrySelected),
            spaceText,
            new(
                altimeter.ObservationTime,
                altimeter.IsStale ? mStyles.AltimeterSettingsViewTimeAttention : mStyles.AltimeterSettingsViewEntry,
                selectionEmphasisStyle: mStyles.AltimeterSettingsViewEntrySelected
            ),
            spaceText,
            new(
                altimeter.AltimeterSetting,
                altimeter.IsBelow2992 ? mStyles.AltimeterSettingsViewBelow2992Attention : mStyles.AltimeterSettingsViewEntry,
                selectionEmphasisStyle: mStyles.AltimeterSettingsViewEntrySelected
            ),
        };
        var text = new Text(visibleText, 0)
        {
            CircumscriptionCursorEmphasisStyle = mStyles.AltimeterSettingsViewCursorSelection,
            Padding = new Padding(0, 0, 1, 0, mStyles.AltimeterSettingsViewEntry),
            Margin = new Margin(0, 16, 0, -1, mStyles.AltimeterSettingsViewEntry),
        };
        // The closure captures this entry's station and text, so a click selects exactly this
        // entry.
        text.PickAction = _ => HandleEntryClicked(altimeter.StationId, text);
        return text;
    }

    void PopulateList()
    {
        mEntriesWrapper.Children.Clear();
        mVisibleEntries.Clear();

        Column currentLine = new() { Gap = ENTRY_SPACING };
        var lineCount = 0;
        var totalCount = 0;
        foreach (var entry in mAllEntries.Skip(mScrollManager.TopLine).Select(e => e.Row))
        {
            mVisibleEntries.Add(entry);
            currentLine.Children.Add(entry);
            totalCount++;
            if (totalCount >= GetMaxLines())
            {
                totalCount = 0;
                lineCount++;
                mEntriesWrapper.Children.Add(currentLine);
                currentLine = new Column { Padding = new Padding(0, 0, 1, 0, mStyles.AltimeterSettingsViewEntry), Gap = ENTRY_SPACING };
            }

            if (lineCount >= ViewSettings.Columns)
            {
                break;
            }
        }

        // Adds a partly filled last column, which happens when the entries run out before the
        // column reaches its line limit.
        if (currentLine.Children.Count > 0)
        {
            mEntriesWrapper.Children.Add(currentLine);
        }
    }

    /// <summary>
    /// Caps the configured line count by a per-column-count limit. For example, 2 columns with 20
    /// lines configured gives min(20, 12) = 12, and four or more columns allow 6.
    /// </summary>
    int GetMaxLines()
    {
        var rawLines = ViewSettings.Lines;
        var fittingLines = ViewSettings.Columns switch
        {
            1 => 24,
            2 => 12,
            3 => 8,
            _ => 6,
        };

        return Math.Min(rawLines, fittingLines);
    }

    /// <summary>
    /// Falls back to the raw station ID when no airport or FAA ID is found.
    /// </summary>
    string GetDisplayedStationId(string stationId) => mNavDataRepository.GetAirport(stationId)?.FaaId ?? stationId;

    /// <summary>
    /// Starts the delete flow; HandleEvent(PopupClosed) finishes it using mSelectedStationId.
    /// </summary>
    void HandleEntryClicked(string stationId, Text text)
    {
        text.IsSelected = true;
        mSelectedStationId = stationId;
        EventBus.Publish(this, new PopupRequested(PopupType.DeleteAltimeterSetting, text, GetDisplayedStationId(stationId)), EventScope);
    }

    /// <summary>
    /// The scroll areas come first, then the tear-off and text of each visible row, then the base
    /// view's nodes.
    /// </summary>
    protected override List<Node> GetMouseEventNodes() =>
        [
            mScrollPickAreas,
            .. mVisibleEntries.SelectMany(e => e.Children),
            .. base.GetMouseEventNodes(),
        ];

    /// <summary>
    /// The mIsDisposed guard makes repeated calls do nothing; only explicit disposal unregisters
    /// from the event bus.
    /// </summary>
    protected override void Dispose(bool disposing)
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

    sealed record AltimeterSpec(string StationId, string DisplayedStationId, string ObservationTime, bool IsStale, string AltimeterSetting, bool IsBelow2992);

    sealed record EntrySpec(string StationId, Row Row, TearOffArea Tearoff, Text Text);

    /// <summary>
    /// Render relies on Equals to detect changes.
    /// </summary>
    record ViewState(List<AltimeterSpec> Altimeters, int Lines, int Columns)
    {
        /// <summary>
        /// A record's generated equality would compare the list by reference, so the entries are
        /// compared one by one, using AltimeterSpec's value equality.
        /// </summary>
        public virtual bool Equals(ViewState? other) =>
            other is not null && Lines == other.Lines && Columns == other.Columns && Altimeters.SequenceEqual(other.Altimeters);

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
