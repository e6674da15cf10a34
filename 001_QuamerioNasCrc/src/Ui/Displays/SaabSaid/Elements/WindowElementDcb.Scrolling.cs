/*
 * Handles clicks and mouse-wheel input for the bar's buttons and settings. Clicking a value button
 * starts an input command and records the current value. Clicking again stops the command and, if
 * the value moved, stores the old value with the undo manager. While a button is active, the wheel
 * over the bar adjusts that button's setting within fixed bounds. Otherwise the wheel scrolls the
 * bar itself along its axis. ActiveButton and mPreviousValue are shared between the click path and
 * the wheel path. Dispose releases the buttons and unregisters from the event bus.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using System.Drawing;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{

    /// <summary>
    /// Fixed RGB colors for the bar background and the button borders.
    /// </summary>
    private static readonly Color sColorDcbBackground = Color.FromArgb(56, 56, 56);
    private static readonly Color sColorDcbButtonBorder = Color.FromArgb(100, 100, 100);

    /// <summary>
    /// Toggles editing for a value button. The first click makes btn active and starts
    /// startCommand. Any click while a button is active ends the edit and runs stopCommand. For
    /// example, pressing Range at 40, wheeling to 60 and pressing again stores Range with the value
    /// 40 for undo. A display update is requested on every call.
    /// </summary>
    private void HandleValueButtonClicked(DcbButton btn, SaabSaidCommandType startCommand,
        SaabSaidCommandType stopCommand, int? compareValue = null)
    {
        // first time we clicked this button
        if (ActiveButton == null)
        {
            ActiveButton = btn;
            // Without a compareValue, mPreviousValue keeps whatever an earlier edit left in it,
            // and the undo step below is skipped when the edit ends.
            if (compareValue != null)
            {
                mPreviousValue = compareValue.Value;
            }

            mInputManager.SetCommand(startCommand);
        }
        else // we clicked active button again
        {
            ActiveButton = null;

            // When the value is unchanged or no compareValue is given, the undo manager is left
            // untouched.
            if (compareValue != null && mPreviousValue != compareValue.Value)
            {
                // The explicit nullable cast on the first arm makes the switch type SettingType?,
                // so the discard arm can yield null. ToolsRange shares the Range setting.
                var undoableSetting = btn.Function switch
                {
                    DcbFunction.Range => (SettingType?)SettingType.Range,
                    DcbFunction.ToolsRange => SettingType.Range,
                    DcbFunction.RangeRingsScale => SettingType.RangeRingsScale,
                    DcbFunction.Rotate => SettingType.Rotation,
                    DcbFunction.HoldBarsBrightness => SettingType.HoldBarsBrightness,
                    DcbFunction.MovementAreasBrightness => SettingType.MovementAreasBrightness,
                    DcbFunction.BackgroundBrightness => SettingType.BackgroundBrightness,
                    DcbFunction.TrackBrightness => SettingType.TrackBrightness,
                    DcbFunction.DataBlocksBrightness => SettingType.DataBlocksBrightness,
                    DcbFunction.ListsBrightness => SettingType.ListsBrightness,
                    DcbFunction.TempMapAreasBrightness => SettingType.TempMapAreasBrightness,
                    DcbFunction.TempMapTextBrightness => SettingType.TempMapTextBrightness,
                    DcbFunction.DcbBrightness => SettingType.DcbBrightness,
                    DcbFunction.DataBlockCharSize => SettingType.DataBlockCharSize,
                    DcbFunction.DcbCharSize => SettingType.DcbCharSize,
                    DcbFunction.CoastSuspendCharSize => SettingType.CoastSuspendCharSize,
                    DcbFunction.TempDataCharSize => SettingType.TempDataCharSize,
                    DcbFunction.PreviewAreaCharSize => SettingType.PreviewAreaCharSize,
                    DcbFunction.History => SettingType.HistoryLength,
                    DcbFunction.VectorLength => SettingType.VectorLength,
                    _ => null,
                };
                // The pattern unwraps the nullable. Functions with no mapped setting clear any
                // stored undo value instead of keeping a stale one.
                if (undoableSetting is { } setting)
                {
                    mUndoManager.SetStoredSetting(setting, mPreviousValue);
                }
                else
                {
                    mUndoManager.ClearStoredSetting();
                }
            }

            mInputManager.SetCommand(stopCommand);
        }

        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    // scrolls through values
    private int ScrollValue(int oldValue, bool forward, int minValue, int maxValue, out bool changed)
    {
        // Steps the value by one and then clamps it. For example, LeaderLength 15 scrolled forward
        // becomes 16, is clamped back to 15, and changed is false. ActiveButton must be non-null
        // here; it is only called from HandleScrollButton, which runs only when a button is
        // active.
        var newValue = oldValue + (forward ? 1 : -1);
        // Leader direction skips 5 in both directions: 4 forward goes to 6, and 6 backward goes to
        // 4. The clamp still applies after the skip.
        if (ActiveButton.Function == DcbFunction.DbAreaLeaderDirection && newValue == 5) //jump out
        {
            // only for dcb, middle is sometimes allowed
            newValue += forward ? 1 : -1;
        }

        newValue = Math.Min(newValue, maxValue);
        newValue = Math.Max(newValue, minValue);

        changed = newValue != oldValue;
        return newValue;
    }

    /// <summary>
    /// Returns false when the bar is off or the wheel is outside its bounds, so other sinks can
    /// take the event. Otherwise the event is always consumed, even when nothing moves.
    /// </summary>
    public bool HandleMouseWheel(CRCMouseWheelEventArgs e)
    {
        if (DisplaySettings.DcbOff)
        {
            return false;
        }

        if (!mDcbBounds.Contains(e.Location))
        {
            return false;
        }

        if (ActiveButton != null)
        {
            return HandleScrollButton(e);
        }

        // scroll the dial
        var oldOffset = mDisplayContext.DcbScrollOffset;
        // Each wheel notch moves the bar 25 pixels; a positive Y delta moves it in the positive
        // direction.
        var direction = e.Delta.Y > 0 ? 25 : -25;

        // While the mouse is clipped, the clip rectangle is shifted by the same step. The scroll
        // is refused if that would push the rectangle within 50 pixels of leaving the window. For
        // example, on a 1920-wide horizontal bar, a clip left edge of 1880 plus 25 gives 1905, and
        // 1905 + 50 > 1920, so the event is consumed without scrolling.
        if (mInputManager.IsMouseClipped)
        {
            // don't allow mouse to clip any more
            var futureBounds = MainEngine.RectangleToClient(GCursor.Clip);
            const int allowance = 50;
            if (CurrentPrefSet.DcbPosition.IsHorizontal())
            {
                futureBounds.Offset(direction, 0);
                if (futureBounds.Left + allowance > MainEngine.Size.Width ||
                    futureBounds.Right - allowance < 0)
                {
                    // if we took this step down the rabbit hole, we would be clipping off our scale
                    return true;
                }
            }
            else
            {
                futureBounds.Offset(0, direction);
                if (futureBounds.Top + allowance > MainEngine.Size.Height ||
                    futureBounds.Bottom - allowance < 0)
                {
                    // if we took this step down the rabbit hole, we would be clipping off our scale
                    return true;
                }
            }
        }

        mDisplayContext.DcbScrollOffset += direction;
        // Keeps the offset between 0 and the display size minus the DCB size along the bar's axis, or
        // 0 when the bar fits.
        ClampScrollOffset();

        // Only a real change in offset triggers a redraw and a new mouse capture. Scrolling at a
        // clamp limit does nothing further.
        if (oldOffset != mDisplayContext.DcbScrollOffset)
        {
            Engine.UpdateDisplay();
            if (mInputManager.IsMouseClipped)
            {
                // we are scrolling the display while clipped, so update to where we should be clipped now
                mInputManager.CaptureMouse(mCurrentMenuBounds);
            }
        }

        return true;
    }

    private void ClampScrollOffset()
    {
        if (CurrentPrefSet.DcbPosition.IsHorizontal())
        {
            // Example: a 1920 wide display with a 2500 wide bar allows offsets from -580 to 0.
            mDisplayContext.DcbScrollOffset = mDisplayContext.DcbScrollOffset.Clamp(
                Math.Min(MainEngine.Size.Width - Size.Width, 0), 0);
        }
        else
        {
            // The same rule applies along the height. For example, a 1080-high display with a
            // 900-high bar gives Min(180, 0) = 0, so the offset is held at 0.
            mDisplayContext.DcbScrollOffset = mDisplayContext.DcbScrollOffset.Clamp(
                Math.Min(MainEngine.Size.Height - Size.Height, 0), 0);
        }
    }

    /// <summary>
    /// Applies one wheel step to the active button's setting. selectedDb decides whether data block
    /// brightness and char size edit the selected trait area or the window settings. Every path
    /// except the area-definition group returns true. An update is requested only when a
    /// ScrollValue-based edit reports a change.
    /// </summary>
    private bool HandleScrollButton(CRCMouseWheelEventArgs e)
    {
        var selectedDb =
            mDisplayContext.DcbMenu is DcbMenu.ModifyTraitArea or DcbMenu.DefineTraitArea;
        var forward = e.Delta.Y > 0;
        var changed = false;

        switch (ActiveButton.Function)
        {
            case DcbFunction.DefineClosedArea:
            case DcbFunction.DefineRestrictedArea:
            case DcbFunction.DefineTempText:
            case DcbFunction.DefineDbTraitArea:
            case DcbFunction.DefineDbOffArea:
            case DcbFunction.ModifyDbTraitArea:
            case DcbFunction.DeleteOneDbArea:
                // Area-definition functions have no scrollable value, so the wheel event is
                // declined and left to other sinks.
                return false;

            case DcbFunction.LeaderLength:
                ActiveWindowSettings.LeaderLength =
                    ScrollValue(ActiveWindowSettings.LeaderLength, forward, 0, 15, out changed);
                break;

            case DcbFunction.Range:
            case DcbFunction.ToolsRange:
                // Zoom steps opposite to the wheel sign: wheel up passes -1. Zoom and rotate leave
                // changed false, so this method publishes no update request for them.
                ActiveWindow.Engine.IncrementalZoom(ActiveWindowSettings, -1.0 * Math.Sign(e.Delta.Y));
                break;

            case DcbFunction.RangeRingsScale:
                ActiveWindowSettings.RangeRingsScale = ScrollValue(ActiveWindowSettings.RangeRingsScale,
                    forward, 1, 100,
                    out changed);
                break;

            case DcbFunction.Rotate:
                ActiveWindow.Engine.Rotate(ActiveWindowSettings, forward);
                break;

            case DcbFunction.HoldBarsBrightness:
            case DcbFunction.MovementAreasBrightness:
            case DcbFunction.BackgroundBrightness:
            case DcbFunction.TrackBrightness:
            case DcbFunction.ListsBrightness:
            case DcbFunction.TempMapAreasBrightness:
            case DcbFunction.TempMapTextBrightness:
            case DcbFunction.DcbBrightness:
                SetBrightness(ActiveButton.Function, forward, out changed);
                break;

            case DcbFunction.DataBlocksBrightness:
                if (selectedDb)
                {
                    // A trait area's data block brightness has a floor of 20, while the window
                    // setting in SetBrightness has a floor of 1. The edit is published so
                    // listeners see the area's new traits.
                    mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness = ScrollValue(
                        mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness, forward, 20,
                        99, out changed);
                    EventBus.Publish(this,
                        new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id,
                            false), DisplaySettings.EventScope);
                }
                else
                {
                    SetBrightness(ActiveButton.Function, forward, out changed);
                }

                break;

            case DcbFunction.DcbCharSize:
            case DcbFunction.CoastSuspendCharSize:
            case DcbFunction.TempDataCharSize:
            case DcbFunction.PreviewAreaCharSize:
                SetCharSize(ActiveButton.Function, forward, out changed);
                break;

            case DcbFunction.DataBlockCharSize:
                if (selectedDb)
                {
                    // A trait area's char size shares the 1 to 6 range used for the window
                    // setting.
                    mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize = ScrollValue(
                        mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize, forward, 1, 6,
                        out changed);
                        
                    EventBus.Publish(this,
                        new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id,
                            false), DisplaySettings.EventScope);
                }
                else
                {
                    SetCharSize(ActiveButton.Function, forward, out changed);
                }
                break;

            case DcbFunction.DbAreaLeaderLength:
                // The edited event is published both before and after the leader length changes.
                EventBus.Publish(this,
                    new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id,
                        false), DisplaySettings.EventScope);
                mDisplayContext.SelectedDbArea.Traits.LeaderLength = ScrollValue(
                    mDisplayContext.SelectedDbArea.Traits.LeaderLength, forward, 0, 15, out changed);
                EventBus.Publish(this,
                    new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id,
                        false), DisplaySettings.EventScope);
                break;

            case DcbFunction.DbAreaLeaderDirection:
                var currentDirection = mDisplayContext.SelectedDbArea.Traits.LeaderDirection;
                // With the inverted keypad option on, the direction is scrolled in inverted keypad
                // space and inverted back after clamping.
                if (mGeneralSettings.InvertNumericKeypadSaid)
                {
                    currentDirection = currentDirection.Invert();
                }

                // Directions are scrolled as integers from 1 to 9, so ScrollValue's skip of 5
                // applies here.
                var scrolledDirection = (LeaderDirection)ScrollValue(
                    (int)currentDirection, forward, 1, 9, out changed);
                if (mGeneralSettings.InvertNumericKeypadSaid)
                {
                    scrolledDirection = scrolledDirection.Invert();
                }

                mDisplayContext.SelectedDbArea.Traits.LeaderDirection = scrolledDirection;

                EventBus.Publish(this,
                    new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id,
                        false), DisplaySettings.EventScope);
                break;

            // History length ranges from 1 to 7; vector length, below, from 1 to 20.
            case DcbFunction.History:
                ActiveWindowSettings.HistoryLength =
                    ScrollValue(ActiveWindowSettings.HistoryLength, forward, 1, 7, out changed);
                break;

            case DcbFunction.VectorLength:
                CurrentPrefSet.VectorLength =
                    ScrollValue(CurrentPrefSet.VectorLength, forward, 1, 20, out changed);
                break;
        }

        if (changed)
        {
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }

        return true;
    }

    /// <summary>
    /// Every brightness ranges from 1 to 99. Lists and bar brightness are stored on CurrentPrefSet;
    /// the others go on the active window's settings. An unlisted function leaves changed false.
    /// </summary>
    private void SetBrightness(DcbFunction function, bool forward, out bool changed)
    {
        changed = false;
        switch (function)
        {
            case DcbFunction.HoldBarsBrightness:
                ActiveWindowSettings.HoldBarsBrightness =
                    ScrollValue(ActiveWindowSettings.HoldBarsBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.MovementAreasBrightness:
                ActiveWindowSettings.MovementAreasBrightness = ScrollValue(
                    ActiveWindowSettings.MovementAreasBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.BackgroundBrightness:
                ActiveWindowSettings.BackgroundBrightness =
                    ScrollValue(ActiveWindowSettings.BackgroundBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.TrackBrightness:
                ActiveWindowSettings.TrackBrightness =
                    ScrollValue(ActiveWindowSettings.TrackBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.DataBlocksBrightness:
                ActiveWindowSettings.DataBlocksBrightness = ScrollValue(ActiveWindowSettings.DataBlocksBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.ListsBrightness:
                CurrentPrefSet.ListsBrightness = ScrollValue(CurrentPrefSet.ListsBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.TempMapAreasBrightness:
                ActiveWindowSettings.TempMapAreasBrightness = ScrollValue(ActiveWindowSettings.TempMapAreasBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.TempMapTextBrightness:
                ActiveWindowSettings.TempMapTextBrightness = ScrollValue(ActiveWindowSettings.TempMapTextBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.DcbBrightness:
                CurrentPrefSet.DcbBrightness = ScrollValue(CurrentPrefSet.DcbBrightness, forward, 1, 99, out changed);
                break;
        }
    }

    /// <summary>
    /// The bar's char size ranges from 1 to 3; the others from 1 to 6. The DataBlockCharSize case
    /// is reached only when no trait area menu is open.
    /// </summary>
    private void SetCharSize(DcbFunction function, bool forward, out bool changed)
    {
        changed = false;
        switch (function)
        {
            case DcbFunction.DataBlockCharSize:
                ActiveWindowSettings.DataBlockCharSize = ScrollValue(ActiveWindowSettings.DataBlockCharSize, forward,1, 6, out changed);
                break;
            case DcbFunction.DcbCharSize:
                CurrentPrefSet.DcbCharSize = ScrollValue(CurrentPrefSet.DcbCharSize, forward, 1, 3, out changed);
                break;
            case DcbFunction.CoastSuspendCharSize:
                CurrentPrefSet.CoastSuspendCharSize = ScrollValue(CurrentPrefSet.CoastSuspendCharSize, forward, 1, 6, out changed);
                break;
            case DcbFunction.TempDataCharSize:
                ActiveWindowSettings.TempDataCharSize = ScrollValue(ActiveWindowSettings.TempDataCharSize, forward, 1, 6, out changed);
                break;
            case DcbFunction.PreviewAreaCharSize:
                CurrentPrefSet.PreviewAreaCharSize = ScrollValue(CurrentPrefSet.PreviewAreaCharSize, forward, 1, 6, out changed);
                break;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The mIsDisposed guard makes a repeated call do nothing.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Disposes the second item of each button pair, then stops receiving events. Managed
            // cleanup runs only when disposing is true.
            mDcbButtons.ForEach(d => d.Item2.Dispose());
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }
}
