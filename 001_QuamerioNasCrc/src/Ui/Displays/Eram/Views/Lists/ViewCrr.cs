/*
 * Shows CRR groups and their aircraft in an ERAM view, either as a scrollable list of group
 * headers with aircraft sorted by distance, or as a grid of group panels three to a row. Each
 * Render builds a ViewState snapshot from the group and data block repositories, and rebuilds the
 * UI nodes only when that snapshot or the scroll state has changed. In list mode, lines are laid
 * out top down from the scroll manager's top line. When scrolling down is disabled they are laid
 * out bottom up from its bottom line instead, and the resulting visible range is reported back to
 * the scroll manager. Picking a label or entry stores the selection and requests a delete popup;
 * when that popup closes with a pick, the group is cleared through the network hub or the aircraft
 * is removed through the input manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class ViewCrr : ViewListBase, IDisposable
{
    private const int BORDER_WIDTH = 1;
    private const int CHARS_PER_PANEL = 6;  // Including first position. This is the size of a panel.
    private const int PANELS_PER_ROW = 3;
    private const int PANEL_SPACING = 5;
    private readonly ICrrGroupRepository mCrrGroupRepository;
    private readonly IDataBlockRepository mDataBlockRepository;
    private readonly INetworkClient mNetworkClient;
    private readonly ICrrGroupManager mCrrGroupManager;
    private readonly IInputManager mInputManager;
    private readonly CustomScrollManager mScrollManager;
    private readonly List<Text> mLabelsAndEntries = [];
    private readonly List<Row> mPanels = [];
    private readonly Row mListWrapper;
    private readonly Column mEntriesWrapper;
    private readonly Column mPanelsWrapper;
    private readonly ScrollPickAreas mScrollPickAreas;
    private ViewState mViewState = new([], 0, true);
    private string? mSelectedAircraftId;
    private string? mSelectedGroupLabel;

    public ViewCrr(EramDisplayContext displayContext, ISoundManager soundManager, IInputManager inputManager, IStyleManager styleManager,
        ICrrGroupRepository crrGroupRepository, ICrrGroupManager crrGroupManager, IDataBlockRepository dataBlockRepository, INetworkClient networkClient,
        IAutoRepeatManager autoRepeatManager)
        : base(DisplayPrecedenceManager.DisplayPrecedence.OpaqueCrrView, DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentCrrView,
            PickPrecedenceManager.PickPrecedence.OpaqueCrrView, PickPrecedenceManager.PickPrecedence.SemiTransparentCrrView, styleManager.CrrViewMenuTitleSuppressionPickAreaOpaque,
            styleManager.CrrViewMenuTitleSuppressionPickAreaTransparent, styleManager.CrrViewBorder, styleManager.CrrViewMoveFrame, displayContext, soundManager, styleManager,
            MenuType.CrrView)
    {
        mCrrGroupRepository = crrGroupRepository;
        mCrrGroupManager = crrGroupManager;
        mDataBlockRepository = dataBlockRepository;
        mNetworkClient = networkClient;
        mInputManager = inputManager;
        mScrollManager = new(EventScope);
        SetTitle("CRR");

        // The width is 18 characters of entry text plus 26 extra units: 10 for the panel wrapper's
        // padding on both sides, 10 for the two gaps between three panels, and 6 for the left and
        // right borders of each of the three panels.
        mListContents.MinWidth = new(CHARS_PER_PANEL * PANELS_PER_ROW, mStyles.CrrViewFlightEntry, 2 * PANEL_SPACING + (PANELS_PER_ROW - 1) * PANEL_SPACING + PANELS_PER_ROW * 2 * BORDER_WIDTH);

        // List + scroll bars
        mListWrapper = new();
        mEntriesWrapper = new()
        {
            Padding = new(0.5, 0.5, 0.5, 0.5, mStyles.CrrViewFlightEntry),
            WidthGrow = 1
        };

        // The entries column and the scroll pick areas sit side by side in one row, so the scroll
        // bars stay beside the list. PopulateList hides this whole row when panels are shown.
        mListWrapper.Children.Add(mEntriesWrapper);
        mScrollPickAreas = new(mStyles.CrrViewScrollBarsDeemphasized, mStyles.CrrViewScrollBarsEmphasized, mStyles.CrrViewCursorSelectionEmphasis, mScrollManager, autoRepeatManager);
        mListWrapper.Children.Add(mScrollPickAreas);
        mListContents.Children.Add(mListWrapper);

        // Panels
        mPanelsWrapper = new()
        {
            Padding = new(PANEL_SPACING),
            Gap = PANEL_SPACING
        };
        mListContents.Children.Add(mPanelsWrapper);

        // Registers with the event bus in the display's scope. Dispose unregisters it when
        // disposing.
        EventBus.Register(this, displayContext.EventScope);
    }

    /// <summary>
    /// Each group takes its label plus one line per aircraft, and one break line separates adjacent
    /// groups. For example, groups with 2 and 0 aircraft give 3 + 1 + 1 = 5 lines.
    /// </summary>
    private int TotalLines => mViewState.Groups.Sum(e => 1 + e.Aircraft.Count) + mViewState.Groups.Count - 1; // Group label and aircraft + break between groups
    /// <summary>
    /// At 21 lines every line-limit check in the populate methods is skipped, so all groups and
    /// aircraft are added.
    /// </summary>
    private bool IsMaxLines => ViewSettings.Lines == 21;
    protected override CrrViewSettings ViewSettings => DisplaySettings.CrrViewSettings;
    protected override bool HasContent => mViewState.Groups.Count != 0;

    public void HandleEvent(PopupClosed evt)
    {
        // While hidden, the event is ignored entirely, so any stored selection is kept.
        if (!IsVisible)
        {
            return;
        }

        if (evt.Picked)
        {
            // A selected group label takes precedence over a selected aircraft. The same hub call
            // serves both the delete-all-flights and the delete-group popups.
            if (mSelectedGroupLabel != null)
            {
                mNetworkClient.Hub.ClearOrDeleteEramCrrGroup(mSelectedGroupLabel);
            }
            else if (mSelectedAircraftId != null)
            {
                // The aircraft is removed only if its first data block is an Fdb that still
                // belongs to a group. That group is passed to the input manager.
                var fdb = mDataBlockRepository.GetByAircraftId(mSelectedAircraftId).FirstOrDefault() as Fdb;
                if (fdb != null)
                {
                    if (fdb.CrrGroup != null)
                    {
                        mInputManager.HandleCrrAircraftDeleted(mSelectedAircraftId, fdb.CrrGroup);
                    }
                }
            }
        }

        // The selection is cleared whether or not the popup was picked, so a dismissed popup also
        // drops the highlight.
        mLabelsAndEntries.ForEach(t => t.IsSelected = false);
        mSelectedGroupLabel = null;
        mSelectedAircraftId = null;
    }

    public override void Render()
    {
        if (!IsVisible)
        {
            return;
        }

        var isDirty = false;
        // The snapshot is rebuilt on every visible render. It is cheap compared with the UI nodes,
        // which are rebuilt only when something differs.
        var tentative = GenerateViewState();

        // Check for view state change.
        if (!tentative.Equals(mViewState))
        {
            mViewState = tentative;
            isDirty = true;
        }

        // Check if scroll state has updated.
        isDirty = mScrollManager.QueryScrollStateChanged(TotalLines, ViewSettings.Lines, IsMaxLines) || isDirty;

        if (isDirty)
        {
            // Dirty at this point, repopulate the table.
            PopulateList();
        }

        base.Render();
    }

    private ViewState GenerateViewState()
    {
        var groups = new List<GroupSpec>();

        foreach (var group in mCrrGroupRepository.GetAll())
        {
            groups.Add(new(group.Label, group.Color, GenerateAircraftEntries(group.Label)));
        }

        // Lines and ViewList are part of the snapshot, so changing either setting also forces a
        // repopulate.
        return new(groups, ViewSettings.Lines, ViewSettings.ViewList);
    }

    private List<AircraftEntrySpec> GenerateAircraftEntries(string group)
    {
        // Only Fdb blocks assigned to this group and having a distance are listed, nearest first.
        // Blocks whose distance is null are dropped.
        var entries = mDataBlockRepository.GetAll()
            .OfType<Fdb>()
            .Where(d => d.CrrGroup == group)
            .Select(d => new
            {
                d.AircraftId,
                Distance = mCrrGroupManager.GetDistance(d.AircraftId)
            })
            .Where(d => d.Distance.HasValue)
            .OrderBy(d => d.Distance)
            .Select(e => new AircraftEntrySpec(e.AircraftId, GetDistanceString(e.Distance!.Value)))
            .ToList();

        return entries;
    }

    private void PopulateList()
    {
        // These lists hold only the nodes of the current build, since GetMouseEventNodes and
        // HandleEvent read them.
        mLabelsAndEntries.Clear();
        mPanels.Clear();

        if (mViewState.ViewList)
        {
            mEntriesWrapper.Children.Clear();
            // When scrolling down is disabled, the list is anchored at the scroll manager's bottom
            // line and filled upward.
            if (!mScrollManager.ScrollDownIsEnabled)
            {
                PopulateBottomUp();
            }
            else
            {
                // We don't show a scroll count input area, meaning we might need to start from a top line.
                PopulateTopDown();
            }

            mListWrapper.Visibility = Visibility.Visible;
            mPanelsWrapper.Visibility = Visibility.Collapsed;
        }
        else
        {
            mPanelsWrapper.Children.Clear();
            PopulatePanels();
            mPanelsWrapper.Visibility = Visibility.Visible;
            mListWrapper.Visibility = Visibility.Collapsed;
        }
    }

    private void PopulateTopDown()
    {
        // Each group counts as Count + 2 lines here: its label, its aircraft and a trailing break.
        // This method reads subIndex within those lines as 0 for the label, 1 to Count for
        // aircraft, and Count + 1 for the break.
        var groupSizes = mViewState.Groups.Select(e => e.Aircraft.Count + 2).ToList();
        BaseScrollManager.GetTopEntry(groupSizes, mScrollManager.TopLine, out int topEntryIndex, out int subIndex);

        var topVisibleLine = mScrollManager.TopLine;
        var addedLines = 0;
        var isFirst = true;
        // Outside max lines, a new group starts only while at least two lines remain. With 5 lines
        // and 3 already added, the break makes 4 and the header makes 5, and
        // BuildGroupColumnTopDown then stops before any aircraft.
        while (topEntryIndex < mViewState.Groups.Count && (IsMaxLines || addedLines + 1 < ViewSettings.Lines))
        {
            var group = mViewState.Groups[topEntryIndex++];
            if (isFirst)
            {
                // When the top line falls on a group's break, that group contributes nothing. Its
                // following group starts at its label, one line further down.
                if (subIndex == group.Aircraft.Count + 1)
                {
                    // This group isn't yet exhausted, but we still are missing our first line.
                    subIndex = 0;
                    topVisibleLine++;
                    continue;
                }
            }
            else
            {
                // Add a break
                mEntriesWrapper.Children.Add(new Text("", mStyles.CrrViewFlightEntry));
                addedLines++;
            }

            // Account for partially scrolled group
            mEntriesWrapper.Children.Add(BuildGroupColumnTopDown(group, Math.Max(0, subIndex - 1), addedLines, out int addedLinesForGroup));
            subIndex = 0;
            addedLines += addedLinesForGroup;
            isFirst = false;
        }

        if (addedLines < 2)
        {
            // No content
            mScrollManager.SetVisibleLines(topVisibleLine, topVisibleLine);
        }
        else
        {
            mScrollManager.SetVisibleLines(topVisibleLine, topVisibleLine + addedLines - 1);
        }
    }

    private void PopulateBottomUp()
    {
        var addedLines = 0;
        var isFirst = true;
        // Groups are visited from last to first. Children are therefore appended bottom to top,
        // and each break is appended before the group above it.
        for (int topEntry = mViewState.Groups.Count - 1; topEntry >= 0 && CanDisplayPreviousEntry(addedLines, topEntry); topEntry--)
        {
            var group = mViewState.Groups[topEntry];
            if (!isFirst)
            {
                // Add a break
                mEntriesWrapper.Children.Add(new Text("", mStyles.CrrViewFlightEntry));
                addedLines++;
            }

            // Passing the lines still free lets the topmost group show only its bottom aircraft.
            mEntriesWrapper.Children.Add(BuildGroupColumnBottomUp(group, ViewSettings.Lines - addedLines, out int addedLinesForGroup));
            addedLines += addedLinesForGroup;
            isFirst = false;
        }

        // The reverse puts the columns back in top-to-bottom order.
        mEntriesWrapper.Children.Reverse();

        if (addedLines < 2)
        {
            // No content
            mScrollManager.SetVisibleLines(mScrollManager.BottomLine, mScrollManager.BottomLine);
        }
        else
        {
            mScrollManager.SetVisibleLines(mScrollManager.BottomLine - addedLines + 1, mScrollManager.BottomLine);
        }
    }

    private bool CanDisplayPreviousEntry(int lineCount, int groupIndex)
    {
        if (IsMaxLines)
        {
            // 21 lines.
            return true;
        }

        // A group with aircraft needs room for a break, a header and at least one aircraft. For
        // example, with 10 lines and 7 used, 9 < 10 allows it: the break makes 8, the header 9,
        // and one aircraft 10. An empty group needs room only for its break and header.
        if (mViewState.Groups[groupIndex].Aircraft.Count != 0)
        {
            return lineCount + 2 < ViewSettings.Lines;
        }

        return lineCount + 1 < ViewSettings.Lines;
    }

    private Column BuildGroupColumnTopDown(GroupSpec group, int topEntry, int currentLine, out int addedLines)
    {
        var column = new Column();

        column.Children.Add(BuildGroupHeader(group.Label, group.Color, topEntry != 0));
        addedLines = 1;

        for (int i = topEntry; i < group.Aircraft.Count; i++)
        {
            // Before each aircraft is added, it checks whether the lines already placed above,
            // plus this group's lines so far, have reached the limit.
            if (!IsMaxLines && currentLine + addedLines >= ViewSettings.Lines)
            {
                break;
            }

            var aircraftEntry = group.Aircraft[i];
            var text = BuildAircraftEntry(aircraftEntry);
            mLabelsAndEntries.Add(text);
            column.Children.Add(text);
            addedLines++;
        }

        return column;
    }

    private Column BuildGroupColumnBottomUp(GroupSpec group, int availableLines, out int addedLines)
    {
        var column = new Column();

        int linesPerGroup;
        if (ViewSettings.Lines == 21)
        {
            linesPerGroup = group.Aircraft.Count;
        }
        else
        {
            // One of the available lines goes to the header. With 3 lines available and 5
            // aircraft, only the last 2 aircraft, the farthest ones, are shown.
            linesPerGroup = Math.Min(group.Aircraft.Count, availableLines - 1);
        }

        // CONT'D marks a group whose upper aircraft are cut off.
        column.Children.Add(BuildGroupHeader(group.Label, group.Color, linesPerGroup < group.Aircraft.Count));
        addedLines = 1;
        for (int i = group.Aircraft.Count - linesPerGroup; i < group.Aircraft.Count; i++)
        {
            var aircraftEntry = group.Aircraft[i];
            var text = BuildAircraftEntry(aircraftEntry);
            mLabelsAndEntries.Add(text);
            column.Children.Add(text);
            addedLines++;
        }

        return column;
    }

    private Row BuildGroupHeader(string label, CrrColor color, bool isContinued)
    {
        var labelFragment = new EramTextFragment(label, mStyles.CrrViewSdlgHeader(color), null, mStyles.CrrViewSdlgHeaderWithSelectionEmphasis(color));
        var labelText = new Text(labelFragment)
        {
            CircumscriptionCursorEmphasisStyle = mStyles.CrrViewCursorSelectionEmphasis,
            Margin = new Margin(0, isContinued ? 1 : 0, 0, 7, mStyles.CrrViewFlightEntry)
        };
        // A non-enter pick selects the group for input, while an enter pick opens a delete popup;
        // see HandleGroupLabelClicked.
        labelText.PickAction = (isEnter) => HandleGroupLabelClicked(isEnter, label, labelText);

        // Headers are collected with the entries so that they take mouse events and are deselected
        // when the popup closes.
        mLabelsAndEntries.Add(labelText);
        var continuedText = new Text("CONT'D", mStyles.CrrViewSdlgHeader(color), 1);

        var row = new Row
        {
            VerticalAlignment = VerticalAlignment.Bottom
        };
        row.Children.Add(labelText);
        if (isContinued)
        {
            row.Children.Add(continuedText);
        }

        return row;
    }

    private Text BuildAircraftEntry(AircraftEntrySpec entry)
    {
        // The ID is left-aligned and the distance right-aligned, each in 7 columns, so "AAL12"
        // with "12.3" fills 14 characters. Composite alignment pads values but never truncates
        // them, so a longer value widens the line.
        var fragment = new EramTextFragment($"{entry.AircraftId,-7}{entry.Distance,7}", mStyles.CrrViewFlightEntry, null, mStyles.CrrViewFlightEntryWithSelectionEmphasis);
        var text = new Text(fragment)
        {
            CircumscriptionCursorEmphasisStyle = mStyles.CrrViewCursorSelectionEmphasis
        };
        // Both pick types open the delete popup for this aircraft.
        text.PickAction = (_) => HandleAircraftEntryClicked(entry.AircraftId, text);

        return text;
    }

    private static string GetDistanceString(double distance)
    {
        // A distance of 999.94 shows as ">999.9", while exactly 999.9 passes through and formats
        // with one decimal place.
        if (distance > 999.9)
        {
            return ">999.9";
        }

        return distance.ToString("F1");
    }

    private void PopulatePanels()
    {
        var rowCount = 0;
        var row = new Row
        {
            Gap = PANEL_SPACING
        };

        foreach (var group in mViewState.Groups)
        {
            var panel = BuildPanel(group);
            row.Children.Add(panel);
            mPanels.Add(panel);
            rowCount++;

            // Panels fill rows of three, so 7 groups give rows of 3, 3 and 1; the last, partial
            // row is added after the loop.
            if (rowCount >= PANELS_PER_ROW)
            {
                mPanelsWrapper.Children.Add(row);
                rowCount = 0;
                row = new()
                {
                    Gap = PANEL_SPACING
                };
            }
        }

        if (row.Children.Count != 0)
        {
            mPanelsWrapper.Children.Add(row);
        }
    }

    private Row BuildPanel(GroupSpec group)
    {
        var panel = new Row
        {
            Border = new(BORDER_WIDTH, mStyles.CrrViewSdlgPanelOutline, mStyles.CrrViewCursorSelectionEmphasis),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = new VerticalMeasurement(2, mStyles.CrrViewSdlgPanelLabel(group.Color), 9),
            MinWidth = new(CHARS_PER_PANEL, mStyles.CrrViewSdlgPanelLabel(group.Color)),
            WidthGrow = 0,
            PickAction = (isEnter) => HandlePanelPicked(isEnter, group.Label)
        };

        var label = new Text(group.Label, mStyles.CrrViewSdlgPanelLabel(group.Color));
        panel.Children.Add(label);

        return panel;
    }

    // Events
    private void HandleGroupLabelClicked(bool isEnter, string groupLabel, Text text)
    {
        if (!isEnter)
        {
            mInputManager.HandleCrrGroupSelected(groupLabel);
            return;
        }

        text.IsSelected = true;
        mSelectedGroupLabel = groupLabel;
        // This checks every Fdb assigned to the group, including those left out of the list for
        // lacking a distance.
        var hasAircraft = mDataBlockRepository.GetAll().OfType<Fdb>().Any(d => d.CrrGroup == groupLabel);
        EventBus.Publish(this, new PopupRequested(hasAircraft ? PopupType.DeleteAllFlightsInCrrGroup : PopupType.DeleteCrrGroup, text, [groupLabel]), EventScope);
    }

    private void HandleAircraftEntryClicked(string aircraftId, Text text)
    {
        text.IsSelected = true;
        mSelectedAircraftId = aircraftId;
        EventBus.Publish(this, new PopupRequested(PopupType.DeleteCrrFlightEntry, text, [aircraftId]), EventScope);
    }

    private void HandlePanelPicked(bool isEnter, string groupLabel)
    {
        // An enter pick on a panel only requests the invalid-enter cursor. Any other pick selects
        // the group.
        if (isEnter)
        {
            EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
            return;
        }

        mInputManager.HandleCrrGroupSelected(groupLabel);
    }

    /// <summary>
    /// Rebuilt on each call from the current scroll areas, labels, entries and panels, followed by
    /// the base nodes.
    /// </summary>
    protected override List<Node> GetMouseEventNodes() => [mScrollPickAreas, ..mLabelsAndEntries, ..mPanels, ..base.GetMouseEventNodes()];

    protected override void Dispose(bool disposing)
    {
        // The guard makes repeated Dispose calls return without unregistering again.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }

    private record GroupSpec(string Label, CrrColor Color, List<AircraftEntrySpec> Aircraft)
    {
        /// <summary>
        /// Records compare List members by reference, so this override compares the aircraft
        /// entries element by element, letting Render see an unchanged group as equal.
        /// </summary>
        public virtual bool Equals(GroupSpec? other)
        {
            if (other is null)
            {
                return false;
            }

            return Label == other.Label && Color == other.Color && Aircraft.SequenceEqual(other.Aircraft);
        }

        public override int GetHashCode() => base.GetHashCode();
    }

    private record ViewState(List<GroupSpec> Groups, int Lines, bool ViewList)
    {
        /// <summary>
        /// Groups are compared in order, so the same groups arriving from the repository in a
        /// different order count as a change and trigger a repopulate.
        /// </summary>
        public virtual bool Equals(ViewState? other)
        {
            if (other is null)
            {
                return false;
            }

            return Lines == other.Lines && ViewList == other.ViewList && Groups.SequenceEqual(other.Groups);
        }

        public override int GetHashCode() => base.GetHashCode();
    }

    /// <summary>
    /// Both members are strings, so the default record equality compares entries by value inside
    /// SequenceEqual.
    /// </summary>
    private sealed record AircraftEntrySpec(string AircraftId, string Distance);
}
