/*
 * Opens from the heading field of a full data block and lists 72 headings, 360 down to 5, seven
 * rows at a time next to the scroll pick areas. On open it looks up the block's track and flight
 * plan and refuses to open if either is missing. It marks the entry equal to the current heading
 * as selected and scrolls so that entry sits mid-window. Each Render rebuilds the visible slice
 * only when the scroll manager reports a change. A pick sends the QS command and hides the menu.
 */
using System.Drawing;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;

/// <summary>
/// Flight data block menu for assigning a heading, 360 down to 5 in steps of 5; the picked value is
/// sent as a QS heading entry for the flight plan's Cid.
/// </summary>
public class ViewHeadingMenu : BaseFdbMenu
{
    /// <summary>
    /// Number of heading rows visible at once; the others are reached by scrolling.
    /// </summary>
    private const int MAX_LINES = 7;

    private readonly ITrackRepository mTrackRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly IInputManager mInputManager;
    private readonly List<HeadingValuePickArea> mAllHeadings = [];
    private readonly Column mHeadingsWrapper;
    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly PageScrollManager mScrollManager;
    private FlightPlan mFlightPlan = null!;
    private HeadingValuePickArea? mSelectedHeading;

    public ViewHeadingMenu(ITrackRepository trackRepository, IFlightPlanRepository flightPlanRepository, EramDisplayContext displayContext,
        IStyleManager styleManager, IAutoRepeatManager autoRepeatManager, IInputManager inputManager)
        : base(FdbMenuType.Heading, displayContext, styleManager)
    {
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mInputManager = inputManager;
        mScrollManager = new PageScrollManager(EventScope);

        var scrollWrapper = new Row { Border = new Border(1, mStyles.FdbMenuOutlines) };
        mHeadingsWrapper = new Column { Padding = new Padding(0.5, 0.5, 0.5, 0.5, mStyles.FdbMenuCurrentValue), WidthGrow = 1 };
        mScrollPickAreas = new ScrollPickAreas(mStyles.FdbMenuScrollDownDeemphasized, mStyles.FdbMenuScrollDownEmphasized,
            mStyles.FdbMenuCursorSelectionEmphasis, mScrollManager, autoRepeatManager);
        scrollWrapper.Children.Add(mHeadingsWrapper);
        scrollWrapper.Children.Add(mScrollPickAreas);
        mContents.Children.Add(scrollWrapper);
    }

    protected override bool OnOpen()
    {
        var track = mTrackRepository.Get(mFdb.AircraftId);
        var flightPlan = mFlightPlanRepository.Get(mFdb.AircraftId);
        if (track == null || flightPlan == null)
            return false;

        mFlightPlan = flightPlan;
        // Only the digits of the assigned heading are kept, so "L090" would parse as 90. With no
        // assigned heading, or no digits, TryParse fails on the empty string and the value comes
        // from the ground track in steps of 5, or 360 without one. A result outside the list, such
        // as 0, leaves no row selected.
        var current = int.TryParse(new string((track.AssignedHeading ?? "").Where(char.IsDigit).ToArray()), out var heading)
            ? heading
            : (int)Math.Round((track.GroundTrack ?? 360) / 5) * 5;

        mAllHeadings.Clear();
        mSelectedHeading = null;
        // Descending order puts heading 360 - 5i at index i; for example, 270 is at index 18.
        for (var value = 360; value >= 5; value -= 5)
        {
            var text = value.ToString("D3");
            var area = new HeadingValuePickArea(value, text, text, HandleHeadingPicked, mStyles) { IsSelected = value == current };
            mAllHeadings.Add(area);
            if (value == current)
                mSelectedHeading = area;
        }

        // With nothing selected the window starts from index 0.
        var index = mSelectedHeading != null ? mAllHeadings.IndexOf(mSelectedHeading) : 0;
        // Starting three rows above the selection puts it on the fourth of seven rows, the middle.
        // For 270 at index 18, the top line is 15.
        mScrollManager.SetTopLine(index - 3);
        Populate();
        return true;
    }

    public override void Render()
    {
        if (!IsVisible)
            return;

        if (mScrollManager.QueryScrollStateChanged(mAllHeadings.Count, MAX_LINES))
            Populate();

        base.Render();
    }

    private void Populate()
    {
        mHeadingsWrapper.Children.Clear();
        // Only the TopLine..TopLine+6 window becomes children, so layout and picking see just
        // those rows.
        mHeadingsWrapper.Children.AddRange(mAllHeadings.Skip(mScrollManager.TopLine).Take(MAX_LINES));
    }

    /// <summary>
    /// Adds half the menu's height so the picked field lines up with the middle of the menu, where
    /// the selected row was scrolled to.
    /// </summary>
    protected override int GetYOffset() => base.GetYOffset() + mContents.TotalSize.Height / 2;

    /// <summary>
    /// Without a selected row the cursor goes to the menu's centre.
    /// </summary>
    protected override Point GetCursorRepositionPoint() =>
        mSelectedHeading?.CursorRepositionLocation ?? mContents.Center;

    /// <summary>
    /// The scroll areas are tried first, then the children of each visible heading row.
    /// </summary>
    protected override List<Node> GetMouseEventNodes()
    {
        var result = new List<Node> { mScrollPickAreas };
        result.AddRange(mHeadingsWrapper.Children.SelectMany(a => a.Children));
        return result;
    }

    private void HandleHeadingPicked(string value)
    {
        // Heading before the slash, then the Cid: value "270" with Cid "123" sends "QS 270/ 123".
        mInputManager.ExecuteCommand($"QS {value}/ {mFlightPlan.Cid}");
        IsVisible = false;
    }
}
