/*
 * Builds the altitude menu for a data block: four labelled pick areas above a scrolling list of
 * altitude values that shows seven lines at a time. OnOpen reads the track and flight plan for the
 * block's aircraft, chooses which labelled areas are visible and rebuilds the full list.
 * PopulateAltitudes copies only the current page into the visible column, and Render repeats that
 * whenever the scroll manager reports a change. Picks either toggle a mode (LOCAL TALT or
 * PROCEDURE, never both) or send a command string through the input manager and close the menu.
 * The chosen mode decides which command an altitude pick sends.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;

public class ViewAltitudeMenu : BaseFdbMenu
{
    /// <summary>
    /// Vertical gap between altitude rows in the scrolling column.
    /// </summary>
    private const int LINE_SPACING = 1;

    /// <summary>
    /// Page size of the altitude list: PopulateAltitudes takes this many entries, and Render passes
    /// it to the scroll manager.
    /// </summary>
    private const int MAX_LINES = 7;

    private const int BORDER_WIDTH = 1;

    /// <summary>
    /// Every altitude entry for the open track, top to bottom; only a MAX_LINES slice of it is in
    /// the visible column at a time.
    /// </summary>
    private readonly List<AltitudeValuePickArea> mAllAltitudes = [];

    private readonly ITrackRepository mTrackRepository;

    private readonly IFlightPlanRepository mFlightPlanRepository;

    private readonly IInputManager mInputManager;

    private readonly MenuPickArea mFlightPlanAssignedAltitudePickArea;

    private readonly MenuPickArea mInterimAltitudePickArea;

    private readonly MenuPickArea mLocalInterimAltitudePickArea;

    private readonly MenuPickArea mProcedureAltitudePickArea;

    private readonly Row mScrollWrapper;

    private readonly ScrollPickAreas mScrollPickAreas;

    private readonly PageScrollManager mScrollManager;

    private readonly Column mAltitudesWrapper;

    private Track mTrack;

    private FlightPlan mFlightPlan;

    /// <summary>
    /// The entry marked as the current value; GetCursorRepositionPoint falls back to it when no
    /// labelled area is shown.
    /// </summary>
    private AltitudeValuePickArea mSelectedAltitude;

    public ViewAltitudeMenu(
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        EramDisplayContext displayContext,
        IStyleManager styleManager,
        IAutoRepeatManager autoRepeatManager,
        IInputManager inputManager) :
        base(FdbMenuType.Altitude, displayContext, styleManager)
    {
        mInputManager = inputManager;
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;

        mScrollManager = new PageScrollManager(EventScope);

        mFlightPlanAssignedAltitudePickArea = new MenuPickArea("FP", mStyles)
        {
            PickAction = _ => HandleFlightPlanAssignedAltitudePickAreaPicked()
        };

        mInterimAltitudePickArea = new MenuPickArea("T", mStyles)
        {
            PickAction = _ => HandleInterimAltitudePickAreaPicked()
        };

        mLocalInterimAltitudePickArea = new MenuPickArea("LOCAL TALT", mStyles)
        {
            PickAction = _ => HandleLocalInterimAltitudePickAreaPicked()
        };

        mProcedureAltitudePickArea = new MenuPickArea("PROCEDURE", mStyles)
        {
            PickAction = _ => HandleProcedureAltitudePickAreaPicked()
        };

        mContents.Children.Add(mFlightPlanAssignedAltitudePickArea);
        mContents.Children.Add(mInterimAltitudePickArea);
        mContents.Children.Add(mLocalInterimAltitudePickArea);
        mContents.Children.Add(mProcedureAltitudePickArea);

        // The negative left margin equals the left padding and border width, so the bordered
        // scroll box lines up with the edge of the content above it.
        mScrollWrapper = new Row
        {
            Padding = new Padding(
                BORDER_WIDTH,
                0,
                0,
                0),
            Margin = new Margin(
                -BORDER_WIDTH,
                0,
                0,
                0),
            Border = new Border(BORDER_WIDTH, mStyles.FdbMenuOutlines)
        };

        // WidthGrow lets the altitude column take the row's spare width, leaving the scroll pick
        // areas at their own size.
        mAltitudesWrapper = new Column
        {
            Padding = new Padding(
                0.5,
                0.5,
                0.5,
                0.5,
                mStyles.FdbMenuCurrentValue),
            Gap = LINE_SPACING,
            WidthGrow = 1
        };

        mScrollWrapper.Children.Add(mAltitudesWrapper);
        mScrollPickAreas = new ScrollPickAreas(
            mStyles.CheckListViewScrollPickAreasDeemphasized,
            mStyles.CheckListViewScrollPickAreasEmphasized,
            mStyles.CheckListViewMenuCursorEmphasis,
            mScrollManager,
            autoRepeatManager);
        mScrollWrapper.Children.Add(mScrollPickAreas);
        mContents.Children.Add(mScrollWrapper);
    }

    protected override bool OnOpen()
    {
        // Both the track and the flight plan are needed by the builders and handlers below, so the
        // menu does not open if either lookup fails.
        var track = mTrackRepository.Get(mFdb.AircraftId);
        if (track == null)
            return false;

        mTrack = track;

        var flightPlan = mFlightPlanRepository.Get(mFdb.AircraftId);
        if (flightPlan == null)
            return false;

        mFlightPlan = flightPlan;

        // The T label is formatted with D3, so an interim altitude of 80 reads "080 T". It is
        // shown only when both interim values exist, so the null case is never visible.
        mFlightPlanAssignedAltitudePickArea.SetLabel(GetFlightPlanAssignedAltitudeLabel());
        mInterimAltitudePickArea.SetLabel($"{track.InterimAltitude:D3} T");

        // FP is offered only when some track altitude overrides the flight plan value. T is
        // offered only when an interim and a local interim altitude are both set.
        if (track.InterimAltitude != null || track.LocalInterimAltitude != null || track.ProcedureAltitude != null)
            mFlightPlanAssignedAltitudePickArea.Visibility = Visibility.Visible;
        else
            mFlightPlanAssignedAltitudePickArea.Visibility = Visibility.Collapsed;

        if (track.InterimAltitude != null && track.LocalInterimAltitude != null)
            mInterimAltitudePickArea.Visibility = Visibility.Visible;
        else
            mInterimAltitudePickArea.Visibility = Visibility.Collapsed;

        // The list is rebuilt from scratch on every open, so a stale page or selection from an
        // earlier aircraft cannot carry over.
        mAllAltitudes.Clear();
        mAllAltitudes.AddRange(BuildAltitudes(out int currentAltitudeIndex));
        PopulateAltitudes();

        // Both modes start off on each open, so an altitude pick defaults to the interim or
        // assigned command.
        mLocalInterimAltitudePickArea.IsActive = false;
        mProcedureAltitudePickArea.IsActive = false;

        // Moving the top line three rows above the current entry puts that entry in the middle of
        // a seven-line page.
        mScrollManager.SetTopLine(currentAltitudeIndex - 3);

        return true;
    }

    /// <summary>
    /// Measures down past every child above the scroll box and then half of the box itself, which
    /// gives the vertical middle of the altitude list.
    /// </summary>
    protected override int GetYOffset() =>
        base.GetYOffset() +
            mContents.Children
                .TakeWhile(c => c != mScrollWrapper)
                .Sum(c => c.TotalSize.Height) + mScrollWrapper.TotalSize.Height / 2;

    public override void Render()
    {
        if (!IsVisible)
            return;

        // The page is re-sliced only when the scroll state changes, not on every frame.
        if (mScrollManager.QueryScrollStateChanged(mAllAltitudes.Count, MAX_LINES))
            PopulateAltitudes();

        base.Render();
    }

    private void PopulateAltitudes()
    {
        mAltitudesWrapper.Children.Clear();
        mAltitudesWrapper.Children.AddRange(
            mAllAltitudes
                .Skip(mScrollManager.TopLine)
                .Take(MAX_LINES));
    }

    /// <summary>
    /// Walks from 590 down to 10, stepping by 20 while above 410 and by 10 below that (…430, 410,
    /// 400, 390…). The current value is inserted just before the first step it exceeds, so 355
    /// lands between 360 and 350. A value equal to a step is marked on that step instead of being
    /// added twice. A value above 590 ends up first, and one below 10 is appended last. The
    /// interim, local-interim and procedure flags are passed to every entry, not only to the
    /// selected one.
    /// </summary>
    private List<AltitudeValuePickArea> BuildAltitudes(out int currentAltitudeIndex)
    {
        currentAltitudeIndex = 0;
        var current = GetSelectedAltitude(out bool isLocalInterim, out bool isInterim, out bool isProcedure);

        bool didMakeCurrent = false;
        var result = new List<AltitudeValuePickArea>();

        for (int i = 590; i >= 10;)
        {
            if (!didMakeCurrent && current > i)
            {
                mSelectedAltitude = new AltitudeValuePickArea(
                    current,
                    isSelected: true,
                    isInterim,
                    isLocalInterim,
                    isProcedure,
                    mFlightPlan.IsRvsmCapable,
                    HandleAltitudePicked,
                    mStyles);
                result.Add(mSelectedAltitude);

                didMakeCurrent = true;
                currentAltitudeIndex = result.Count - 1;
            }

            var value = new AltitudeValuePickArea(
                i,
                isSelected: current == i,
                isInterim,
                isLocalInterim,
                isProcedure,
                mFlightPlan.IsRvsmCapable,
                HandleAltitudePicked,
                mStyles);
            result.Add(value);

            if (current == i)
                mSelectedAltitude = value;

            if (current == i)
            {
                didMakeCurrent = true;
                currentAltitudeIndex = result.Count - 1;
            }

            // Example: 430 is above 410, so the next value is 410; 410 is not above 410, so the
            // next value is 400.
            i -= i > 410 ? 20 : 10;
        }

        // Only reached when the current value is below 10, because any larger value was placed in
        // the loop.
        if (!didMakeCurrent)
        {
            mSelectedAltitude = new AltitudeValuePickArea(
                current,
                isSelected: true,
                isInterim,
                isLocalInterim,
                isProcedure,
                mFlightPlan.IsRvsmCapable,
                HandleAltitudePicked,
                mStyles);
            result.Add(mSelectedAltitude);

            currentAltitudeIndex = result.Count - 1;
        }

        return result;
    }

    /// <summary>
    /// For a single altitude, the label shows it with an "FP" prefix. Otherwise the raw filed text
    /// is shown, or "NO ALT" when there is none.
    /// </summary>
    private string GetFlightPlanAssignedAltitudeLabel()
    {
        if (mFlightPlan.ParsedAltitude.IsSingle)
            return $"FP {mFlightPlan.ParsedAltitude.Altitude}";

        return mFlightPlan.ParsedAltitude.RawValue ?? "NO ALT";
    }

    /// <summary>
    /// Precedence is local interim, then interim, then procedure, then the filed altitude. At most
    /// one out flag is set, and none is set when the value comes from the flight plan. When nothing
    /// is filed, VFR and VFR-on-top plans fall back to 100 and all other plans to 290.
    /// </summary>
    private int GetSelectedAltitude(out bool isLocalInterim, out bool isInterim, out bool isProcedure)
    {
        isLocalInterim = false;
        isInterim = false;
        isProcedure = false;

        if (mTrack.LocalInterimAltitude != null)
        {
            isLocalInterim = true;
            return mTrack.LocalInterimAltitude.Value;
        }

        if (mTrack.InterimAltitude != null)
        {
            isInterim = true;
            return mTrack.InterimAltitude.Value;
        }

        if (mTrack.ProcedureAltitude != null)
        {
            isProcedure = true;
            return mTrack.ProcedureAltitude.Value;
        }

        if (mFlightPlan.ParsedAltitude.Altitude != null)
            return mFlightPlan.ParsedAltitude.Altitude.Value;

        if (mFlightPlan.ParsedAltitude.IsVfr || mFlightPlan.ParsedAltitude.IsVfrOnTop)
            return 100;

        return 290;
    }

    /// <summary>
    /// Applied to the whole list, not just the visible page, so entries scrolled into view later
    /// already have the right setting. Interim values are hidden while either mode is active.
    /// </summary>
    private void SetInterimAltitudeValueVisibility() =>
        mAllAltitudes.ForEach(a => a.InterimAltitudeValueIsVisible = !mProcedureAltitudePickArea.IsActive && !mLocalInterimAltitudePickArea.IsActive);

    /// <summary>
    /// Uses the same conditions as the visibility rules in OnOpen, so the cursor goes to the
    /// topmost labelled area that is actually shown. With neither shown, it goes to the selected
    /// altitude entry.
    /// </summary>
    protected override Point GetCursorRepositionPoint()
    {
        if (mTrack.LocalInterimAltitude != null && mTrack.InterimAltitude != null)
            return ShiftCursorRepositionPoint(mInterimAltitudePickArea.CursorRepositionLocation);

        if (mTrack.InterimAltitude != null || mTrack.LocalInterimAltitude != null || mTrack.ProcedureAltitude != null)
            return ShiftCursorRepositionPoint(mFlightPlanAssignedAltitudePickArea.CursorRepositionLocation);

        return mSelectedAltitude.CursorRepositionLocation;
    }

    protected override List<Node> GetMouseEventNodes()
    {
        var result = new List<Node>
        {
            mScrollPickAreas,
            mFlightPlanAssignedAltitudePickArea,
            mLocalInterimAltitudePickArea,
            mInterimAltitudePickArea,
            mProcedureAltitudePickArea,
        };

        // Only the children of entries on the current page are hit-tested, because
        // mAltitudesWrapper holds just that slice.
        result.AddRange(mAltitudesWrapper.Children.SelectMany(a => a.Children));
        result.AddRange(base.GetMouseEventNodes());

        return result;
    }

    private void HandleFlightPlanAssignedAltitudePickAreaPicked()
    {
        // Both commands can be sent on one pick when the track has a local interim altitude and
        // also an interim or procedure altitude.
        if (mTrack.InterimAltitude != null || mTrack.ProcedureAltitude != null)
            mInputManager.ExecuteCommand($"QQ {mFlightPlan.Cid}");

        if (mTrack.LocalInterimAltitude != null)
            mInputManager.ExecuteCommand($"QQ L {mFlightPlan.Cid}");

        IsVisible = false;
    }

    private void HandleInterimAltitudePickAreaPicked()
    {
        mInputManager.ExecuteCommand($"QQ L {mFlightPlan.Cid}");
        IsVisible = false;
    }

    /// <summary>
    /// The two modes exclude each other: turning one on always turns the other off, and picking an
    /// active mode again turns it back off.
    /// </summary>
    private void HandleLocalInterimAltitudePickAreaPicked()
    {
        mLocalInterimAltitudePickArea.IsActive = !mLocalInterimAltitudePickArea.IsActive;
        mProcedureAltitudePickArea.IsActive = false;

        SetInterimAltitudeValueVisibility();
    }

    private void HandleProcedureAltitudePickAreaPicked()
    {
        mProcedureAltitudePickArea.IsActive = !mProcedureAltitudePickArea.IsActive;
        mLocalInterimAltitudePickArea.IsActive = false;

        SetInterimAltitudeValueVisibility();
    }

    /// <summary>
    /// An active mode takes priority over the entry's interim flag. Otherwise the value goes out as
    /// an assigned altitude, prefixed "VFR/" or "OTP/" from the flight plan. If both VFR flags are
    /// set, "OTP/" wins because it is checked second. Values are zero-padded to three digits, so 50
    /// becomes "050".
    /// </summary>
    private void HandleAltitudePicked(int value, bool isInterim)
    {
        if (mLocalInterimAltitudePickArea.IsActive)
            mInputManager.ExecuteCommand($"QQ L{value:D3} {mFlightPlan.Cid}");
        else if (mProcedureAltitudePickArea.IsActive)
            mInputManager.ExecuteCommand($"QQ P{value:D3} {mFlightPlan.Cid}");
        else if (isInterim)
            mInputManager.ExecuteCommand($"QQ {value:D3} {mFlightPlan.Cid}");
        else
        {
            string vfrPrefix = "";
            if (mFlightPlan.ParsedAltitude.IsVfr)
                vfrPrefix = "VFR/";
            if (mFlightPlan.ParsedAltitude.IsVfrOnTop)
                vfrPrefix = "OTP/";

            mInputManager.ExecuteCommand($"QZ {vfrPrefix}{value:D3} {mFlightPlan.Cid}");
        }

        IsVisible = false;
    }
}
