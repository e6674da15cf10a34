/*
 * Shows the active checklist (emergency or position relief) from the facility's ERAM configuration
 * as a column of selectable text lines inside a pageable list view. Render rebuilds the entry list
 * when the active checklist differs from the one last built, asks the page scroll manager whether
 * the visible window changed, and only then refills the visible column before the base class
 * draws. Hiding the view clears the active checklist, which is also what makes it visible again
 * when set. ChecklistViewSettings supplies the line count and display levels the view reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Ui.Sounds;
using static Quamerio.Nas.Crc.Ui.Displays.Eram.DisplayPrecedenceManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class ViewChecklist : ViewListBase
{
    /// <summary>
    /// A setting of 21 lines counts as the maximum, and PopulateList then shows every entry with no
    /// paging.
    /// </summary>
    private bool IsMaxLines => ViewSettings.Lines == 21;
    private const int LINE_SPACING = 1;

    protected override ChecklistViewSettings ViewSettings => DisplaySettings.ChecklistViewSettings;

    protected override bool IsVisible
    {
        get => DisplaySettings.ActiveChecklist != ChecklistType.None;
        // Only hiding has an effect; visibility follows DisplaySettings.ActiveChecklist, so
        // setting true here changes nothing.
        set
        {
            if (!value) DisplaySettings.ActiveChecklist = ChecklistType.None;
        }
    }

    protected override IMenuParameters MenuParameters => new ChecklistViewMenuParameters(DisplaySettings.ActiveChecklist == ChecklistType.Emergency ? "EMRG CHK" : "POS CHK");

    /// <summary>
    /// Counts the visible column, not mAllEntries, so this stays false until PopulateList has added
    /// rows.
    /// </summary>
    protected override bool HasContent => mEntriesWrapper.Children.Count != 0;

    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly PageScrollManager mScrollManager;
    private readonly Column mEntriesWrapper;

    /// <summary>
    /// Records which checklist mAllEntries was built for; Render rebuilds when this no longer
    /// matches the display settings.
    /// </summary>
    private ChecklistType mCurrentChecklist;

    private Data.Facilities.EramConfiguration EramConfiguration => mDisplayContext.Facility.EramConfiguration;
    private readonly List<Text> mAllEntries = [];

    public ViewChecklist(EramDisplayContext displayContext, ISoundManager soundManager, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager)
        : base(DisplayPrecedence.OpaqueChecklistView,
            DisplayPrecedence.SemiTransparentChecklistView,
            PickPrecedenceManager.PickPrecedence.OpaqueChecklistView,
            PickPrecedenceManager.PickPrecedence.SemiTransparentChecklistView,
            styleManager.CheckListViewHeaderOpaque,
            styleManager.CheckListViewMenuPickAreaOpaque,
            styleManager.CheckListViewSuppressionPickAreaOpaque,
            styleManager.CheckListViewHeaderTransparent,
            styleManager.CheckListViewMenuPickAreaTransparent,
            styleManager.CheckListViewSuppressionPickAreaTransparent,
            styleManager.CheckListViewBorder,
            styleManager.CheckListViewMoveFrame, displayContext,
            soundManager, styleManager, Menus.MenuType.ChecklistView)
    {
        mScrollManager = new PageScrollManager(EventScope);

        // The entries column and the scroll pick areas sit side by side in one row added to the
        // list contents.
        var entriesRow = new Row();
        mEntriesWrapper = new Column
        {
            Padding = new Padding(0.5, 0.5, 0.5, 0.5, mStyles.CheckListViewEntryInactive),
            Gap = LINE_SPACING
        };
        entriesRow.Children.Add(mEntriesWrapper);

        mScrollPickAreas = new ScrollPickAreas(mStyles.CheckListViewScrollPickAreasDeemphasized, mStyles.CheckListViewScrollPickAreasEmphasized,
            mStyles.CheckListViewMenuCursorEmphasis, mScrollManager, autoRepeatManager);
        entriesRow.Children.Add(mScrollPickAreas);

        mListContents.Children.Add(entriesRow);
    }

    public override void Render()
    {
        if (!IsVisible) return;

        var contentChanged = false;
        // A changed checklist rebuilds entries and resets scrolling so the new list starts at its
        // first line.
        if (mCurrentChecklist != DisplaySettings.ActiveChecklist)
        {
            BuildChecklist();
            mScrollManager.ScrollToTop();
            contentChanged = true;
        }

        // The OR keeps a rebuild's repopulation even when the scroll manager reports no change of
        // its own.
        contentChanged |= mScrollManager.QueryScrollStateChanged(mAllEntries.Count, ViewSettings.Lines, IsMaxLines);

        if (contentChanged) PopulateList();

        base.Render();
    }

    private void BuildChecklist()
    {
        mCurrentChecklist = DisplaySettings.ActiveChecklist;
        mAllEntries.Clear();

        // Any other type, such as None, leaves mAllEntries empty and the title unchanged.
        switch (mCurrentChecklist)
        {
            case ChecklistType.Emergency:
                // Entries are right-padded to the longest one so all lines share a width; with
                // entries of 8 and 6 characters, the 6-character one gains 2 trailing spaces.
                var longestEntry = EramConfiguration.EmergencyChecklist.Max(e => e.Length);
                mAllEntries.AddRange(EramConfiguration.EmergencyChecklist.Select(e => BuildEntry(e, longestEntry)));
                SetTitle("EMERG CHECK");
                break;
            case ChecklistType.PositionRelief:
                longestEntry = EramConfiguration.PositionReliefChecklist.Max(e => e.Length);
                mAllEntries.AddRange(EramConfiguration.PositionReliefChecklist.Select(e => BuildEntry(e, longestEntry)));
                SetTitle("POS CHECK");
                break;
        }
    }

    private void PopulateList()
    {
        mEntriesWrapper.Children.Clear();

        // At the maximum line count all entries are added regardless of TopLine.
        if (IsMaxLines)
        {
            mEntriesWrapper.Children.AddRange(mAllEntries);
            return;
        }

        mEntriesWrapper.Children.AddRange(
            mAllEntries.Skip(mScrollManager.TopLine).Take(ViewSettings.Lines));
    }

    private Text BuildEntry(string entry, int padding)
    {
        var text = new Text(new EramTextFragment(entry.PadRight(padding), mStyles.CheckListViewEntryInactive,
            null, mStyles.CheckListViewEntryActive))
        {
            CircumscriptionCursorEmphasisStyle = mStyles.CursorSelectionEmphasis
        };
        // Each click flips this entry's selection; the lambda captures the Text it belongs to.
        text.PickAction = _ => text.IsSelected = !text.IsSelected;
        return text;
    }

    /// <summary>
    /// Scroll pick areas come first, then only the currently visible entries, then the base view's
    /// nodes.
    /// </summary>
    protected override List<Node> GetMouseEventNodes() => [mScrollPickAreas, ..mEntriesWrapper.Children, ..base.GetMouseEventNodes()];
}

public class ChecklistViewSettings : ViewListMenuSettingsBase
{
    /// <summary>
    /// Defaults to 21, the value IsMaxLines treats as showing the whole checklist.
    /// </summary>
    public int Lines { get; set; } = 21;
    public int FontSize { get; set; } = 2;
    public int HighlightBrightness { get; set; } = 40;
    public int Brightness { get; set; } = 76;
}
