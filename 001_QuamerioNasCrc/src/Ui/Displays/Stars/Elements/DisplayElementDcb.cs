using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
///     Displays and manages the Data Control Block (DCB).
/// </summary>
public partial class DisplayElementDcb : IDisplayElement, IInputSink, IClipsMouse, IDisposable
{
    /// <summary>
    ///     The number of maps shown in the main menu of the DCB.
    /// </summary>
    private const int MAIN_MENU_MAP_COUNT = 6;

    /// <summary>
    ///     The number of maps shown in the maps submenu of the DCB.
    /// </summary>
    private const int MAPS_SUBMENU_MAP_COUNT = 32;

    /// <summary>
    /// The mouse counts as clipped while either a submenu or a button holds the cursor.
    /// </summary>
    public bool IsMouseClipped => mMouseIsSubmenuCaptured || mMouseCaptureButton != null;

    public int InputPriority { get; } = StarsDisplay.Z_DEPTH_DCB;

    /// <summary>
    ///     Boolean indicating whether the instance has been disposed.
    /// </summary>
    private bool mIsDisposed;

    /// <summary>
    ///     The Z coordinate of objects in this element, which is based on the <see cref="InputPriority"/> to avoid Z-fighting.
    /// </summary>
    private readonly double mZCoord;

    /// <summary>
    ///     The menu that this DCB is currently showing.
    /// </summary>
    private DcbMenu mCurrentMenu;

    /// <summary>
    ///     A dictionary of <see cref="DcbButtonKey"/>s to <see cref="DcbButton"/>s for easy reference.
    /// </summary>
    private readonly Dictionary<DcbButtonKey, DcbButton> mButtons = [];

    /// <summary>
    ///     The buttons currently visible on screen.
    /// </summary>
    private readonly List<DcbButton> mVisibleButtons = [];

    /// <summary>
    ///     The button which is currently capturing the mouse, or <c>null</c> if no button is capturing it.
    /// </summary>
    /// <remarks>
    ///     This is stored separately from <see cref="mMouseIsSubmenuCaptured"/> (rather than being the only variable checked)
    ///     to prevent the mouse escaping the submenu when hovering over a button which only partially extends into the submenu
    ///     area, but for which the majority of it is outside the menu area.
    /// </remarks>
    private DcbButton mMouseCaptureButton;

    /// <summary>
    ///     Boolean indicating whether the mouse is currently captured within the current submenu, or <c>false</c> if not.
    /// </summary>
    private bool mMouseIsSubmenuCaptured;

    /// <summary>
    ///     The spinner button which is currently spinning, or <c>null</c> if no buttons are spinning.
    /// </summary>
    private DcbButton mActiveSpinnerButton;

    private DcbButton mMouseOverButton;

    /// <summary>
    ///     The offset in pixels of the currently visible menu.
    /// </summary>
    /// <remarks>
    ///     This is a vertical offset for the <see cref="DcbLocation.Left"/> and <see cref="DcbLocation.Right"/> locations,
    ///     and a horizontal offset for the <see cref="DcbLocation.Top"/> and <see cref="DcbLocation.Bottom"/> locations.
    /// </remarks>
    private int mScrollOffset;

    /// <summary>
    ///     The display context for this display element.
    /// </summary>
    private readonly StarsDisplayContext mDisplayContext;

    /// <summary>
    ///     The display settings owned by the current display context.
    /// </summary>
    private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    ///     The currently displayed preference set.
    /// </summary>
    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

    /// <summary>
    ///     The input manager which handles text input.
    /// </summary>
    private readonly IInputManager mInputManager;

    /// <summary>
    ///     The repository of Nexrad weather data, which lets the display element know what precipitation levels are supported for a given location.
    /// </summary>
    private readonly INexradRepository mNexradRepository;

    /// <summary>
    ///     The manager for STARS preference sets.
    /// </summary>
    private readonly IPrefSetManager mPrefSetManager;

    /// <summary>
    ///     The event scope for this display element.
    /// </summary>
    private int EventScope => DisplaySettings.EventScope;

    /// <summary>
    ///     The settings for this app instance.
    /// </summary>
    private readonly GeneralSettings mGeneralSettings;

    /// <summary>
    ///     How much the mouse scrolled on the DCB.
    /// </summary>
    private int mMouseWheelDelta;

    /// <summary>
    ///     How much the DCB should scroll per mouse wheel event.
    /// </summary>
    private const int SCROLL_DELTA_AMOUNT = 10;

    /// <summary>
    ///     Instantiate a new instance of the <see cref="DisplayElementDcb"/> class, based on the given <see cref="StarsDisplayContext"/>.
    /// </summary>
    public DisplayElementDcb(StarsDisplayContext displayContext, IPrefSetManager prefSetManager,
        IInputManager inputManager, INexradRepository nexradRepository, GeneralSettings generalSettings)
    {
        mDisplayContext = displayContext;
        mPrefSetManager = prefSetManager;
        mInputManager = inputManager;
        mGeneralSettings = generalSettings;
        mNexradRepository = nexradRepository;

        CreateButtons();

        // The Z coordinate is the negated input priority, so -5 here.
        mZCoord = InputPriority * -1;

        // Event handlers receive only events published in this display's scope.
        EventBus.Register(this, EventScope);
    }

    #region Event Handlers

    public void HandleEvent(RangeChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main);
    }

    public void HandleEvent(RangeRingsChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main);
    }

    public void HandleEvent(LeaderSettingsChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main);
    }

    public void HandleEvent(SelectedPrefSetChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main, DcbMenu.Aux, DcbMenu.Maps, DcbMenu.Brite,
            DcbMenu.CharSize, DcbMenu.Pref, DcbMenu.SsaFilter,
            DcbMenu.GiTextFilter, DcbMenu.Atpa);

        // Reset the display backdrop/map non-system video map selection
        mDisplayContext.SetNonDcbRenderArea();

        // Rebuild the menu based off the restored values
        BuildMenu(mCurrentMenu);
    }

    public void HandleEvent(StarsPrefSetCreated evt)
    {
        if (evt.FacilityId == mDisplayContext.PhysicalFacility.Id)
        {
            SetMenuButtonStates(DcbMenu.Pref, DcbMenu.Main);
        }
    }

    public void HandleEvent(StarsPrefSetDeleted evt)
    {
        if (evt.FacilityId == mDisplayContext.PhysicalFacility.Id)
        {
            // Make sure we don't break the currently-displayed prefset, since it's now out of sync with the list of all valid sets.
            if (evt.Id == CurrentPrefSet.Id)
            {
                CurrentPrefSet.Id = null;
                CurrentPrefSet.Name = null;
            }

            SetMenuButtonStates(DcbMenu.Pref, DcbMenu.Main);
        }
    }

    public void HandleEvent(SelectedVideoMapsChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main, DcbMenu.Maps);
    }

    public void HandleEvent(ActiveMapGroupChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main, DcbMenu.Maps);
    }

    public void HandleEvent(VisibleVideoMapListsChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Maps);
    }

    public void HandleEvent(StarsAtpaParameterChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Atpa);
    }

    public void HandleEvent(StarsAtpaAlertConeChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Atpa);
    }

    public void HandleEvent(StarsAtpaMonitorConeChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Atpa);
    }

    public void HandleEvent(StarsWxTogglesChanged evt)
    {
        SetMenuButtonStates(DcbMenu.Main);
    }

    public void HandleEvent(NexradDataUpdated evt)
    {
        SetMenuButtonStates(DcbMenu.Main);
    }

    public void HandleEvent(CenterChanged evt)
    {
        mButtons[DcbButtonKey.MainOffCntr].IsPushed = CurrentPrefSet.DisplayOffCenter;
    }

    public void HandleEvent(DcbShifted evt)
    {
        ToggleMainAux();
    }

    public void HandleEvent(DcbFunctionInitiated evt)
    {
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return;
        }

        // A pending spinner is completed first by passing it a mouse-down, so that starting a new
        // function does not leave a half-finished spin.
        if (mActiveSpinnerButton != null)
        {
            // Cleared first: ending the spin publishes DcbFunctionCompleted, which comes back here.
            var spinner = mActiveSpinnerButton;
            mActiveSpinnerButton = null;
            spinner.HandleMouseDown();
        }

        switch (evt.Function)
        {
            case DcbFunction.OffCenter:
                // The off-centre, leader, range ring and range buttons live on Main. When Aux is
                // showing, Main is built first so the button has bounds and can be clicked.
                if (mCurrentMenu == DcbMenu.Aux)
                {
                    BuildMenu(DcbMenu.Main);
                }

                mButtons[DcbButtonKey.MainOffCntr].HandleMouseDown();
                mDisplayContext.Engine.UpdateDisplay();
                MoveCursorToButton(DcbButtonKey.MainOffCntr);
                break;
            case DcbFunction.LeaderLength:
                if (mCurrentMenu == DcbMenu.Aux)
                {
                    BuildMenu(DcbMenu.Main);
                }

                // Leader, range ring and range are only pushed when not already pushed, so a
                // repeat key press leaves the spinner active. Off-centre always toggles.
                if (!mButtons[DcbButtonKey.MainLdr].IsPushed)
                {
                    mButtons[DcbButtonKey.MainLdr].HandleMouseDown();
                }

                mDisplayContext.Engine.UpdateDisplay();
                MoveCursorToButton(DcbButtonKey.MainLdr);
                break;
            case DcbFunction.RangeRingSpacing:
                if (mCurrentMenu == DcbMenu.Aux)
                {
                    BuildMenu(DcbMenu.Main);
                }

                if (!mButtons[DcbButtonKey.MainRrSpacing].IsPushed)
                {
                    mButtons[DcbButtonKey.MainRrSpacing].HandleMouseDown();
                }

                mDisplayContext.Engine.UpdateDisplay();
                MoveCursorToButton(DcbButtonKey.MainRrSpacing);
                break;
            case DcbFunction.Range:
                if (mCurrentMenu == DcbMenu.Aux)
                {
                    BuildMenu(DcbMenu.Main);
                }

                if (!mButtons[DcbButtonKey.MainRange].IsPushed)
                {
                    mButtons[DcbButtonKey.MainRange].HandleMouseDown();
                }

                mDisplayContext.Engine.UpdateDisplay();
                MoveCursorToButton(DcbButtonKey.MainRange);
                break;
            case DcbFunction.Maps:
                BuildMenu(DcbMenu.Maps);
                MoveCursorToButton(DcbButtonKey.DoneSmall);
                break;
            case DcbFunction.Brite:
                BuildMenu(DcbMenu.Brite);
                MoveCursorToButton(DcbButtonKey.BriteDcb);
                break;
            case DcbFunction.CharSize:
                BuildMenu(DcbMenu.CharSize);
                MoveCursorToButton(DcbButtonKey.CharSizeDataBlocks);
                break;
            case DcbFunction.PrefSet:
                BuildMenu(DcbMenu.Pref);
                MoveCursorToButton(DcbButtonKey.PrefSlot1);
                break;
        }
    }

    public void HandleEvent(DcbFunctionCompleted evt)
    {
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return;
        }

        // Completion ends an active spinner. Otherwise it closes any submenu that holds the mouse
        // and returns to Main.
        if (mActiveSpinnerButton != null)
        {
            // Cleared first: ending the spin publishes DcbFunctionCompleted, which comes back here.
            var spinner = mActiveSpinnerButton;
            mActiveSpinnerButton = null;
            spinner.HandleMouseDown();
        }
        else if (IsMouseClipped)
        {
            BuildMenu(DcbMenu.Main);
        }
    }

    public void HandleEvent(StarsHardwareKeyPressed evt)
    {
        if (!mDisplayContext.HasKeyboardFocus)
        {
            return;
        }

        ProcessSpecialKey(evt.Key);
    }

    #endregion

    #region IDisplayElement Implementation

    public Task Initialize()
    {
        // Catch an edge case where the previously-applied PrefSet doesn't still exist in the facility file
        if (DisplaySettings.CurrentPrefSet.Id != null && !mPrefSetManager.LoadAll().Exists(p => p.Id == DisplaySettings.CurrentPrefSet.Id))
        {
            DisplaySettings.CurrentPrefSet.Id = null;
            DisplaySettings.CurrentPrefSet.Name = null;
        }

        SetMenuButtonStates(DcbMenu.Main, DcbMenu.Aux, DcbMenu.Maps, DcbMenu.Brite, DcbMenu.CharSize, DcbMenu.Pref,
            DcbMenu.SsaFilter, DcbMenu.GiTextFilter,
            DcbMenu.Atpa);
        // The menu is built after all states are set, so the buttons are sized and positioned with
        // their values already in place.
        BuildMenu(DcbMenu.Main); // Done at the end so the buttons are all set accordingly (we don't actually display the menu till lower in code)

        return Task.CompletedTask;
    }

    public bool HandleKeyDown(Avalonia.Input.KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Avalonia.Input.Key.Escape:
                if (mDisplayContext.Settings.IsDcbVisible)
                {
                    if (mActiveSpinnerButton != null)
                    {
                        mActiveSpinnerButton.Cancel();
                        mActiveSpinnerButton = null;
                    }
                    else
                    {
                        // Escape cancels an active spinner, restoring its value. Otherwise it acts
                        // like a completion and closes a capturing submenu. It returns false in
                        // both cases so the key is still handled elsewhere.
                        HandleEvent(new DcbFunctionCompleted(DcbFunction.None));
                    }

                    return false;
                }

                break;
            case Avalonia.Input.Key.F8: // Ctrl+F8 toggles the DCB
                if (e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Control))
                {
                    ProcessSpecialKey(StarsSpecialKey.Dcb);
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Handles the global control shortcuts.
    /// </summary>
    /// <param name="key">The key that fired.</param>
    private void ProcessSpecialKey(StarsSpecialKey key)
    {
        switch (key)
        {
            case StarsSpecialKey.Dcb:
                DisplaySettings.IsDcbVisible = !DisplaySettings.IsDcbVisible;
                if (!DisplaySettings.IsDcbVisible)
                {
                    // Hiding the DCB returns to Main, which also releases any cursor capture. It
                    // cancels any spinner and un-pushes the placement buttons so a later map click
                    // is not taken as a placement.
                    BuildMenu(DcbMenu.Main);
                    mActiveSpinnerButton?.Cancel();
                    mButtons[DcbButtonKey.MainPlaceCntr].IsPushed = false;
                    mButtons[DcbButtonKey.MainPlaceRr].IsPushed = false;
                    mActiveSpinnerButton = null;
                }
                mDisplayContext.Engine.UpdateDisplay();
                break;
        }
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return false;
        }

        // We're only interested in left mouse button clicks when the location is not over the non-DCB/map area (means the user is interacting with the DCB somehow)
        if (e.Button == Avalonia.Input.MouseButton.Left)
        {
            var location = AbsoluteToRelative(e.Location);
            var foundButton = GetActiveButtonFromLocation(location);

            if (foundButton != null)
            {
                foundButton.HandleMouseDown();
                return true;
            }

            // A left click outside every button completes a pending centre placement at the
            // clicked geographic point. The button's second mouse-down un-pushes it.
            if (mButtons[DcbButtonKey.MainPlaceCntr].IsPushed)
            {
                mButtons[DcbButtonKey.MainPlaceCntr].HandleMouseDown();
                mDisplayContext.SetCenter(mDisplayContext.Engine.PointToGeoPoint(e.Location));
                return true;
            }

            if (mButtons[DcbButtonKey.MainPlaceRr].IsPushed)
            {
                mButtons[DcbButtonKey.MainPlaceRr].HandleMouseDown();
                CurrentPrefSet.RangeRingCenter = mDisplayContext.Engine.PointToGeoPoint(e.Location);
                CurrentPrefSet.RangeRingsOffCenter = true;
                SetMenuButtonStates(DcbMenu.Main);
                mDisplayContext.Engine.UpdateDisplay();
                return true;
            }

            return false;
        }

        // Other buttons are consumed over the DCB strip and passed through over the radar area.
        return !mDisplayContext.NonDcbRenderArea.Contains(e.Location);
    }

    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        // Not our display element, discard the action in case someone else needs it
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return false;
        }

        // We're only interested in left mouse button clicks when the location is not over the non-DCB/map area (means the user is interacting with the DCB somehow)
        if (mDisplayContext.NonDcbRenderArea.Contains(e.Location))
        {
            return false;
        }

        if (e.Button == Avalonia.Input.MouseButton.Left)
        {
            var location = AbsoluteToRelative(e.Location);
            var foundButton = GetActiveButtonFromLocation(location);

            if (foundButton != null)
            {
                foundButton.HandleMouseUp();
                return true;
            }

            // A left release anywhere on the strip is consumed, even when it is not over a button.
            return true;
        }

        return false;
    }

    public bool HandleMouseMove(CRCMouseEventArgs e)
    {
        // Not our display element, discard the action in case someone else needs it
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return false;
        }

        // We're only interested in left mouse button clicks when the location is not over the non-DCB/map area (means the user is interacting with the DCB somehow)
        bool isHoveringOverDcb = !mDisplayContext.NonDcbRenderArea.Contains(e.Location);

        DcbButton hoveredButton = null;

        if (isHoveringOverDcb)
        {
            var location = AbsoluteToRelative(e.Location);

            if (GetActiveButtons().FirstOrDefault(b => b.Bounds.Contains(location)) is { } foundButton)
            {
                hoveredButton = foundButton;
            }
        }

        // Leave and enter are sent only when the hovered button changes, and the display is
        // redrawn only then.
        if (hoveredButton != mMouseOverButton)
        {
            mMouseOverButton?.HandleMouseLeave();
            mMouseOverButton = hoveredButton;
            mMouseOverButton?.HandleMouseEnter();
            mDisplayContext.Engine.UpdateDisplay();
        }

        return isHoveringOverDcb;
    }

    /// <summary>
    /// Handles DCB scrolling. IMPORTANT! location is given in the physical display pixel coordinate field!
    /// </summary>
    /// <param name="e">Event args of the mouse wheel event.</param>
    public bool HandleMouseWheel(CRCMouseWheelEventArgs e)
    {
        // Not our display element, discard the action in case someone else needs it
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return false;
        }

        // While a spinner is active, the wheel drives its value instead of scrolling the menu.
        // This happens even when the cursor is outside the DCB.
        if (mActiveSpinnerButton != null)
        {
            if (mGeneralSettings.ReduceMouseWheelScroll)
            {
                // If ReduceMouseWheelScroll is true, the DCB should only scroll every 10 wheel events.
                mMouseWheelDelta += e.Delta.Y > 0 ? 1 : -1;

                // If the delta is not greater than 10 or less than -10, return.
                if (mMouseWheelDelta is <= SCROLL_DELTA_AMOUNT and >= -SCROLL_DELTA_AMOUNT)
                {
                    return true;
                }

                // Since the delta is greater than 10..
                mMouseWheelDelta = 0;
            }

            mActiveSpinnerButton.HandleMouseWheel(e.Delta.Y > 0);
            return true;
        }

        // Only want to process over the DCB
        if (mDisplayContext.NonDcbRenderArea.Contains(e.Location))
        {
            return false;
        }

        // Make a copy to compare with later..
        var scrollOffsetBeforeCalcs = mScrollOffset;

        // Each wheel notch scrolls the menu by 25 pixels, with positive Y scrolling toward offset
        // zero. The result is clamped afterwards by ClampScrollOffset.
        var distanceToScroll = e.Delta.Y > 0 ? 25 : -25;

        // First we need to check whether the cursor is currently locked inside a scrollable DCB submenu, and if so, handle that case.
        if (mMouseIsSubmenuCaptured)
        {
            // A zero-sized clip means no cursor clipping is active. The edge test only applies
            // while a real clip rectangle exists.
            if (GCursor.Clip.Width > 0)
            {
                if (GCursor.Clip.Height > 0)
                {
                    var clip = mDisplayContext.Engine.RectangleToClient(GCursor.Clip);
                    // The shifted clip must keep at least 50 pixels inside the window. For
                    // example, with a width of 1920, a clip whose Left would move to 1880 is
                    // rejected because 1880 + 50 > 1920, and the wheel event is consumed without
                    // scrolling.
                    var offset = 50;

                    // Check if we are at the end of the DCB and if we should scroll.
                    if (CurrentPrefSet.DcbLocation.IsHorizontal())
                    {
                        // Since we are scrolling horizontally, we offset by the distance.
                        clip.Offset(distanceToScroll, 0);

                        // Check if we actually want to scroll; for example, if the left of the DCB is at the left of the window, we don't.
                        if (clip.Left + offset > mDisplayContext.Size.Width || clip.Right - offset < 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Since we are scrolling vertically, we offset by the distance.
                        clip.Offset(0, distanceToScroll);

                        // Check if we actually want to scroll; for example, if the top of the DCB is at the top of the window, we don't.
                        if (clip.Top + offset > mDisplayContext.Size.Height || clip.Bottom - offset < 0)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // Increment the offset and make sure it isn't too high or low
        mScrollOffset += distanceToScroll;
        ClampScrollOffset();

        // If we didn't change anything, don't bother with redraws etc
        if (scrollOffsetBeforeCalcs != mScrollOffset)
        {
            mDisplayContext.Engine.UpdateDisplay();
            // Capture is restored after scrolling because the clip rectangles include
            // mScrollOffset and would otherwise stay at their old screen position.
            RestoreMouseCapture();
        }

        return true;
    }

    public bool HandleMouseLeave()
    {
        mMouseOverButton?.HandleMouseLeave();
        mMouseOverButton = null;

        return false;
    }

    #endregion

    /// <summary>
    ///     Makes sure the <see cref="mScrollOffset"/> doesn't cause the menu to scroll further than it's currently allowed to.
    /// </summary>
    private void ClampScrollOffset()
    {
        // The last visible button is taken to be the furthest one because BuildMenu places buttons
        // in increasing order along the scroll axis.
        if (CurrentPrefSet.DcbLocation.IsHorizontal())
        {
            // Horizontal orientation = scrolling left and right
            var right = mVisibleButtons[^1].Right;
            // The offset is always at most zero and never scrolls past the last visible button.
            // For example, with a width of 1920 and a last button Right of 2400, the offset stays
            // within -480..0. When all buttons fit, the lower bound is positive and the offset
            // becomes 0. This reads mVisibleButtons[^1], so it assumes a menu has been built with
            // at least one button.
            mScrollOffset = Math.Min(0, Math.Max(mScrollOffset, mDisplayContext.Size.Width - right));
        }
        else
        {
            // Vertical orientation = scrolling up and down
            var bottom = mVisibleButtons[^1].Bottom;
            mScrollOffset = Math.Min(0, Math.Max(mScrollOffset, mDisplayContext.Size.Height - bottom));
        }
    }

    /// <summary>
    ///     Gets the DCB buttons that should currently be able to detect interaction.
    /// </summary>
    private IEnumerable<DcbButton> GetActiveButtons()
    {
        return mVisibleButtons.Where(b => b.IsEnabled && !b.IsDimmed);
    }

    /// <summary>
    ///     Gets the (possibly <c>null</c>) clickable DCB button found at the given relative location.
    /// </summary>
    private DcbButton GetActiveButtonFromLocation(Point location)
    {
        return GetActiveButtons().FirstOrDefault(b => b.Bounds.Contains(location));
    }

    public void Render()
    {
        // Not our display element
        if (!mDisplayContext.Settings.IsDcbVisible)
        {
            return;
        }

        // The strip thickness comes from the full-height button shape, laid out for its
        // orientation.
        var extent = CurrentPrefSet.DcbLocation.IsHorizontal() ?
                DcbButtonShape.FullHeight.Size(DcbLocation.Top.IsHorizontal()).Height :
                DcbButtonShape.FullHeight.Size(DcbLocation.Left.IsHorizontal()).Width;
        var rect = CurrentPrefSet.DcbLocation switch
        {
            DcbLocation.Top => new Rectangle(0, 0, mDisplayContext.Size.Width, extent),
            DcbLocation.Bottom => new Rectangle(0, mDisplayContext.Size.Height - extent, mDisplayContext.Size.Width, extent),
            DcbLocation.Left => new Rectangle(0, 0, extent, mDisplayContext.Size.Height),
            DcbLocation.Right => new Rectangle(mDisplayContext.Size.Width - extent, 0, extent, mDisplayContext.Size.Height),
            _ => throw new ApplicationException($"Unsupported DCB location: {CurrentPrefSet.DcbLocation}"),
        };
        mDisplayContext.Engine.RenderQuad(rect, mZCoord, Color.Black);

        // The offset is clamped before drawing because the window may have resized since the last
        // scroll.
        ClampScrollOffset();
        foreach (var button in mVisibleButtons)
        {
            var buttonBounds = button.Bounds;
            switch (CurrentPrefSet.DcbLocation)
            {
                case DcbLocation.Top:
                    buttonBounds.Offset(mScrollOffset, 0);
                    break;
                case DcbLocation.Bottom:
                    // Buttons are drawn at their DCB-relative position, shifted by the scroll
                    // offset and, for Bottom and Right, by the strip's edge position.
                    buttonBounds.Offset(mScrollOffset, mDisplayContext.Size.Height - extent);
                    break;
                case DcbLocation.Left:
                    buttonBounds.Offset(0, mScrollOffset);
                    break;
                case DcbLocation.Right:
                    buttonBounds.Offset(mDisplayContext.Size.Width - extent, mScrollOffset);
                    break;
            }

            button.Render(buttonBounds, mDisplayContext.Engine, mZCoord, CurrentPrefSet.CharSizeDcb, CurrentPrefSet.BrightnessDcb);
        }
    }

    #region Button Handling

    /// <summary>
    ///     Creates every DCB button with its label, spinner range and handlers.
    /// </summary>
    private void CreateButtons()
    {
        CreateButton(DcbButtonKey.Shift, "SHIFT");
        CreateButton(DcbButtonKey.DoneLarge, "DONE");
        CreateButton(DcbButtonKey.DoneSmall, "DONE");
        mButtons[DcbButtonKey.Shift].Click += ButtonShift_Click;
        mButtons[DcbButtonKey.DoneLarge].Click += ButtonDone_Click;
        mButtons[DcbButtonKey.DoneSmall].Click += ButtonDone_Click;

        // Main menu
        CreateSpinner(DcbButtonKey.MainRange, "RANGE\n%value%", 0.125, 256, 1, DcbFunction.Range, ButtonMainRange_Spinning);
        CreateButton(DcbButtonKey.MainPlaceCntr, "PLACE\nCNTR");
        CreateButton(DcbButtonKey.MainOffCntr, "OFF\nCNTR");
        mButtons[DcbButtonKey.MainOffCntr].Toggled += ButtonMainOffCntr_Toggled;
        CreateSpinner(DcbButtonKey.MainRrSpacing, "RR\n%value%", 2, 20, 1, DcbFunction.RangeRingSpacing, (_, e) =>
        {
            CurrentPrefSet.RangeRingSpacing = (int)e.NewValue;
            EventBus.Publish(this, RangeRingsChanged.Instance, EventScope);
        });
        CreateButton(DcbButtonKey.MainPlaceRr, "PLACE\nRR");
        CreateButton(DcbButtonKey.MainRrCntr, "RR\nCNTR");
        mButtons[DcbButtonKey.MainRrCntr].Toggled += ButtonMainRrCntr_Toggled;
        CreateMenuButton(DcbButtonKey.MainMaps, "MAPS", DcbMenu.Maps);
        for (int i = 0; i < MAIN_MENU_MAP_COUNT; i++)
        {
            CreateButton(DcbButtonKey.MainMap1 + i);
            mButtons[DcbButtonKey.MainMap1 + i].Toggled += ButtonMapsMap_Toggled;
        }

        for (int i = 0; i < 6; i++)
        {
            CreateButton(DcbButtonKey.MainWx1 + i, $"WX{i + 1}", i + 1);
            mButtons[DcbButtonKey.MainWx1 + i].Toggled += ButtonWx_Toggled;
        }

        CreateMenuButton(DcbButtonKey.MainBrite, "BRITE", DcbMenu.Brite);
        CreateSpinner(DcbButtonKey.MainLdrDir, "LDR DIR", 1, 9, 1, null, (_, e) =>
        {
            // The keypad centre (5) is not a direction, so the spinner steps over it.
            if ((int)e.NewValue == (int)LeaderDirection.Default)
            {
                e.NewValue += e.NewValue > e.CurrentValue ? 1 : -1;
            }

            CurrentPrefSet.LeaderDirTracked = (LeaderDirection)(int)e.NewValue;
            EventBus.Publish(this, LeaderSettingsChanged.Instance, EventScope);
            mDisplayContext.Engine.UpdateDisplay();
        });
        mButtons[DcbButtonKey.MainLdrDir].FormatButtonLabel += ButtonMainLdrDir_FormatButtonLabel;
        CreateSpinner(DcbButtonKey.MainLdr, "LDR\n%value%", 0, 7, 1, DcbFunction.LeaderLength, ButtonMainLdr_Spinning);
        CreateMenuButton(DcbButtonKey.MainCharSize, "CHAR\nSIZE", DcbMenu.CharSize);
        CreateButton(DcbButtonKey.MainMode, "MODE\nFSL");
        CreateMenuButton(DcbButtonKey.MainPref, "PREF", DcbMenu.Pref);
        CreateButton(DcbButtonKey.MainSite, "SITE\nMULTI");
        CreateMenuButton(DcbButtonKey.MainSsaFilter, "SSA\nFILTER", DcbMenu.SsaFilter);
        CreateMenuButton(DcbButtonKey.MainGiTextFilter, "GI TEXT\nFILTER", DcbMenu.GiTextFilter);

        // Aux menu
        CreateSpinner(DcbButtonKey.AuxVol, "VOL\n%value%", 1, 10, 1, null, null);
        CreateSpinner(DcbButtonKey.AuxHistoryLength, "HISTORY\n%value%", 0, 10, 1, null, ButtonAuxHistory_Spinning);
        CreateSpinner(DcbButtonKey.AuxHistoryRate, "H_RATE\n%value%", 0, 5, 1, null, null);
        CreateButton(DcbButtonKey.AuxCursorHome, "CURSOR\nHOME");
        CreateSpinner(DcbButtonKey.AuxCsrSpd, "CSR SPD\n%value%", 1, 5, 1, null, null);
        CreateButton(DcbButtonKey.AuxMapUncor, "MAP\nUNCOR");
        CreateButton(DcbButtonKey.AuxUncor, "UNCOR");
        CreateButton(DcbButtonKey.AuxBeaconMode2, "BEACON\nMODE-2");
        CreateButton(DcbButtonKey.AuxRtqc, "RTQC");
        CreateButton(DcbButtonKey.AuxMcp, "MCP");
        CreateButton(DcbButtonKey.AuxDcbTop, "DCB\nTOP", DcbLocation.Top);
        CreateButton(DcbButtonKey.AuxDcbLeft, "DCB\nLEFT", DcbLocation.Left);
        CreateButton(DcbButtonKey.AuxDcbRight, "DCB\nRIGHT", DcbLocation.Right);
        CreateButton(DcbButtonKey.AuxDcbBottom, "DCB\nBOTTOM", DcbLocation.Bottom);
        foreach (var key in new[] { DcbButtonKey.AuxDcbTop, DcbButtonKey.AuxDcbLeft, DcbButtonKey.AuxDcbRight, DcbButtonKey.AuxDcbBottom })
        {
            mButtons[key].Toggled += DcbLocationButton_Toggled;
        }

        CreateSpinner(DcbButtonKey.AuxPtlLnth, "PTL\nLNTH", 0, 5, 0.5, null, ButtonAuxPtlLnth_Spinning);
        mButtons[DcbButtonKey.AuxPtlLnth].FormatButtonLabel += ButtonAuxPtlLnth_FormatButtonLabel;
        CreateButton(DcbButtonKey.AuxPtlOwn, "PTL OWN");
        mButtons[DcbButtonKey.AuxPtlOwn].Toggled += ButtonAuxPtlOwn_Toggled;
        CreateButton(DcbButtonKey.AuxPtlAll, "PTL ALL");
        mButtons[DcbButtonKey.AuxPtlAll].Toggled += ButtonAuxPtlAll_Toggled;
        CreateButton(DcbButtonKey.AuxDwellOn, "DWELL\nON");
        CreateMenuButton(DcbButtonKey.AuxTpaAtpa, "TPA/\nATPA", DcbMenu.Atpa);
        CreateButton(DcbButtonKey.AuxTsas, "TSAS");
        CreateButton(DcbButtonKey.AuxTimeLine, "TIME\nLINE");

        // MAPS submenu
        CreateButton(DcbButtonKey.MapsClrAll, "CLR ALL");
        mButtons[DcbButtonKey.MapsClrAll].Click += ButtonMapsClearAll_Click;
        for (int i = 0; i < MAPS_SUBMENU_MAP_COUNT; i++)
        {
            CreateButton(DcbButtonKey.MapsMap1 + i);
            mButtons[DcbButtonKey.MapsMap1 + i].Toggled += ButtonMapsMap_Toggled;
        }

        CreateButton(DcbButtonKey.MapsGeoMaps, "GEO\nMAPS");
        CreateButton(DcbButtonKey.MapsCurrent, "CURRENT");
        mButtons[DcbButtonKey.MapsGeoMaps].Toggled += ButtonMapsList_Toggled;
        mButtons[DcbButtonKey.MapsCurrent].Toggled += ButtonMapsList_Toggled;

        // BRITE submenu; the keys run in BrightnessCategory order
        for (var key = DcbButtonKey.BriteDcb; key <= DcbButtonKey.BriteWxc; key++)
        {
            var category = (BrightnessCategory)(key - DcbButtonKey.BriteDcb);
            CreateButton(key, category.ToString().ToUpper() + " %value%", 0, category.Minimum(), 100, 5, category);
            mButtons[key].Click += SpinnerButton_Click;
            mButtons[key].Spinning += ButtonBrite_Spinning;
        }

        // CHAR SIZE submenu
        CreateSpinner(DcbButtonKey.CharSizeDataBlocks, "DATA\nBLOCKS\n%value%", 0, 5, 1, null, ButtonCharSizeDataBlocks_Spinning);
        CreateSpinner(DcbButtonKey.CharSizeLists, "LISTS\n%value%", 0, 5, 1, null, ButtonCharSizeLists_Spinning);
        CreateSpinner(DcbButtonKey.CharSizeDcb, "DCB\n%value%", 0, 2, 1, null, ButtonCharSizeDcb_Spinning);
        CreateSpinner(DcbButtonKey.CharSizeTools, "TOOLS\n%value%", 0, 5, 1, null, ButtonCharSizeTools_Spinning);
        CreateSpinner(DcbButtonKey.CharSizePos, "POS\n%value%", 0, 5, 1, null, ButtonCharSizePos_Spinning);

        // PREF submenu
        for (var key = DcbButtonKey.PrefSlot1; key <= DcbButtonKey.PrefSlot32; key++)
        {
            CreateButton(key);
            mButtons[key].Click += ButtonPref_Click;
        }

        CreateButton(DcbButtonKey.PrefDefault, "DEFAULT");
        CreateButton(DcbButtonKey.PrefFsstars, "FSSTARS");
        CreateButton(DcbButtonKey.PrefRestore, "RESTORE");
        CreateButton(DcbButtonKey.PrefSave, "SAVE");
        CreateButton(DcbButtonKey.PrefChgPin, "CHG PIN");
        CreateButton(DcbButtonKey.PrefSaveAs, "SAVE AS");
        CreateButton(DcbButtonKey.PrefDelete, "DELETE");
        mButtons[DcbButtonKey.PrefDefault].Click += ButtonPrefDefault_Click;
        mButtons[DcbButtonKey.PrefRestore].Click += ButtonPrefRestore_Click;
        mButtons[DcbButtonKey.PrefSave].Click += ButtonPrefSave_Click;
        mButtons[DcbButtonKey.PrefSaveAs].Click += ButtonPrefSaveAs_Click;
        mButtons[DcbButtonKey.PrefDelete].Click += ButtonPrefDelete_Click;

        // SSA FILTER submenu
        (DcbButtonKey Key, string Text, SsaFields Field)[] ssaButtons =
        [
            (DcbButtonKey.SsaFilterAll, "ALL", SsaFields.All), (DcbButtonKey.SsaFilterWx, "WX", SsaFields.Weather),
            (DcbButtonKey.SsaFilterTime, "TIME", SsaFields.Time), (DcbButtonKey.SsaFilterAltstg, "ALTSTG", SsaFields.AltimeterSetting),
            (DcbButtonKey.SsaFilterStatus, "STATUS", SsaFields.ServiceLevelStatus), (DcbButtonKey.SsaFilterPlan, "PLAN", SsaFields.SectorPlan),
            (DcbButtonKey.SsaFilterRadar, "RADAR", SsaFields.RadarSite), (DcbButtonKey.SsaFilterCodes, "CODES", SsaFields.BeaconCodes),
            (DcbButtonKey.SsaFilterSpc, "SPC", SsaFields.SpcCodes), (DcbButtonKey.SsaFilterSysOff, "SYS OFF", SsaFields.SystemOff),
            (DcbButtonKey.SsaFilterRange, "RANGE", SsaFields.Range), (DcbButtonKey.SsaFilterPtl, "PTL", SsaFields.PtlLength),
            (DcbButtonKey.SsaFilterAltFil, "ALT FIL", SsaFields.AltitudeFilters), (DcbButtonKey.SsaFilterNasIf, "NAS I/F", SsaFields.NasLinkStatus),
            (DcbButtonKey.SsaFilterAirport, "AIRPORT", SsaFields.AirportInfo), (DcbButtonKey.SsaFilterOpMode, "OP MODE", SsaFields.ModeOfOperation),
            (DcbButtonKey.SsaFilterTt, "TT", SsaFields.TestTargets), (DcbButtonKey.SsaFilterWxHist, "WX HIST", SsaFields.WeatherHistory),
            (DcbButtonKey.SsaFilterQl, "QL", SsaFields.QuickLook), (DcbButtonKey.SsaFilterTwOff, "TW OFF", SsaFields.TwOff),
            (DcbButtonKey.SsaFilterConCpl, "CON/CPL", SsaFields.KeyboardConsolidation), (DcbButtonKey.SsaFilterOffInd, "OFF IND", SsaFields.KeyboardOff),
            (DcbButtonKey.SsaFilterCrda, "CRDA", SsaFields.Crda),
        ];
        foreach (var (key, text, field) in ssaButtons)
        {
            CreateButton(key, text, field);
            mButtons[key].Toggled += ButtonSsaFilter_Toggled;
        }

        // GI TEXT FILTER submenu
        for (int i = 0; i < 10; i++)
        {
            var key = DcbButtonKey.GiTextFilterMain + i;
            CreateButton(key, i == 0 ? "MAIN" : $"GI {i}", (GiTextLines)(1 << i));
            mButtons[key].Toggled += (sender, _) =>
            {
                var btn = (DcbButton)sender!;
                var line = (GiTextLines)btn.Tag!;
                CurrentPrefSet.VisibleGiTextLines = btn.IsPushed
                    ? CurrentPrefSet.VisibleGiTextLines.Set(line)
                    : CurrentPrefSet.VisibleGiTextLines.Clear(line);
                mDisplayContext.Engine.UpdateDisplay();
            };
        }

        // ATPA submenu
        CreateButton(DcbButtonKey.AtpaMileage, "ATPA\nMILEAGE\n%value%");
        CreateButton(DcbButtonKey.AtpaIntrailDistance, "INTRAIL\nDIST\n%value%");
        CreateButton(DcbButtonKey.AtpaAlertCones, "ALERT\nCONES\n%value%");
        CreateButton(DcbButtonKey.AtpaMonitorCones, "MONITOR\nCONES\n%value%");
        mButtons[DcbButtonKey.AtpaMileage].Toggled += AtpaMileage_Toggled;
        mButtons[DcbButtonKey.AtpaIntrailDistance].Toggled += AtpaIntrailDistance_Toggled;
        mButtons[DcbButtonKey.AtpaAlertCones].Toggled += AtpaAlertCones_Toggled;
        mButtons[DcbButtonKey.AtpaMonitorCones].Toggled += AtpaMonitorCones_Toggled;
    }

    private void CreateMenuButton(DcbButtonKey key, string text, DcbMenu menu)
    {
        CreateButton(key, text, menu);
        mButtons[key].Click += ButtonChangeMenu_Click;
    }

    /// <summary>
    ///     Creates a spinner; one tagged with a <see cref="DcbFunction"/> publishes its completion when spun.
    /// </summary>
    private void CreateSpinner(DcbButtonKey key, string text, double minValue, double maxValue, double increment,
        DcbFunction? function, EventHandler<SpinningEventArgs>? spinning)
    {
        CreateButton(key, text, minValue, minValue, maxValue, increment, function);
        mButtons[key].Click += SpinnerButton_Click;
        mButtons[key].Spun += SpinnerButton_Spun;
        if (spinning != null)
        {
            mButtons[key].Spinning += spinning;
        }
    }

    /// <summary>
    ///     Creates a DCB button and hooks up its mouse capture events.
    /// </summary>
    private void CreateButton(DcbButtonKey key, string text)
    {
        CreateButton(key, text, 0, 0, 0, 0, null);
    }

    private void CreateButton(DcbButtonKey key)
    {
        CreateButton(key, "", 0, 0, 0, 0, null);
    }

    private void CreateButton(DcbButtonKey key, string text, object tag)
    {
        CreateButton(key, text, 0, 0, 0, 0, tag);
    }

    private void CreateButton(DcbButtonKey key, string text, double startingValue, double minValue, double maxValue)
    {
        CreateButton(key, text, startingValue, minValue, maxValue, 1, null);
    }

    private void CreateButton(DcbButtonKey key, string text, double startingValue, double minValue, double maxValue, double valueIncrement)
    {
        CreateButton(key, text, startingValue, minValue, maxValue, valueIncrement, null);
    }

    private void CreateButton(DcbButtonKey key, string text, double startingValue, double minValue, double maxValue, object tag)
    {
        CreateButton(key, text, startingValue, minValue, maxValue, 1, tag);
    }

    private void CreateButton(DcbButtonKey key, string text, double startingValue, double minValue, double maxValue, double valueIncrement, object tag)
    {
        // Permanently disabled or permanently pushed keys get that state once here.
        // SetMenuButtonStates can later change IsEnabled only for map and pref slot buttons.
        mButtons[key] = new DcbButton(key.Behavior(), minValue, maxValue, valueIncrement, key.DisplayZeroAsOff(), key.IsVerticallyCentered())
        {
            Text = text,
            Value = startingValue,
            Tag = tag,
            IsEnabled = !key.IsPermanentlyDisabled(),
            IsPushed = key.IsPermanentlyPushed()
        };

        mButtons[key].RequestMouseCapture += Button_RequestMouseCapture;
        mButtons[key].ReleaseMouseCapture += Button_ReleaseMouseCapture;
    }

    private void Button_RequestMouseCapture(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        // Before clipping, the scroll offset is shifted so the requesting button is fully inside
        // the window. For example, with a width of 1920 and an offset button spanning 1880..1980,
        // the offset decreases by 60. Only one edge is corrected, so a button wider than the
        // window shows its leading edge.
        var buttonBounds = btn.Bounds;
        if (CurrentPrefSet.DcbLocation.IsHorizontal())
        {
            buttonBounds.Offset(mScrollOffset, 0);
            // Need to force the button into view if part of it appears offset
            if (buttonBounds.Right > mDisplayContext.Size.Width)
            {
                mScrollOffset -= buttonBounds.Right - mDisplayContext.Size.Width;
            }
            else if (buttonBounds.Left < 0)
            {
                mScrollOffset -= buttonBounds.Left;
            }
        }
        else
        {
            buttonBounds.Offset(0, mScrollOffset);
            // Need to force the button into view if part of it appears offset
            if (buttonBounds.Bottom > mDisplayContext.Size.Height)
            {
                mScrollOffset -= buttonBounds.Bottom - mDisplayContext.Size.Height;
            }
            else if (buttonBounds.Top < 0)
            {
                mScrollOffset -= buttonBounds.Top;
            }
        }

        // CaptureMouseInButton reads the updated mScrollOffset, so the offset must be corrected
        // before this call.
        CaptureMouseInButton(btn);
    }

    private void Button_ReleaseMouseCapture(object sender, EventArgs e)
    {
        ReleaseMouse();
    }

    private void ButtonShift_Click(object sender, EventArgs e)
    {
        ToggleMainAux();
    }

    private void SpinnerButton_Spun(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        // If the tag for the button is a DCB function, launch that, otherwise default to doing nothing.
        var function = DcbFunction.None;
        // A spinner's tag, when set, must be a DcbFunction. Completing the spin publishes it so
        // dependent handling can finish. Any other tag type would throw on the cast.
        if (btn.Tag != null)
        {
            function = (DcbFunction)btn.Tag;
        }
        EventBus.Publish(this, new DcbFunctionCompleted(function), EventScope);
    }

    private void SpinnerButton_Click(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        // A spinner becomes active only when it is pushed, and a second click deactivates it. Only
        // one spinner is tracked at a time.
        mActiveSpinnerButton = btn.IsPushed ? btn : null;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonDone_Click(object sender, EventArgs e)
    {
        var function = mCurrentMenu switch
        {
            DcbMenu.Maps => DcbFunction.Maps,
            DcbMenu.Pref => DcbFunction.PrefSet,
            _ => DcbFunction.None,
        };

        if (function != DcbFunction.None)
        {
            EventBus.Publish(this, new DcbFunctionCompleted(function), EventScope);
        }

        // The ATPA submenu returns to Aux. Every other submenu returns to Main after any
        // completion event is published.
        if (mCurrentMenu == DcbMenu.Atpa)
        {
            BuildMenu(DcbMenu.Aux);
            return;
        }

        BuildMenu(DcbMenu.Main);
    }

    private void ButtonMainRange_Spinning(object sender, SpinningEventArgs e)
    {
        double range;
        // The button's own increment only gives a direction. If the new value equals the current
        // one, the range is left unchanged. Otherwise the step is replaced below, so the button's
        // proposed value is overwritten.
        if (e.NewValue.DEquals(e.CurrentValue))
        {
            range = 0;
        }
        else
        {
            if (e.NewValue > e.CurrentValue)
            {
                // Going up, range moves in steps of 0.125 while the current value is at most 1.875
                // and in steps of 1 above that. For example, 1.875 becomes 2.0 and 2.0 becomes
                // 3.0. Going down, the threshold is 2, so 3.0 becomes 2.0, 2.0 becomes 1.875, and
                // 1.875 becomes 1.75. This keeps the fine steps in both directions.
                range = e.CurrentValue <= 1.875 ? 0.125 : 1;
            }
            else
            {
                range = e.CurrentValue <= 2 ? -0.125 : -1;
            }
        }

        // The computed value is written back into the event args so the button displays the same
        // value that is stored in the pref set and sent to the display context.
        e.NewValue = e.CurrentValue + range;
        CurrentPrefSet.Range = e.NewValue;
        mDisplayContext.SetRange(e.NewValue);
    }

    private void ButtonMainOffCntr_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        // When the off-centre button is un-pushed, the view returns to VisibilityCenter. When
        // pushed, it uses the stored display centre, falling back to VisibilityCenter if none is
        // stored.
        var point = !btn.IsPushed ? mDisplayContext.VisibilityCenter : CurrentPrefSet.DisplayCenter ?? mDisplayContext.VisibilityCenter;
        mDisplayContext.SetCenter(point);
    }

    private void ButtonMainRrCntr_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        // The button is pushed when the range rings are centred, so its pushed state is the
        // inverse of RangeRingsOffCenter.
        CurrentPrefSet.RangeRingsOffCenter = !btn.IsPushed;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonChangeMenu_Click(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        if (btn.Tag is not DcbMenu menu)
        {
            return;
        }

        BuildMenu(menu);
    }

    private void ButtonMainLdrDir_FormatButtonLabel(object sender, FormatButtonLabelEventArgs e)
    {
        // Since we only ever want the direction string, we don't use the generic implementation.
        if (sender is not DcbButton btn)
        {
            return;
        }

        // Get the numeric direction and parse it to the correct enum for the string; we want it to be identical to the string in LeaderDirection.
        var value = (int)btn.Value;
        // The spinner's numeric value is parsed as a LeaderDirection member's numeric value. A
        // value with no matching member is still parsed and shows as the number itself.
        var leader = Enum.Parse<LeaderDirection>(value.ToString());
        e.Text = "LDR DIR\n" + leader;
    }

    private void ButtonMainLdr_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.LeaderLength = (int)e.NewValue;
        EventBus.Publish(this, LeaderSettingsChanged.Instance, EventScope);
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonAuxHistory_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.HistoryCount = (int)e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void DcbLocationButton_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        if (btn.Tag is not DcbLocation loc)
        {
            return;
        }

        // Pressing the button for the current location keeps it pushed and does nothing else, so
        // one location button always stays pushed.
        if (loc == CurrentPrefSet.DcbLocation)
        {
            btn.IsPushed = true;
            return;
        }

        CurrentPrefSet.DcbLocation = loc;
        // The offset is reset because an offset along the old axis has no meaning on the new one.
        mScrollOffset = 0; // Reset the offset so we only need one implementation for vertical/horizontal detection

        // Rebuild the DCB / submenu "main"
        BuildMenu(DcbMenu.Aux);
        SetMenuButtonStates(DcbMenu.Aux);
    }

    private void ButtonAuxPtlLnth_FormatButtonLabel(object sender, FormatButtonLabelEventArgs e)
    {
        e.Text = $"PTL\nLNTH\n{(sender is DcbButton btn ? btn.Value.ToString("0.0") : null)}";
    }

    private void ButtonAuxPtlLnth_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.PtlLength = e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonAuxPtlOwn_Toggled(object sender, EventArgs e)
    {
    	CurrentPrefSet.PtlOwn = mButtons[DcbButtonKey.AuxPtlOwn].IsPushed;
    	mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonAuxPtlAll_Toggled(object sender, EventArgs e)
    {
    	CurrentPrefSet.PtlAll = mButtons[DcbButtonKey.AuxPtlAll].IsPushed;
    	mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonMapsClearAll_Click(object sender, EventArgs e)
    {
        CurrentPrefSet.SelectedVideoMapIds.Clear();
        SetMenuButtonStates(DcbMenu.Main, DcbMenu.Maps);
        EventBus.Publish(this, SelectedVideoMapsChanged.Instance, EventScope);
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonMapsMap_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        if (btn.Tag == null)
        {
            return;
        }

        // The button's tag should be the map ID, which is stored here as an int
        int mapId;
        try
        {
            // The tag holds a nullable int map id. Any tag that cannot be converted leaves the
            // selection unchanged.
            mapId = Convert.ToInt32(btn.Tag);
        }
        catch
        {
            return;
        }

        // Removing first and then adding only when pushed keeps each map id in the selection at
        // most once, whatever the previous state.
        CurrentPrefSet.SelectedVideoMapIds.Remove(mapId);
        if (btn.IsPushed)
        {
            CurrentPrefSet.SelectedVideoMapIds.Add(mapId);
        }

        SetMenuButtonStates(DcbMenu.Main, DcbMenu.Maps);

        EventBus.Publish(this, SelectedVideoMapsChanged.Instance, EventScope);
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonMapsList_Toggled(object sender, EventArgs e)
    {
        // The video map list is hidden first. It is shown again only if the toggled button ended
        // up pushed. Geo and Current are mutually exclusive, and un-pushing either one hides the
        // list.
        CurrentPrefSet.VisibleLists = CurrentPrefSet.VisibleLists.Clear(SystemListTypes.VideoMaps);

        if (sender == mButtons[DcbButtonKey.MapsGeoMaps] && mButtons[DcbButtonKey.MapsGeoMaps].IsPushed)
        {
            CurrentPrefSet.SelectedVideoMapListType = VideoMapListType.Geo;
            CurrentPrefSet.VisibleLists = CurrentPrefSet.VisibleLists.Set(SystemListTypes.VideoMaps);
            mButtons[DcbButtonKey.MapsCurrent].IsPushed = false;
        }
        else if (sender == mButtons[DcbButtonKey.MapsCurrent] && mButtons[DcbButtonKey.MapsCurrent].IsPushed)
        {
            CurrentPrefSet.SelectedVideoMapListType = VideoMapListType.Current;
            CurrentPrefSet.VisibleLists = CurrentPrefSet.VisibleLists.Set(SystemListTypes.VideoMaps);
            mButtons[DcbButtonKey.MapsGeoMaps].IsPushed = false;
        }

        EventBus.Publish(this, VisibleVideoMapListsChanged.Instance, EventScope);
    }

    private void ButtonWx_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        if (btn.Tag == null)
        {
            return;
        }

        // The button's tag should be the weather level, which is stored here as an int
        int wx;
        try
        {
            wx = Convert.ToInt32(btn.Tag);
        }
        catch
        {
            return;
        }

        // Only levels 1 to 6 are mapped. Any other tag value is ignored.
        switch (wx)
        {
            case 1:
                DisplaySettings.ShowWx1 = btn.IsPushed;
                break;
            case 2:
                DisplaySettings.ShowWx2 = btn.IsPushed;
                break;
            case 3:
                DisplaySettings.ShowWx3 = btn.IsPushed;
                break;
            case 4:
                DisplaySettings.ShowWx4 = btn.IsPushed;
                break;
            case 5:
                DisplaySettings.ShowWx5 = btn.IsPushed;
                break;
            case 6:
                DisplaySettings.ShowWx6 = btn.IsPushed;
                break;
        }
    }

    private void ButtonBrite_Spinning(object sender, SpinningEventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        if (btn.Tag is not BrightnessCategory category)
        {
            return;
        }

        // Convert.ToInt32 rounds to the nearest integer, with halves going to even, whereas the
        // character-size handlers truncate with a cast.
        int intVal = Convert.ToInt32(e.NewValue);
        switch (category)
        {
            case BrightnessCategory.Dcb:
                CurrentPrefSet.BrightnessDcb = intVal;
                break;
            case BrightnessCategory.Mpa:
                CurrentPrefSet.BrightnessMpa = intVal;
                break;
            case BrightnessCategory.Mpb:
                CurrentPrefSet.BrightnessMpb = intVal;
                break;
            case BrightnessCategory.Fdb:
                CurrentPrefSet.BrightnessFdb = intVal;
                break;
            case BrightnessCategory.Lst:
                CurrentPrefSet.BrightnessLst = intVal;
                break;
            case BrightnessCategory.Pos:
                CurrentPrefSet.BrightnessPos = intVal;
                break;
            case BrightnessCategory.Ldb:
                CurrentPrefSet.BrightnessLdb = intVal;
                break;
            case BrightnessCategory.Oth:
                CurrentPrefSet.BrightnessOth = intVal;
                break;
            case BrightnessCategory.Tls:
                CurrentPrefSet.BrightnessTls = intVal;
                break;
            case BrightnessCategory.Rr:
                CurrentPrefSet.BrightnessRr = intVal;
                break;
            case BrightnessCategory.Cmp:
                CurrentPrefSet.BrightnessCmp = intVal;
                break;
            case BrightnessCategory.Bcn:
                CurrentPrefSet.BrightnessBcn = intVal;
                break;
            case BrightnessCategory.Pri:
                CurrentPrefSet.BrightnessPri = intVal;
                break;
            case BrightnessCategory.Hst:
                CurrentPrefSet.BrightnessHst = intVal;
                break;
            case BrightnessCategory.Wx:
                CurrentPrefSet.BrightnessWx = intVal;
                break;
            case BrightnessCategory.Wxc:
                CurrentPrefSet.BrightnessWxc = intVal;
                break;
        }
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonCharSizeDataBlocks_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.CharSizeDataBlocks = (int)e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonCharSizeLists_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.CharSizeLists = (int)e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonCharSizeDcb_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.CharSizeDcb = (int)e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonCharSizeTools_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.CharSizeTools = (int)e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonCharSizePos_Spinning(object sender, SpinningEventArgs e)
    {
        CurrentPrefSet.CharSizePositionSymbols = (int)e.NewValue;
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonPref_Click(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        if (btn.Tag == null)
        {
            return;
        }

        mPrefSetManager.LoadById(btn.Tag.ToString());
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonSsaFilter_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        // The button's tag should be the field type, which is stored in an SsaFields enum.
        if (btn.Tag is not SsaFields)
        {
            return;
        }

        var type = (SsaFields)btn.Tag;

        // The All button controls its own flag and leaves the individual field bits unchanged.
        if (type == SsaFields.All)
        {
            CurrentPrefSet.AllSsaFieldsVisible = btn.IsPushed;
        }
        else
        {
            if (btn.IsPushed)
            {
                CurrentPrefSet.VisibleSsaFields = CurrentPrefSet.VisibleSsaFields.Set(type);
            }
            else
            {
                CurrentPrefSet.VisibleSsaFields = CurrentPrefSet.VisibleSsaFields.Clear(type);
            }
        }

        mDisplayContext.Engine.UpdateDisplay();
    }

    private void AtpaAlertCones_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        CurrentPrefSet.DisplayTpaAlertCones = btn.IsPushed;
        EventBus.Publish(this, new StarsAtpaAlertConeChanged(CurrentPrefSet.DisplayTpaAlertCones), EventScope);
    }

    private void AtpaMileage_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        CurrentPrefSet.DisplayTpaSize = btn.IsPushed;
    }

    private void AtpaIntrailDistance_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        CurrentPrefSet.DisplayTpaIntrail = btn.IsPushed;
    }

    private void AtpaMonitorCones_Toggled(object sender, EventArgs e)
    {
        if (sender is not DcbButton btn)
        {
            return;
        }

        CurrentPrefSet.DisplayTpaMonitorCones = btn.IsPushed;
        EventBus.Publish(this, new StarsAtpaMonitorConeChanged(CurrentPrefSet.DisplayTpaMonitorCones), EventScope);
    }

    private void ButtonPrefDelete_Click(object sender, EventArgs e)
    {
        mPrefSetManager.DeleteCurrent();
        SetMenuButtonStates(DcbMenu.Pref, DcbMenu.Main);
    }

    private void ButtonPrefSaveAs_Click(object sender, EventArgs e)
    {
        // Make sure we have a free slot first
        if (mPrefSetManager.LoadAll().Count < MAPS_SUBMENU_MAP_COUNT)
        {
            mInputManager.StartCommand(Messaging.Commands.StarsCommandType.SavePrefSetAs);
        }
        else
        {
            mInputManager.SetReadoutAreaContent("NO SLOTS AVAILABLE");
        }

        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonPrefSave_Click(object sender, EventArgs e)
    {
        mPrefSetManager.SaveCurrent();

        mInputManager.SetReadoutAreaContent("PREF SET SAVED");
        mDisplayContext.Engine.UpdateDisplay();
    }

    private void ButtonPrefRestore_Click(object sender, EventArgs e)
    {
        mPrefSetManager.RestoreLast();
        mDisplayContext.Engine.UpdateDisplay();

    }

    private void ButtonPrefDefault_Click(object sender, EventArgs e)
    {
        mPrefSetManager.LoadDefault();
    }

    #endregion

    /// <summary>
    ///     Captures the mouse within the bounds of the current submenu.
    /// </summary>
    private void CaptureMouseInSubmenu()
    {
        mMouseIsSubmenuCaptured = true;

        Rectangle rect;
        // Calculate the bounds of the visible buttons (we need to know where the bounds are first)
        if (CurrentPrefSet.DcbLocation.IsHorizontal())
        {
            // The cursor is confined to the on-screen span of the non-dimmed buttons, trimmed to
            // the window, across the full strip thickness. Dimmed buttons at the ends do not need
            // to be crossed to leave the submenu.
            var left = mVisibleButtons.Where(b => !b.IsDimmed).Min(b => b.Left) + mScrollOffset;
            var right = mVisibleButtons.Where(b => !b.IsDimmed).Max(b => b.Right) + mScrollOffset;

            // DCB is attached to the bottom or top, so we should constrain left -> right.
            if (left < 0)
            {
                left = 0;
            }

            if (right > mDisplayContext.Size.Width)
            {
                right = mDisplayContext.Size.Width;
            }

            int height = DcbButtonShape.FullHeight.Size(CurrentPrefSet.DcbLocation.IsHorizontal()).Height;  // Not variable, single row
            rect = new Rectangle(left, 0, right - left, height);
        }
        else
        {
            var top = mVisibleButtons.Where(b => !b.IsDimmed).Min(b => b.Top) + mScrollOffset;
            var bottom = mVisibleButtons.Where(b => !b.IsDimmed).Max(b => b.Bottom) + mScrollOffset;

            // DCB is attached to the left or right, so we should constrain top -> bottom.
            if (top < 0)
            {
                top = 0;
            }

            if (bottom > mDisplayContext.Size.Height)
            {
                bottom = mDisplayContext.Size.Height;
            }

            int width = DcbButtonShape.FullHeight.Size(CurrentPrefSet.DcbLocation.IsHorizontal()).Width;  // Not variable, single column
            rect = new Rectangle(0, top, width, bottom - top);
        }

        // Button bounds are relative to the DCB. They are converted to absolute client coordinates
        // and then to screen coordinates because the cursor clip works in screen space.
        GCursor.Clip = mDisplayContext.Engine.RectangleToScreen(RelativeToAbsolute(rect));
    }

    /// <summary>
    ///     Captures the mouse within the bounds of the given button.
    /// </summary>
    private void CaptureMouseInButton(DcbButton button)
    {
        mMouseCaptureButton = button;

        // need to get the bounds of the clip area first
        Rectangle rect;
        if (CurrentPrefSet.DcbLocation.IsHorizontal())
        {
            // DCB is attached to the bottom or top, so we should constrain left -> right.
            var left = button.Bounds.Left + mScrollOffset;
            var right = button.Bounds.Right + mScrollOffset;
            // The clip span is trimmed to the window so a partly scrolled-out button cannot clip
            // the cursor off-screen. A button entirely off-screen would give a zero or negative
            // width.
            if (left < 0)
            {
                left = 0;
            }

            if (right > mDisplayContext.Size.Width)
            {
                right = mDisplayContext.Size.Width;
            }

            // Capturing inside a single button takes precedence over the submenu clip.
            // IsMouseClipped stays true while either one is set.
            rect = new Rectangle(left, button.Bounds.Top, right - left, button.Height);
        }
        else
        {
            // DCB is attached to the left or right, so we should constrain top -> bottom.
            var top = button.Bounds.Top + mScrollOffset;
            var bottom = button.Bounds.Bottom + mScrollOffset;
            if (top < 0)
            {
                top = 0;
            }

            if (bottom > mDisplayContext.Size.Height)
            {
                bottom = mDisplayContext.Size.Height;
            }

            rect = new Rectangle(0, top, button.Width, bottom - top);
        }

        GCursor.Clip = mDisplayContext.Engine.RectangleToScreen(RelativeToAbsolute(rect));
    }

    /// <summary>
    ///     Releases the previously-captured mouse.
    /// </summary>
    private void ReleaseMouse()
    {
        // When a button capture and a submenu capture are both active, releasing drops only the
        // button capture and re-clips to the submenu. A second release is needed to free the
        // cursor completely.
        if (mMouseCaptureButton != null) // If both are set only button takes precedence
        {
            mMouseCaptureButton = null;
            if (mMouseIsSubmenuCaptured) // Since we still have submenu capture, re-capture the submenu
            {
                CaptureMouseInSubmenu();
            }
            else // Nul capture
            {
                // An empty rectangle is used as the clip value meaning no clipping.
                GCursor.Clip = new Rectangle();
            }
        }
        else if (mMouseIsSubmenuCaptured)
        {
            mMouseIsSubmenuCaptured = false;
            GCursor.Clip = new Rectangle();
        }
    }

    /// <summary>
    ///     Re-captures the mouse in whatever the previously-captured area was (button or submenu).
    /// </summary>
    /// <remarks>
    ///     This is called after something has fired which would normally (e.g. for the keyboard) cause the mouse to disappear entirely.
    ///     Known bugs: calling this while the mouse is captured won't do anything when scrolling up and down.
    /// </remarks>
    public void RestoreMouseCapture()
    {
        if (mMouseCaptureButton != null)
        {
            CaptureMouseInButton(mMouseCaptureButton);
        }
        else if (mMouseIsSubmenuCaptured)
        {
            CaptureMouseInSubmenu();
        }
    }

    /// <summary>
    /// Converts a relative location on the DCB to an absolute one that exists on the screen.
    /// </summary>
    /// <param name="rect">The rectangle to convert.</param>
    /// <returns>The converted rectangle.</returns>
    private Rectangle RelativeToAbsolute(Rectangle rect)
    {
        switch (CurrentPrefSet.DcbLocation)
        {
            case DcbLocation.Top:
                // The DCB is at the top of the display so the relative coords are already correct.
                return rect;
            case DcbLocation.Bottom:
                // The DCB is at the bottom of the display so we offset it down by the radar location... basically, if the map is 1080px high, and the display element
                // is 60px, then the maximum rect.Y is 1020. So we add the map height to get 1080px.
                return new Rectangle(rect.X, mDisplayContext.NonDcbRenderArea.Height + rect.Y, rect.Width, rect.Height);
            case DcbLocation.Left:
                // The DCB is at the left of the display so the relative coords are already correct.
                return rect;
            case DcbLocation.Right:
                // The DCB is at the right of the display so we offset it right by the radar location. Fix as above.
                return new Rectangle(mDisplayContext.NonDcbRenderArea.Width + rect.X, rect.Y, rect.Width, rect.Height);
            default:
                throw new ApplicationException($"Unsupported DCB location: {CurrentPrefSet.DcbLocation}");
        }
    }

    /// <summary>
    /// Converts an absolute location on the screen to a relative one that exists "virtually" on the DCB.
    /// </summary>
    /// <param name="point">The point to convert.</param>
    /// <returns>The converted point.</returns>
    private Point AbsoluteToRelative(Point point)
    {
        switch (CurrentPrefSet.DcbLocation)
        {
            case DcbLocation.Top:
                // The DCB is at the top of the display so the relative coords are already correct.
                // Since there is also horizontal scrolling, we still need to take the mScrollOffset into account.
                point.Offset(-mScrollOffset, 0);
                return point;
            case DcbLocation.Bottom:
                // The DCB is at the bottom of the display so we offset it down by the radar location. Inverse of RelativeToAbsolutePoint.
                point.Offset(-mScrollOffset, 0);
                // This is the inverse of RelativeToAbsolute for the Bottom location: the scroll
                // offset is removed and the radar area height is subtracted, giving a DCB-relative
                // point.
                return new Point(point.X, point.Y - mDisplayContext.NonDcbRenderArea.Height);
            case DcbLocation.Left:
                // The DCB is at the left of the display so the relative coords are already correct.
                // Since there is also vertical scrolling, we still need to take the mScrollOffset into account.
                point.Offset(0, -mScrollOffset);
                return point;
            case DcbLocation.Right:
                // The DCB is at the right of the display so we offset it right by the radar location.
                point.Offset(0, -mScrollOffset);
                // Right location: the scroll offset is removed vertically and the radar area width
                // is subtracted, mirroring the Bottom case on the other axis.
                return new Point(point.X - mDisplayContext.NonDcbRenderArea.Width, point.Y);
            default:
                throw new ApplicationException($"Unsupported DCB location: {CurrentPrefSet.DcbLocation}");
        }
    }

    /// <summary>
    ///     Moves the cursor to the center of the specified DCB button.
    /// </summary>
    /// <param name="key"></param>
    private void MoveCursorToButton(DcbButtonKey key)
    {
        // Bounds are in unscrolled DCB coordinates, so they are shifted by mScrollOffset and the
        // Bottom/Right edge offset. The cursor is placed at the button's centre.
        var bounds = mButtons[key].Bounds;
        if (CurrentPrefSet.DcbLocation.IsHorizontal())
        {
            bounds.Offset(mScrollOffset, 0);
        }
        else
        {
            bounds.Offset(0, mScrollOffset);
        }

        var point = mDisplayContext.Engine.PointToScreen(RelativeToAbsolute(bounds).Location);
        point.Offset(mButtons[key].Width / 2, mButtons[key].Height / 2);
        GCursor.Position = point;
    }

    #region Button State Management

    /// <summary>
    /// Sets all the button states based on the <see cref="StarsDisplayContext"/> whenever a setting changes.
    /// </summary>
    private void SetMenuButtonStates(params DcbMenu[] menus)
    {
        if (menus.Contains(DcbMenu.Main))
        {
            // Range
            mButtons[DcbButtonKey.MainRange].Value = CurrentPrefSet.Range;

            // Range ring labels
            mButtons[DcbButtonKey.MainRrSpacing].Value = CurrentPrefSet.RangeRingSpacing;

            // Video map buttons
            int i = 0;
            // The first MAIN_MENU_MAP_COUNT (6) ids of the active group appear on the main menu.
            // The maps submenu shows the ids after these, up to 32. A null id or an unknown map
            // leaves its slot blank.
            foreach (var id in mDisplayContext.ActiveMapGroup.MapIds.Take(MAIN_MENU_MAP_COUNT))
            {
                // The MainMap1..MainMap6 keys must be consecutive enum values because slot keys
                // are computed by integer addition. The same rule applies to MapsMap1 and
                // PrefSlot1 below.
                var key = DcbButtonKey.MainMap1 + i;
                if (id != null)
                {
                    var map = mDisplayContext.VideoMaps.GetValueOrDefault((int)id);
                    if (map != null)
                    {
                        if (string.IsNullOrEmpty(map.ShortName))
                        {
                            // A map with no short name is given "???" in place. This changes the
                            // shared map object, not just the label.
                            map.ShortName = "???";
                        }

                        mButtons[key].Text = $"{(int)id}\n{map.ShortName.ToUpper()}";
                        mButtons[key].Tag = id;
                        // Maps marked StarsAlwaysVisible show as pushed and are disabled so they
                        // cannot be deselected. Blank slots leave IsEnabled as it was.
                        mButtons[key].IsPushed = CurrentPrefSet.SelectedVideoMapIds.Contains((int)id) || map.StarsAlwaysVisible;
                        mButtons[key].IsEnabled = !map.StarsAlwaysVisible;
                    }
                    else
                    {
                        mButtons[key].Text = null;
                        mButtons[key].Tag = null;
                        mButtons[key].IsPushed = false;
                    }
                }
                else
                {
                    mButtons[key].Text = null;
                    mButtons[key].Tag = null;
                    mButtons[key].IsPushed = false;
                }

                i++;
                if (i == MAIN_MENU_MAP_COUNT)
                {
                    break;
                }
            }

            // Fill the remaining buttons with empties
            for (; i < MAIN_MENU_MAP_COUNT; i++)
            {
                var key = DcbButtonKey.MainMap1 + i;
                mButtons[key].Text = null;
                mButtons[key].Tag = null;
                mButtons[key].IsPushed = false;
            }

            // Wx
            mButtons[DcbButtonKey.MainWx1].IsPushed = DisplaySettings.ShowWx1;
            mButtons[DcbButtonKey.MainWx2].IsPushed = DisplaySettings.ShowWx2;
            mButtons[DcbButtonKey.MainWx3].IsPushed = DisplaySettings.ShowWx3;
            mButtons[DcbButtonKey.MainWx4].IsPushed = DisplaySettings.ShowWx4;
            mButtons[DcbButtonKey.MainWx5].IsPushed = DisplaySettings.ShowWx5;
            mButtons[DcbButtonKey.MainWx6].IsPushed = DisplaySettings.ShowWx6;

            // Each weather level is queried twice, once for the label and once for IsAvailable.
            // Both reflect the repository state for the radar facility at the time of the call.
            mButtons[DcbButtonKey.MainWx1].Text = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel1, mDisplayContext.RadarFacility.Id) ? "WX1\nAVL" : "WX1\n";
            mButtons[DcbButtonKey.MainWx2].Text = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel2, mDisplayContext.RadarFacility.Id) ? "WX2\nAVL" : "WX2\n";
            mButtons[DcbButtonKey.MainWx3].Text = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel3, mDisplayContext.RadarFacility.Id) ? "WX3\nAVL" : "WX3\n";
            mButtons[DcbButtonKey.MainWx4].Text = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel4, mDisplayContext.RadarFacility.Id) ? "WX4\nAVL" : "WX4\n";
            mButtons[DcbButtonKey.MainWx5].Text = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel5, mDisplayContext.RadarFacility.Id) ? "WX5\nAVL" : "WX5\n";
            mButtons[DcbButtonKey.MainWx6].Text = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel6, mDisplayContext.RadarFacility.Id) ? "WX6\nAVL" : "WX6\n";

            mButtons[DcbButtonKey.MainWx1].IsAvailable = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel1, mDisplayContext.RadarFacility.Id);
            mButtons[DcbButtonKey.MainWx2].IsAvailable = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel2, mDisplayContext.RadarFacility.Id);
            mButtons[DcbButtonKey.MainWx3].IsAvailable = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel3, mDisplayContext.RadarFacility.Id);
            mButtons[DcbButtonKey.MainWx4].IsAvailable = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel4, mDisplayContext.RadarFacility.Id);
            mButtons[DcbButtonKey.MainWx5].IsAvailable = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel5, mDisplayContext.RadarFacility.Id);
            mButtons[DcbButtonKey.MainWx6].IsAvailable = mNexradRepository.StarsPrecipitationAvailableForLevel(Weather.PrecipitationLevel.StarsLevel6, mDisplayContext.RadarFacility.Id);

            // Leaders
            mButtons[DcbButtonKey.MainLdrDir].Value = (int)CurrentPrefSet.LeaderDirTracked;
            mButtons[DcbButtonKey.MainLdr].Value = CurrentPrefSet.LeaderLength;

            // Pref
            if (CurrentPrefSet.Id != null && CurrentPrefSet.Name != null)
            {
                var displayName = CurrentPrefSet.Name;
                // Pref set names are shown with at most 6 characters. For example, "MORNING" is
                // shown as "MORNIN".
                if (displayName.Length > 6)
                {
                    displayName = displayName[..6];
                }

                mButtons[DcbButtonKey.MainPref].Text = "PREF\n" + displayName;
            }
            else
            {
                mButtons[DcbButtonKey.MainPref].Text = "PREF";
            }

            // Place buttons
            mButtons[DcbButtonKey.MainOffCntr].IsPushed = CurrentPrefSet.DisplayOffCenter;
            mButtons[DcbButtonKey.MainRrCntr].IsPushed = !CurrentPrefSet.RangeRingsOffCenter;
        }

        if (menus.Contains(DcbMenu.Aux))
        {
            mButtons[DcbButtonKey.AuxHistoryLength].Value = CurrentPrefSet.HistoryCount;

            mButtons[DcbButtonKey.AuxDcbTop].IsPushed = CurrentPrefSet.DcbLocation == DcbLocation.Top;
            mButtons[DcbButtonKey.AuxDcbLeft].IsPushed = CurrentPrefSet.DcbLocation == DcbLocation.Left;
            mButtons[DcbButtonKey.AuxDcbRight].IsPushed = CurrentPrefSet.DcbLocation == DcbLocation.Right;
            mButtons[DcbButtonKey.AuxDcbBottom].IsPushed = CurrentPrefSet.DcbLocation == DcbLocation.Bottom;

            // PTL
            mButtons[DcbButtonKey.AuxPtlLnth].Value = CurrentPrefSet.PtlLength;
            mButtons[DcbButtonKey.AuxPtlOwn].IsPushed = CurrentPrefSet.PtlOwn;
            mButtons[DcbButtonKey.AuxPtlAll].IsPushed = CurrentPrefSet.PtlAll;
        }

        if (menus.Contains(DcbMenu.Maps))
        {
            int i = 0;
            foreach (var id in mDisplayContext.ActiveMapGroup.MapIds.Skip(MAIN_MENU_MAP_COUNT))
            {
                var key = DcbButtonKey.MapsMap1 + i;
                if (id != null)
                {
                    var map = mDisplayContext.VideoMaps.GetValueOrDefault((int)id);
                    if (map != null)
                    {
                        if (string.IsNullOrEmpty(map.ShortName))
                        {
                            map.ShortName = "???";
                        }

                        mButtons[key].Text = $"{(int)id}\n{map.ShortName.ToUpper()}";
                        mButtons[key].Tag = id;
                        mButtons[key].IsPushed = CurrentPrefSet.SelectedVideoMapIds.Contains((int)id) || map.StarsAlwaysVisible;
                        mButtons[key].IsEnabled = !map.StarsAlwaysVisible;
                    }
                    else
                    {
                        mButtons[key].Text = null;
                        mButtons[key].Tag = null;
                        mButtons[key].IsPushed = false;
                    }
                }
                else
                {
                    mButtons[key].Text = null;
                    mButtons[key].Tag = null;
                    mButtons[key].IsPushed = false;
                }

                i++;
                if (i == MAPS_SUBMENU_MAP_COUNT)
                {
                    break;
                }
            }

            // Fill the remaining buttons with empties
            for (; i < MAPS_SUBMENU_MAP_COUNT; i++)
            {
                var key = DcbButtonKey.MapsMap1 + i;
                mButtons[key].Text = null;
                mButtons[key].Tag = null;
                mButtons[key].IsPushed = false;
            }

            mButtons[DcbButtonKey.MapsGeoMaps].IsPushed =
                CurrentPrefSet.IsListVisible(SystemListTypes.VideoMaps) &&
                CurrentPrefSet.SelectedVideoMapListType == VideoMapListType.Geo;
            mButtons[DcbButtonKey.MapsCurrent].IsPushed =
                CurrentPrefSet.IsListVisible(SystemListTypes.VideoMaps) &&
                CurrentPrefSet.SelectedVideoMapListType == VideoMapListType.Current;
        }

        if (menus.Contains(DcbMenu.Brite))
        {
            mButtons[DcbButtonKey.BriteDcb].Value = CurrentPrefSet.BrightnessDcb;
            mButtons[DcbButtonKey.BriteMpa].Value = CurrentPrefSet.BrightnessMpa;
            mButtons[DcbButtonKey.BriteMpb].Value = CurrentPrefSet.BrightnessMpb;
            mButtons[DcbButtonKey.BriteFdb].Value = CurrentPrefSet.BrightnessFdb;
            mButtons[DcbButtonKey.BriteLst].Value = CurrentPrefSet.BrightnessLst;
            mButtons[DcbButtonKey.BritePos].Value = CurrentPrefSet.BrightnessPos;
            mButtons[DcbButtonKey.BriteLdb].Value = CurrentPrefSet.BrightnessLdb;
            mButtons[DcbButtonKey.BriteOth].Value = CurrentPrefSet.BrightnessOth;
            mButtons[DcbButtonKey.BriteTls].Value = CurrentPrefSet.BrightnessTls;
            mButtons[DcbButtonKey.BriteRr].Value = CurrentPrefSet.BrightnessRr;
            mButtons[DcbButtonKey.BriteCmp].Value = CurrentPrefSet.BrightnessCmp;
            mButtons[DcbButtonKey.BriteBcn].Value = CurrentPrefSet.BrightnessBcn;
            mButtons[DcbButtonKey.BritePri].Value = CurrentPrefSet.BrightnessPri;
            mButtons[DcbButtonKey.BriteHst].Value = CurrentPrefSet.BrightnessHst;
            mButtons[DcbButtonKey.BriteWx].Value = CurrentPrefSet.BrightnessWx;
            mButtons[DcbButtonKey.BriteWxc].Value = CurrentPrefSet.BrightnessWxc;
        }

        if (menus.Contains(DcbMenu.CharSize))
        {
            mButtons[DcbButtonKey.CharSizeDataBlocks].Value = CurrentPrefSet.CharSizeDataBlocks;
            mButtons[DcbButtonKey.CharSizeLists].Value = CurrentPrefSet.CharSizeLists;
            mButtons[DcbButtonKey.CharSizeDcb].Value = CurrentPrefSet.CharSizeDcb;
            mButtons[DcbButtonKey.CharSizeTools].Value = CurrentPrefSet.CharSizeTools;
            mButtons[DcbButtonKey.CharSizePos].Value = CurrentPrefSet.CharSizePositionSymbols;
        }

        if (menus.Contains(DcbMenu.Pref))
        {
            // Get a list of all the preference sets
            var prefSets = mPrefSetManager.LoadAll();

            // List the limit as the STARS pref limit, which is 32
            for (int i = 0; i < MAPS_SUBMENU_MAP_COUNT; i++)
            {
                var key = DcbButtonKey.PrefSlot1 + i;
                string label;
                // Slot i shows the i-th set returned by LoadAll. Slots beyond the count, or with a
                // null id, are disabled with no tag, so clicking them cannot load anything.
                if (prefSets.Count > i && prefSets[i].Id != null)
                {
                    var displayName = prefSets[i].Name ?? "";
                    if (displayName.Length > 6)
                    {
                        displayName = displayName[..6];
                    }
                    label = $"{i + 1}\n{displayName}";
                    mButtons[key].IsEnabled = true;
                    mButtons[key].Tag = prefSets[i].Id;
                }
                else
                {
                    label = $"{i + 1}";
                    mButtons[key].IsEnabled = false;
                    mButtons[key].Tag = null;
                }
                mButtons[key].Text = label;

                // Enable or disable the buttons to save/delete depending on whether or not there is an active prefset
                mButtons[DcbButtonKey.PrefSave].IsEnabled = CurrentPrefSet.Id != null;
                mButtons[DcbButtonKey.PrefDelete].IsEnabled = CurrentPrefSet.Id != null;
            }
        }

        if (menus.Contains(DcbMenu.SsaFilter))
        {
            mButtons[DcbButtonKey.SsaFilterAll].IsPushed = CurrentPrefSet.AllSsaFieldsVisible;
            mButtons[DcbButtonKey.SsaFilterWx].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.Weather);
            mButtons[DcbButtonKey.SsaFilterTime].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.Time);
            mButtons[DcbButtonKey.SsaFilterAltstg].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.AltimeterSetting);
            mButtons[DcbButtonKey.SsaFilterStatus].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.ServiceLevelStatus);
            mButtons[DcbButtonKey.SsaFilterPlan].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.SectorPlan);
            mButtons[DcbButtonKey.SsaFilterRadar].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.RadarSite);
            mButtons[DcbButtonKey.SsaFilterCodes].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.BeaconCodes);
            mButtons[DcbButtonKey.SsaFilterSpc].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.SpcCodes);
            mButtons[DcbButtonKey.SsaFilterRange].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.Range);
            mButtons[DcbButtonKey.SsaFilterPtl].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.PtlLength);
            mButtons[DcbButtonKey.SsaFilterAltFil].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.AltitudeFilters);
            mButtons[DcbButtonKey.SsaFilterAirport].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.AirportInfo);
            mButtons[DcbButtonKey.SsaFilterQl].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.QuickLook);
            mButtons[DcbButtonKey.SsaFilterTwOff].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.TwOff);
            mButtons[DcbButtonKey.SsaFilterConCpl].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.KeyboardConsolidation);
            mButtons[DcbButtonKey.SsaFilterCrda].IsPushed = CurrentPrefSet.IsSsaFieldVisible(SsaFields.Crda);
        }

        if (menus.Contains(DcbMenu.GiTextFilter))
        {
            mButtons[DcbButtonKey.GiTextFilterMain].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Main);
            mButtons[DcbButtonKey.GiTextFilterLine1].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line1);
            mButtons[DcbButtonKey.GiTextFilterLine2].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line2);
            mButtons[DcbButtonKey.GiTextFilterLine3].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line3);
            mButtons[DcbButtonKey.GiTextFilterLine4].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line4);
            mButtons[DcbButtonKey.GiTextFilterLine5].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line5);
            mButtons[DcbButtonKey.GiTextFilterLine6].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line6);
            mButtons[DcbButtonKey.GiTextFilterLine7].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line7);
            mButtons[DcbButtonKey.GiTextFilterLine8].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line8);
            mButtons[DcbButtonKey.GiTextFilterLine9].IsPushed = CurrentPrefSet.IsGiTextLineVisible(GiTextLines.Line9);
        }

        if (menus.Contains(DcbMenu.Atpa))
        {
            mButtons[DcbButtonKey.AtpaMileage].IsPushed = CurrentPrefSet.DisplayTpaSize;
            mButtons[DcbButtonKey.AtpaAlertCones].IsPushed = CurrentPrefSet.DisplayTpaAlertCones;
            mButtons[DcbButtonKey.AtpaIntrailDistance].IsPushed = CurrentPrefSet.DisplayTpaIntrail;
            mButtons[DcbButtonKey.AtpaMonitorCones].IsPushed = CurrentPrefSet.DisplayTpaMonitorCones;
        }

        // Render the area, but only if it's initialized (we can change these settings without an engine instance)
        mDisplayContext.Engine?.UpdateDisplay();
    }

    #endregion

    /// <summary>
    ///     Toggles the DCB between the Main and Aux menus.
    /// </summary>
    private void ToggleMainAux()
    {
        var newMenu = mCurrentMenu == DcbMenu.Main ? DcbMenu.Aux : DcbMenu.Main;
        BuildMenu(newMenu);
    }

    /// <summary>
    ///     Builds the DCB by specifying the buttons to include in a menu.
    /// </summary>
    private void BuildMenu(DcbMenu menu)
    {
        mCurrentMenu = menu;

        // Build the menu and generate the bounds required for the DCB capture/scroll
        mVisibleButtons.Clear();

        // Both values come from the full-height shape for the current orientation. Height is the
        // strip thickness when horizontal, and Width is the thickness when vertical. The names
        // refer to the DCB strip rather than to the screen axes.
        int maxDcbWidth = DcbButtonShape.FullHeight.Size(CurrentPrefSet.DcbLocation.IsHorizontal()).Height;
        int maxDcbHeight = DcbButtonShape.FullHeight.Size(CurrentPrefSet.DcbLocation.IsHorizontal()).Width;
        var visibleButtons = menu.Buttons();
        var dimmedButtons = menu.DimmedButtons();

        int runningWidth = 0;
        int maxWidth = 0;
        int runningHeight = 0;
        int maxHeight = 0;

        for (int i = 0; i < visibleButtons.Length; i++)
        {
            var buttonKey = visibleButtons[i];
            var buttonObj = mButtons[buttonKey];
            buttonObj.Size = buttonKey.Shape().Size(CurrentPrefSet.DcbLocation.IsHorizontal());
            buttonObj.IsDimmed = dimmedButtons.Contains(buttonKey);

            if (CurrentPrefSet.DcbLocation.IsHorizontal())
            {
                // For a horizontal DCB, buttons stack downward in a column until the next one
                // would exceed the strip height. A new column then starts at the right edge of the
                // widest column so far. A vertical DCB does the same with rows.
                if (runningHeight + buttonObj.Height > maxDcbWidth)
                {
                    // Start a new line due to the button being taller than what we can fit
                    runningHeight = 0;
                    runningWidth = maxWidth;
                }
            }
            else
            {
                if (runningWidth + buttonObj.Width > maxDcbHeight)
                {
                    runningWidth = 0;
                    runningHeight = maxHeight;
                }
            }

            buttonObj.Location = new Point(runningWidth, runningHeight);
            mVisibleButtons.Add(buttonObj);

            if (CurrentPrefSet.DcbLocation.IsHorizontal())
            {
                maxWidth = runningWidth + buttonObj.Width;
                runningHeight += buttonObj.Height;
            }
            else
            {
                maxHeight = runningHeight + buttonObj.Height;
                runningWidth += buttonObj.Width;
            }
        }

        // Every new menu starts unscrolled. The offset below is then adjusted only for menus that
        // capture the mouse.
        mScrollOffset = 0;
        if (menu.CapturesMouse())
        {
            // We bound by the non dimmed buttons so that the user doesnt't need to go one button further than necessary
            // to cancel the submenu.
            if (CurrentPrefSet.DcbLocation.IsHorizontal())
            {
                // The bounds here ignore dimmed buttons. Min and Max throw if a capturing menu has
                // no non-dimmed buttons.
                var left = mVisibleButtons.Where(b => !b.IsDimmed).Min(b => b.Left);
                var right = mVisibleButtons.Where(b => !b.IsDimmed).Max(b => b.Right);
                // If the non-dimmed buttons run past the window, the offset is made negative to
                // bring their far end into view. It is then pulled back so their near end is never
                // shifted past the window's leading edge. When both ends cannot fit, the near end
                // wins.
                if (right > mDisplayContext.Size.Width)
                {
                    // Some of the most bottom/right buttons can't be seen, so we need to recalculate them and return positive values to scroll down with.
                    mScrollOffset = mDisplayContext.Size.Width - right;

                    // Since the left can be pushed off-screen with the new offset, we need to compare and fix it.
                    if (left + mScrollOffset < 0)
                    {
                        mScrollOffset -= left + mScrollOffset;
                    }
                }
            }
            else
            {
                var top = mVisibleButtons.Where(b => !b.IsDimmed).Min(b => b.Top);
                var bottom = mVisibleButtons.Where(b => !b.IsDimmed).Max(b => b.Bottom);
                if (bottom > mDisplayContext.Size.Height)
                {
                    // Some of the most bottom/right buttons can't be seen, so we need to recalculate them and return positive values to scroll down with.
                    mScrollOffset = mDisplayContext.Size.Height - bottom;

                    // Since the top can be pushed off-screen with the new offset, we need to compare and fix it.
                    if (top + mScrollOffset < 0)
                    {
                        mScrollOffset -= top + mScrollOffset;
                    }
                }
            }

            // The clip is computed after mScrollOffset is final because CaptureMouseInSubmenu adds
            // the offset to each button's position.
            CaptureMouseInSubmenu();
        }
        else
        {
            ReleaseMouse();
        }

        // Opening the pref menu stores the current set through the manager before any slot can be
        // loaded.
        if (menu == DcbMenu.Pref)
        {
            mPrefSetManager.StoreCurrent();
        }

        mDisplayContext.Engine.UpdateDisplay();
    }

    #region Disposable Pattern

    protected void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Unregistering stops further bus callbacks into this element once it is disposed.
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
