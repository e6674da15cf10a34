/*
 * Opens from the speed field of a full data block and lists 31 speeds, 400 down to 100 in steps of
 * 10, seven rows at a time beside the scroll pick areas. Opening needs both the track and the
 * flight plan of the block's aircraft. It marks the row equal to the current speed and scrolls
 * that row, or the nearest lower one, to mid-window. Render rebuilds the visible slice only after
 * a scroll change. A pick sends the QS command and hides the menu.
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
/// Flight data block menu for assigning a speed, 400 down to 100 knots in steps of 10; the picked
/// value is sent as a QS speed entry for the flight plan's Cid.
/// </summary>
public class ViewSpeedMenu : BaseFdbMenu
{
    /// <summary>
    /// Number of speed rows visible at once.
    /// </summary>
    private const int MAX_LINES = 7;

    private readonly ITrackRepository mTrackRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly IInputManager mInputManager;
    private readonly List<SpeedValuePickArea> mAllSpeeds = [];
    private readonly Column mSpeedsWrapper;
    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly PageScrollManager mScrollManager;
    private FlightPlan mFlightPlan = null!;
    private SpeedValuePickArea? mSelectedSpeed;

    public ViewSpeedMenu(ITrackRepository trackRepository, IFlightPlanRepository flightPlanRepository, EramDisplayContext displayContext,
        IStyleManager styleManager, IAutoRepeatManager autoRepeatManager, IInputManager inputManager)
        : base(FdbMenuType.Speed, displayContext, styleManager)
    {
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mInputManager = inputManager;
        mScrollManager = new PageScrollManager(EventScope);

        var scrollWrapper = new Row { Border = new Border(1, mStyles.FdbMenuOutlines) };
        mSpeedsWrapper = new Column { Padding = new Padding(0.5, 0.5, 0.5, 0.5, mStyles.FdbMenuCurrentValue), WidthGrow = 1 };
        mScrollPickAreas = new ScrollPickAreas(mStyles.FdbMenuScrollDownDeemphasized, mStyles.FdbMenuScrollDownEmphasized,
            mStyles.FdbMenuCursorSelectionEmphasis, mScrollManager, autoRepeatManager);
        scrollWrapper.Children.Add(mSpeedsWrapper);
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
        // Digits are pulled from the assigned speed text. If none parse, the ground speed is used,
        // and 250 if there is none.
        var current = int.TryParse(new string((track.AssignedSpeed ?? "").Where(char.IsDigit).ToArray()), out var speed) ? speed : track.GroundSpeed ?? 250;

        mAllSpeeds.Clear();
        mSelectedSpeed = null;
        // Speed v ends up at index (400 - v) / 10; for example, 250 is at index 15.
        for (var value = 400; value >= 100; value -= 10)
        {
            var area = new SpeedValuePickArea(value, false, value == current, HandleSpeedPicked, mStyles);
            mAllSpeeds.Add(area);
            if (value == current)
                mSelectedSpeed = area;
        }

        // With no exact match it takes the first row at or below the current speed: 255 picks 250
        // (index 15), and 450 picks index 0. Below 100 nothing matches and FindIndex gives -1.
        var index = mSelectedSpeed != null ? mAllSpeeds.IndexOf(mSelectedSpeed) : mAllSpeeds.FindIndex(a => a.Speed <= current);
        mScrollManager.SetTopLine(Math.Max(index, 0) - 3);
        Populate();
        return true;
    }

    public override void Render()
    {
        if (!IsVisible)
            return;

        if (mScrollManager.QueryScrollStateChanged(mAllSpeeds.Count, MAX_LINES))
            Populate();

        base.Render();
    }

    private void Populate()
    {
        mSpeedsWrapper.Children.Clear();
        mSpeedsWrapper.Children.AddRange(mAllSpeeds.Skip(mScrollManager.TopLine).Take(MAX_LINES));
    }

    protected override int GetYOffset() => base.GetYOffset() + mContents.TotalSize.Height / 2;

    protected override Point GetCursorRepositionPoint() =>
        mSelectedSpeed?.CursorRepositionLocation ?? mContents.Center;

    protected override List<Node> GetMouseEventNodes()
    {
        var result = new List<Node> { mScrollPickAreas };
        result.AddRange(mSpeedsWrapper.Children.SelectMany(a => a.Children));
        return result;
    }

    private void HandleSpeedPicked(string value)
    {
        // Speed goes after the slash: "250" with Cid "123" sends "QS /250 123".
        mInputManager.ExecuteCommand($"QS /{value} {mFlightPlan.Cid}");
        IsVisible = false;
    }
}
