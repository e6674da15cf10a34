/*
 * Lets the user edit a track's scratchpad text from its data block menu. OnOpen seeds the input
 * area with the current scratchpad and loads the flight plan. Key events go to the input area
 * while the menu is visible. Entered text is checked by IsValid and sent as a command through the
 * input manager, while DELETE sends a clearing command. On invalid text the menu stays open, plays
 * the error sound and shows the error area.
 */
using System.Collections.Generic;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;
using Quamerio.Nas.Crc.Ui.Sounds;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;

public class ViewFreeFormTextMenu : BaseFdbMenu
{
    private const int MIN_TEXT_LENGTH = 1;

    private const int MAX_TEXT_LENGTH = 8;

    private readonly ITrackRepository mTrackRepository;

    private readonly IFlightPlanRepository mFlightPlanRepository;

    private readonly ISoundManager mSoundManager;

    private readonly IInputManager mInputManager;

    private readonly InputArea mInputArea;

    private readonly MenuPickArea mDeletePickArea;

    private readonly InputErrorArea mInputErrorArea;

    private FlightPlan mFlightPlan;

    public ViewFreeFormTextMenu(
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        EramDisplayContext displayContext,
        IStyleManager styleManager,
        ISoundManager soundManager,
        IInputManager inputManager) :
        base(FdbMenuType.FreeFormText, displayContext, styleManager)
    {
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mSoundManager = soundManager;
        mInputManager = inputManager;

        // The input area gets the same maximum length that IsValid enforces, and it calls
        // HandleTextEntered with the finished text.
        mInputArea = new InputArea(MAX_TEXT_LENGTH, HandleTextEntered, mStyles, mSoundManager);
        mDeletePickArea = new MenuPickArea("DELETE", mStyles)
        {
            PickAction = _ => HandleDeleteAreaPicked()
        };
        mInputErrorArea = new InputErrorArea(mStyles);

        mContents.Children.Add(mInputArea);
        mContents.Children.Add(mDeletePickArea);
        mContents.Children.Add(mInputErrorArea);
    }

    public override bool HandleKeyPress(TextInputEventArgs e)
    {
        if (!IsVisible)
            return false;

        // Every key press is claimed while the menu is visible, so typed characters do not reach
        // other handlers.
        mInputArea.HandleKeyPress(e);
        return true;
    }

    public override bool HandleKeyDown(KeyEventArgs e)
    {
        if (!IsVisible)
            return false;

        // Keys the input area does not use go to the base menu's key handling.
        if (mInputArea.HandleKeyDown(e))
            return true;

        return base.HandleKeyDown(e);
    }

    protected override bool OnOpen()
    {
        // The error from an earlier invalid entry is cleared on each open.
        mInputErrorArea.Visibility = Visibility.Collapsed;

        var track = mTrackRepository.Get(mFdb.AircraftId);
        // A track with no scratchpad does not open this menu.
        if (track == null || track.Scratchpad == null)
            return false;

        mInputArea.SetValue(track.Scratchpad);

        var flightPlan = mFlightPlanRepository.Get(mFdb.AircraftId);
        if (flightPlan == null)
            return false;

        mFlightPlan = flightPlan;

        return true;
    }

    /// <summary>
    /// Adds half the input area's height to the base offset.
    /// </summary>
    protected override int GetYOffset() => base.GetYOffset() + mInputArea.TotalSize.Height / 2;

    protected override System.Drawing.Point GetCursorRepositionPoint() => mDeletePickArea.Center;

    protected override List<Node> GetMouseEventNodes()
    {
        var result = new List<Node> { mDeletePickArea };

        result.AddRange(base.GetMouseEventNodes());

        return result;
    }

    public override void Render()
    {
        if (!IsVisible)
            return;

        base.Render();
    }

    /// <summary>
    /// A rejected entry leaves the menu open so the text can be corrected. A valid entry such as
    /// "AB12" sends "QS ", the Delta character, "AB12", a space and the flight plan's Cid, and then
    /// closes the menu.
    /// </summary>
    private void HandleTextEntered(string value)
    {
        if (!IsValid(value))
        {
            mSoundManager.Play(SoundEvent.Error);
            mInputErrorArea.Visibility = Visibility.Visible;
            mRealign = true;
            return;
        }

        mInputManager.ExecuteCommand($"QS {EramChar.Delta.ToChar()}{value} {mFlightPlan.Cid}");
        IsVisible = false;
    }

    private void HandleDeleteAreaPicked()
    {
        mInputManager.ExecuteCommand($"QS * {mFlightPlan.Cid}");
        IsVisible = false;
    }

    /// <summary>
    /// The text must be 1 to 8 characters long, so an empty entry fails the minimum length check,
    /// and it may contain no space.
    /// </summary>
    private static bool IsValid(string value)
    {
        if (value.Length < MIN_TEXT_LENGTH || value.Length > MAX_TEXT_LENGTH)
            return false;

        // No spaces allowed
        if (value.Contains(' '))
            return false;

        return true;
    }
}
