/*
 * Shows a scrollable list of weather observations for the stations in the display settings'
 * requested-report list. Each Render rebuilds a spec per station, rewraps the entries only when
 * those specs differ from the last pass, and has PopulateList fill the column from the scroll
 * position. It then drops lines while the view is taller than the display. Clicking an entry
 * selects it and requests a delete popup, and the PopupClosed handler removes that station if the
 * popup was picked and clears the selection. The event bus registration made in the constructor is
 * undone in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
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
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class ViewWeatherStationReport : ViewListBase
{
    private const int X_PADDING = 6;
    private const int Y_PADDING = 8;
    private const int CHARS_PER_LINE = 25;
    private const int LINE_SPACING = X_PADDING;
    /// <summary>
    /// Caps the shown METAR text at 25 * 9 + 15 = 240 characters.
    /// </summary>
    private const int MAX_METAR_LENGTH = CHARS_PER_LINE * 9 + 15;
    private readonly IMetarRepository mMetarRepository;
    private readonly INavDataRepository mNavDataRepository;
    private readonly Column mEntriesWrapper;
    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly PageScrollManager mScrollManager;
    private readonly List<MetarSpec> mAllMetars  = [];
    private readonly List<EntrySpec> mAllEntries = [];
    private readonly List<Text> mVisibleText = [];
    private string? mSelectedStationId;
    /// <summary>
    /// Counts every wrapped text line plus one blank separator between neighbouring entries. For
    /// example, entries of 3 and 2 lines give 3 + 2 + 1 = 6.
    /// </summary>
    private int TotalLineCount => mAllEntries.Sum(e => e.TextLines.Count) + mAllEntries.Count - 1;
    /// <summary>
    /// At 21 lines PopulateList is told to show every entry from the top entry down, with no line
    /// limit.
    /// </summary>
    private bool IsMaxLines => ViewSettings.Lines == 21;

    protected override WeatherStationReportViewSettings ViewSettings => DisplaySettings.WeatherStationReportViewSettings;
    protected override bool HasContent => mEntriesWrapper.Children.Count != 0;

    public ViewWeatherStationReport(EramDisplayContext displayContext, ISoundManager soundManager, IMetarRepository metarRepository, INavDataRepository navDataRepository, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager) 
        : base(DisplayPrecedenceManager.DisplayPrecedence.OpaqueWeatherStationReportView, DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentWeatherStationReportView, 
            PickPrecedenceManager.PickPrecedence.OpaqueWeatherStationReportView, PickPrecedenceManager.PickPrecedence.SemiTransparentWeatherStationReportView, 
            styleManager.WeatherStationReportViewMenuTitleSuppressionPickAreaOpaque, styleManager.WeatherStationReportViewMenuTitleSuppressionPickAreaTransparent, 
            styleManager.WeatherStationReportViewBorder, styleManager.MoveFrameOutline, displayContext, soundManager, styleManager, MenuType.WeatherStationReportView)
    {
        mMetarRepository = metarRepository;
        mNavDataRepository = navDataRepository;

        mScrollManager = new PageScrollManager(EventScope);

        SetTitle("WX");
        var row = new Row();

        mEntriesWrapper = new Column
        {
            Padding = new Padding(Y_PADDING, X_PADDING),
            MinWidth = new HorizontalMeasurement(27, mStyles.WeatherStationReportViewEntry, 13)
        };
        row.Children.Add(mEntriesWrapper);

        mScrollPickAreas = new ScrollPickAreas(mStyles.WeatherStationReportViewScollBarsDeemphasized, mStyles.WeatherStationReportViewScollBarsEmphasized, mStyles.WeatherStationReportViewCursorEmphasis, mScrollManager, autoRepeatManager);
        row.Children.Add(mScrollPickAreas);

        mListContents.Children.Add(row);

        // Subscribes this view's HandleEvent methods for its event scope; Dispose unregisters it.
        EventBus.Register(this, EventScope);
    }
    
    public override async Task Initialize()
    {
        // Monitoring is only started when at least one station has been requested.
        if (DisplaySettings.RequestedWeatherReports.Count != 0)
            await mMetarRepository.MonitorMetars(DisplaySettings.RequestedWeatherReports);
    }

    public void HandleEvent(PopupClosed evt)
    {
        if (!IsVisible) return;
        var stationId = mSelectedStationId;
        // Only a close that follows one of this view's entry clicks acts, because
        // mSelectedStationId is set only by HandleEntryClicked.
        if (stationId == null) return;
        if (evt.Picked)
        {
            // A picked popup confirms the delete; the next Render sees the shorter list and
            // rebuilds the entries.
            DisplaySettings.RequestedWeatherReports.Remove(stationId);
        }

        // The selection is cleared whether or not the popup was picked.
        mVisibleText.ForEach(t => t.IsSelected = false);
        mSelectedStationId = null;
    }

    public override void Render()
    {
        if (!IsVisible) return;
        var stale = false;

        var specs = GetMetarSpecs();
        // MetarSpec is a record, so this compares field by field. A change in time, staleness or
        // text forces new rows and tearoffs for every entry.
        if (!specs.SequenceEqual(mAllMetars))
        {
            mAllMetars.Clear();
            mAllMetars.AddRange(specs);
            mAllEntries.Clear();
            mAllEntries.AddRange(mAllMetars.Select(BuildEntry));
            stale = true;
        }

        // The OR keeps the rebuild flag raised when only the spec list changed, while the scroll
        // query still runs every pass.
        stale = mScrollManager.QueryScrollStateChanged(TotalLineCount, ViewSettings.Lines, IsMaxLines) || stale;
        if (stale)
        {
            PopulateList(ViewSettings.Lines, IsMaxLines);
        }

        // Entries whose top lines are scrolled off keep their tearoff hidden; every other entry
        // follows the ShowTearoffs setting.
        mAllEntries.Where(e => !e.TearoffHidden).Select(e => e.Tearoff).ToList().ForEach(t => t.Visibility = ViewSettings.ShowTearoffs ? Visibility.Visible : Visibility.Hidden);

        var lineCount = TotalLineCount;
        // Starting from the full line count, each pass repopulates with one line fewer under the
        // line limit, until the view fits the display height or no lines remain.
        while (lineCount > 0 && Calculate().Height > Engine.Size.Height)
        {
            PopulateList(--lineCount, false);
        }

        base.Render();
    }

    private List<MetarSpec> GetMetarSpecs()
    {
        var specs = new List<MetarSpec>();
        // The requested list is read from last to first, so its last station is shown at the top.
        foreach (var stationId in DisplaySettings.RequestedWeatherReports.AsEnumerable().Reverse())
        {
            GetMetarData(stationId, out var observationTime, out var observationIsStale, out var metar);
            specs.Add(new MetarSpec(stationId, GetDisplayedStationId(stationId), observationTime, observationIsStale, metar));
        }
        return specs;
    }

    private void GetMetarData(string stationId, out string observationTime, out bool observationIsStale, out string metar)
    {
        observationTime = "";
        observationIsStale = false;
        // With no observation, the time stays empty and the text shows "-M-".
        metar = "-M-";

        var observation = mMetarRepository.GetMetar(stationId);
        if (observation == null) return;

        observationTime = GetObservationTime(observation, out observationIsStale, out var isTooOld);
        // An observation older than the limit keeps its time but shows "-M-" in place of the
        // report.
        if (isTooOld) return;

        // Drops the first two tokens of the raw report, because the station and time are shown in
        // their own fragments.
        metar = string.Join(' ', observation.RawMetar.Tokenize().Skip(2));
        metar = metar[..Math.Min(MAX_METAR_LENGTH, metar.Length)];
    }

    private static string GetObservationTime(global::Quamerio.Nas.Common.Metar metar, out bool isStale, out bool isTooOld)
    {
        isStale = false;
        isTooOld = false;
        try
        {
            var now = DateTime.UtcNow;
            // For example, an observation at 1200Z read at 1310Z is 70 minutes old: it is stale
            // (over 65 minutes) but not too old (over 120 minutes).
            isStale = metar.ObservationTime.AddMinutes(65) < now;
            isTooOld = metar.ObservationTime.AddMinutes(120) < now;
            return metar.ObservationTime.ToString("HHmm");
        }
        catch
        {
            // If any step throws, the time is empty, and each flag keeps whatever was assigned
            // before the throw.
            return "";
        }
    }

    private EntrySpec BuildEntry(MetarSpec entry)
    {
        var line = new Row();
        var tearoff = new TearOffArea(mStyles.WeatherStationReportTearOffNotTornOff, mStyles.WeatherStationReportTearOffTornOff, mStyles.WeatherStationReportViewBorder, mStyles.WeatherStationReportViewCursorEmphasis);
        // The tearoff is the row's first child; SetText later places the text at index 1.
        line.Children.Add(tearoff);

        var textLines = new List<List<EramTextFragment>>();
        var currentLine = new List<EramTextFragment>();
        foreach (var fragment in TextWrapper.WrapFragments(BuildFragmentsList(entry), CHARS_PER_LINE, true))
        {
            currentLine.Add(fragment);
            // The wrapper marks the last fragment of each line this way, so fragments are grouped
            // into lines of at most 25 characters.
            if (fragment.AddNewLineToEnd)
            {
                textLines.Add(currentLine);
                currentLine = [];
            }
        }
        // Keeps a last line that has no end-of-line marker.
        if (currentLine.Count != 0) textLines.Add(currentLine);

        return new EntrySpec(entry.StationId, line, tearoff, textLines);
    }

    private List<EramTextFragment> BuildFragmentsList(MetarSpec metar)
    {
        // The same separator instance is used twice in the list.
        var separator = new EramTextFragment(" ", mStyles.AltimeterSettingsViewEntry);
        return
        [
            new (metar.DisplayedStationId.PadRight(5), mStyles.WeatherStationReportViewEntry, selectionEmphasisStyle: mStyles.WeatherStationReportViewEntryEmphasized),
            separator,
            new (metar.ObservationTime, metar.IsStale ? mStyles.WeatherStationReportViewTimeAttention : mStyles.WeatherStationReportViewEntry, selectionEmphasisStyle: mStyles.WeatherStationReportViewEntryEmphasized),
            separator,
            new (metar.Metar, mStyles.WeatherStationReportViewEntry, selectionEmphasisStyle: mStyles.WeatherStationReportViewEntryEmphasized),
        ];
    }

    private void PopulateList(int totalLines, bool allowMaxLines = true)
    {
        mEntriesWrapper.Children.Clear();
        mVisibleText.Clear();
        // Each entry is given its text lines plus one separator line. From the scroll position,
        // this yields the first entry to show and how many of its lines are scrolled above the
        // view.
        BaseScrollManager.GetTopEntry(mAllEntries.Select(e => e.TextLines.Count + 1).ToList(), mScrollManager.TopLine, out var topEntry, out var topLine);
        var linesPrinted = 0;
        for (var i = topEntry; i < mAllEntries.Count; i++)
        {
            var entry = mAllEntries[i];
            if (entry.TearoffHidden)
            {
                // Clears a hidden-tearoff mark left by an earlier pass before this pass decides
                // again.
                mAllEntries[i] = entry with {TearoffHidden = false};
            }

            // In the unlimited mode, each entry from the top entry is shown whole with separators,
            // and topLine is not used.
            if (allowMaxLines)
            {
                var text = BuildText(entry.StationId, entry.TextLines);
                mVisibleText.Add(text);
                SetText(entry.Row, text);
                mEntriesWrapper.Children.Add(entry.Row);
                
                if (i + 1 < mAllEntries.Count)
                {
                    mEntriesWrapper.Children.Add(new Text(" ", mStyles.WeatherStationReportViewEntry));
                }

                continue;
            }

            if (linesPrinted == 0 && topLine != 0)
            {
                // When every text line of the top entry is scrolled off, only its separator would
                // remain, so the entry is skipped and the next one starts unclipped.
                if (topLine == entry.TextLines.Count)
                {
                    topLine = 0;
                    continue;
                }

                // Keeps the bottom lines of a partly scrolled entry. For example, 4 lines with
                // topLine 1 shows the last 3 lines and hides the tearoff.
                var skipLines = entry.TextLines.Count - topLine;
                mAllEntries[i] = entry with { TearoffHidden = true };
                entry.Tearoff.Visibility = Visibility.Hidden;
                var text = BuildText(entry.StationId, TruncateLines(entry.TextLines, skipLines, false));
                mVisibleText.Add(text);
                SetText(entry.Row, text);
                linesPrinted += skipLines;
                mEntriesWrapper.Children.Add(entry.Row);
            }
            else if (linesPrinted + entry.TextLines.Count > totalLines)
            {
                // For example, a limit of 10 with 7 lines printed leaves 3 lines of a 5-line
                // entry. A trailing ">" marks the cut, and nothing below it is shown.
                var usedLines = totalLines - linesPrinted;
                var text = BuildText(entry.StationId, TruncateLines(entry.TextLines, usedLines));
                mVisibleText.Add(text);
                SetText(entry.Row, text);
                var row = new Row { VerticalAlignment = VerticalAlignment.Bottom };
                row.Children.Add(entry.Row);
                row.Children.Add(new Text(">", mStyles.WeatherStationReportViewEntry) { Padding = new Padding() });
                mEntriesWrapper.Children.Add(row);
                break;
            }
            else
            {
                linesPrinted += entry.TextLines.Count;
                var text = BuildText(entry.StationId, entry.TextLines);
                mVisibleText.Add(text);
                SetText(entry.Row, text);
                mEntriesWrapper.Children.Add(entry.Row);
            }

            // A separator is added, and counted as a line, only while room remains under the
            // limit.
            if (i + 1 < mAllEntries.Count && linesPrinted < totalLines)
            {
                mEntriesWrapper.Children.Add(new Text(" ", mStyles.WeatherStationReportViewEntry));
                linesPrinted++;
            }
            if (linesPrinted >= totalLines)
            {
                break;
            }
        }
    }
    
    private static List<List<EramTextFragment>> TruncateLines(List<List<EramTextFragment>> lines, int totalLines, bool truncateEnd = true)
    {
        // truncateEnd true keeps the first totalLines lines; false keeps the last totalLines.
        return !truncateEnd ? lines.Skip(lines.Count - totalLines).ToList() : lines.Take(totalLines).ToList();
    }

    private Text BuildText(string stationId, List<List<EramTextFragment>> lines)
    {
        // Flattens the lines into one Text, so an entry is picked and highlighted as a single
        // block.
        var text = new Text([..lines.SelectMany(l => l)], LINE_SPACING)
        {
            CircumscriptionCursorEmphasisStyle = mStyles.WeatherStationReportViewCursorEmphasis,
            Padding = new Padding(0, 0, 0, 1, mStyles.WeatherStationReportViewEntry),
            Margin = new Margin(-1, 0, 0, 0, mStyles.WeatherStationReportViewEntry, 0, 16)
        };
        // The pick action captures this station and Text, so clicking it selects and offers to
        // delete that entry.
        text.PickAction = _ => HandleEntryClicked(stationId, text);
        return text;
    }

    private static void SetText(Row row, Text text)
    {
        // A new row holds only its tearoff, so the first text is appended; later passes replace
        // the text at index 1.
        if (row.Children.Count < 2)
        {
            row.Children.Add(text);
            return;
        }
        row.Children[1] = text;
    }

    /// <summary>
    /// Shows the airport's FAA identifier when the nav data has one, otherwise the requested
    /// identifier.
    /// </summary>
    private string GetDisplayedStationId(string stationId) => mNavDataRepository.GetAirport(stationId)?.FaaId ?? stationId;

    private void HandleEntryClicked(string stationId, Text text)
    {
        text.IsSelected = true;
        mSelectedStationId = stationId;
        // The popup's outcome comes back through HandleEvent(PopupClosed), which reads
        // mSelectedStationId.
        EventBus.Publish(this, new PopupRequested(PopupType.DeleteWeatherStationReport, text, GetDisplayedStationId(stationId)), EventScope);
    }

    /// <summary>
    /// Only the texts placed by the last PopulateList are offered for mouse events.
    /// </summary>
    protected override List<Node> GetMouseEventNodes() => [mScrollPickAreas, ..mVisibleText, ..base.GetMouseEventNodes()];

    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed) return;
        if (disposing)
        {
            // Undoes the EventBus.Register from the constructor.
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }

    private sealed record MetarSpec(string StationId, string DisplayedStationId, string ObservationTime, bool IsStale, string Metar);
    private sealed record EntrySpec(string StationId, Row Row, TearOffArea Tearoff, List<List<EramTextFragment>> TextLines, bool TearoffHidden = false);
}
