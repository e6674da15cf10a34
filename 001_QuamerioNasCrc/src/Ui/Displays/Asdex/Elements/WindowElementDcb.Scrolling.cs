/*
 * Handles mouse-wheel input on the display control bar: the wheel scrolls the bar itself when no
 * value button is armed, and steps the armed button's setting when one is. A click through
 * HandleValueButtonClicked arms or releases a button, records the starting value and sets the
 * input command. HandleMouseWheel routes each wheel event to HandleScrollButton while a button is
 * armed. That method uses ScrollValue, SetBrightness and SetCharSize to step a window,
 * preference-set, display or data-block-area setting within its range. ScrollValue reads
 * ActiveButton, so it is only reached while a button is armed.
 */
using System.Drawing;
using System.Reactive.Linq;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    private static readonly Color sColorDcbBackground = Color.FromArgb(56, 56, 56);
    private static readonly Color sColorDcbButtonBorder = Color.FromArgb(100, 100, 100);

    /// <summary>
    /// Toggles ActiveButton: the first click arms btn and stores compareValue as the value to undo
    /// to, and the next click releases it. An undo entry is stored only when compareValue is given
    /// on both clicks and differs. For example, Range 10 at the start and 14 at the stop stores
    /// Range as 10, while 10 and 10 stores nothing.
    /// </summary>
    private void HandleValueButtonClicked(DcbButton btn, AsdexCommandType startCommand, AsdexCommandType stopCommand,
        int? compareValue = null)
    {
        if (ActiveButton == null)
        {
            // Start clicking
            ActiveButton = btn;
            if (compareValue != null)
            {
                mPreviousValue = compareValue.Value;
            }

            mInputManager.SetCommand(startCommand);
        }
        else
        {
            // Stop clicking
            ActiveButton = null;

            if (compareValue != null && mPreviousValue != compareValue.Value)
            {
                // Maps the button to the setting the undo manager should restore; functions
                // without a persisted setting map to null.
                SettingType? settingType = btn.Function switch
                {
                    DcbFunction.Range => SettingType.Range,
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
                    _ => null
                };

                if (settingType != null)
                {
                    mUndoManager.SetStoredSetting(settingType.Value, mPreviousValue);
                }
                else
                {
                    // A changed value on a button with no mapped setting type clears the stored
                    // undo entry instead of storing one.
                    mUndoManager.ClearStoredSetting();
                }
            }

            mInputManager.SetCommand(stopCommand);
        }

        // Published on both the arming and the releasing click, so the display redraws after every
        // toggle.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    /// <summary>
    /// Steps oldValue by one in the wheel direction, then clamps to minValue..maxValue inclusive;
    /// changed reports whether the clamped result differs from oldValue.
    /// </summary>
    private int ScrollValue(int oldValue, bool forward, int minValue, int maxValue, out bool changed)
    {
        var val = oldValue + (forward ? 1 : -1);
        // Leader directions use 1 to 9 with 5 excluded, so a step landing on 5 moves one further:
        // 4 forward gives 6 and 6 backward gives 4.
        if (ActiveButton.Function == DcbFunction.DbAreaLeaderDirection && val == 5)
        {
            val += forward ? 1 : -1;
        }

        // Clamping comes after the skip, so 9 forward gives 10, which clamps back to 9 with
        // changed false.
        val = Math.Min(val, maxValue);
        val = Math.Max(val, minValue);
        changed = val != oldValue;
        return val;
    }

    /// <summary>
    /// Returns false when the bar is off or the wheel is outside its bounds, leaving the event to
    /// other sinks. Otherwise it returns true, even when the scroll is blocked or has no effect.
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
        else if (ActiveButton != null)
        {
            return HandleScrollButton(e);
        }
        else
        {
            // Scroll through list
            var oldOffset = mDisplayContext.DcbScrollOffset;
            // Each event moves a fixed 25 pixels regardless of the delta's size. A positive delta
            // raises the offset toward its maximum of zero.
            var offset = e.Delta.Y > 0 ? 25 : -25;

            // Only allow mouse wheel scroll movements while the cursor is lassoed if it stays fully within the boundaries of the asdex display
            if (mInputManager.IsMouseClipped)
            {
                // The cursor clip rectangle is shifted by the same offset along the bar's axis. If
                // it would lie more than the 50 pixel tolerance outside the display, the scroll is
                // refused. For example, with a 1920 wide display, a clip whose left edge is 1860
                // becomes 1885, and 1885 + 50 exceeds 1920.
                var clippedRect = MainEngine.RectangleToClient(GCursor.Clip);
                const int tolerance = 50;
                if (CurrentPrefSet.DcbPosition.IsHorizontal())
                {
                    clippedRect.Offset(offset, 0);
                    if (clippedRect.Left + tolerance > MainEngine.Size.Width ||
                        clippedRect.Right - tolerance < 0)
                    {
                        // The event is consumed without moving the bar.
                        return true;
                    }
                }
                else
                {
                    clippedRect.Offset(0, offset);
                    if (clippedRect.Top + tolerance > MainEngine.Size.Height ||
                        clippedRect.Bottom - tolerance < 0)
                    {
                        return true;
                    }
                }
            }

            mDisplayContext.DcbScrollOffset += offset;
            // Clamping after the add keeps repeated wheel events from pushing the offset past
            // either end.
            ClampScrollOffset();

            if (oldOffset != mDisplayContext.DcbScrollOffset)
            {
                Engine.UpdateDisplay();

                // The cursor is re-clipped to the current menu bounds after the bar has moved, so
                // the clip is not left at the old position.
                if (mInputManager.IsMouseClipped)
                    mInputManager.CaptureMouse(mCurrentMenuBounds);
            }

            return true;
        }
    }

    /// <summary>
    /// The offset is kept between zero and the display length minus the bar length along the
    /// bar's axis, or zero when the bar fits. For example, with a 1920 wide display and a 2500 wide
    /// bar, the range is -580 to 0.
    /// </summary>
    private void ClampScrollOffset()
    {
        if (CurrentPrefSet.DcbPosition.IsHorizontal())
        {
            mDisplayContext.DcbScrollOffset =
                mDisplayContext.DcbScrollOffset.Clamp(Math.Min(MainEngine.Size.Width - Size.Width, 0), 0);
        }
        else
        {
            mDisplayContext.DcbScrollOffset =
                mDisplayContext.DcbScrollOffset.Clamp(Math.Min(MainEngine.Size.Height - Size.Height, 0), 0);
        }
    }

    /// <summary>
    /// Returns false only for the area-definition functions, whose values are not wheel-adjustable.
    /// Every other function, including ones not listed, consumes the event.
    /// </summary>
    private bool HandleScrollButton(CRCMouseWheelEventArgs e)
    {
        // In the trait-area menus, data-block brightness and character size edit the selected
        // area's traits instead of the window settings.
        var isDb = mDisplayContext.DcbMenu is DcbMenu.ModifyTraitArea or DcbMenu.DefineTraitArea;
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
                // Nothing to do
                return false;
            // Leader length runs from 0 to 15.
            case DcbFunction.LeaderLength:
                ActiveWindowSettings.LeaderLength = ScrollValue(ActiveWindowSettings.LeaderLength, forward, 0, 15, out changed);
                break;
            case DcbFunction.Range:
                // The zoom step has the opposite sign to the wheel delta. Range and Rotate leave
                // changed false, so no update request is published below for them.
                ActiveWindow.Engine.IncrementalZoom(ActiveWindowSettings, -Math.Sign(e.Delta.Y));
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
                // The trait-area brightness floor is 20, above the floor of 1 used by
                // SetBrightness.
                if (isDb)
                {
                    mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness = ScrollValue(
                        mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness, forward, 20, 99,
                        out changed);
                    EventBus.Publish(this,
                        new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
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
                SetCharSize(ActiveButton.Function, e.Delta.Y > 0, out changed);
                break;
            case DcbFunction.DataBlockCharSize:
                if (isDb)
                {
                    mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize =
                        ScrollValue(mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize, e.Delta.Y > 0, 1, 6, out changed);
                    EventBus.Publish(this,
                        new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                }
                else
                {
                    SetCharSize(ActiveButton.Function, e.Delta.Y > 0, out changed);
                }
                break;
            case DcbFunction.DbAreaLeaderLength:
                EventBus.Publish(this,
                    new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                // Edits the selected area's leader length within 0 to 15, then announces the edit.
                mDisplayContext.SelectedDbArea.Traits.LeaderLength =
                    ScrollValue(mDisplayContext.SelectedDbArea.Traits.LeaderLength, e.Delta.Y > 0, 0, 15, out changed);
                EventBus.Publish(this,
                    new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                break;
            case DcbFunction.DbAreaLeaderDirection:
                // With keypad inversion on, the direction is inverted before stepping and inverted
                // back afterward, so the step follows the inverted numbering. The enum is stepped
                // through its numeric values 1 to 9.
                var keypadDirection = mDisplayContext.SelectedDbArea.Traits.LeaderDirection;
                if (mGeneralSettings.InvertNumericKeypadAsdex)
                    keypadDirection = keypadDirection.Invert();
                mDisplayContext.SelectedDbArea.Traits.LeaderDirection =
                    (LeaderDirection) ScrollValue((int) keypadDirection,
                        forward, 1, 9, out changed);
                if (mGeneralSettings.InvertNumericKeypadAsdex)
                    mDisplayContext.SelectedDbArea.Traits.LeaderDirection = mDisplayContext.SelectedDbArea.Traits.LeaderDirection.Invert();

                EventBus.Publish(this,
                    new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                break;
            case DcbFunction.History:
                ActiveWindowSettings.HistoryLength = ScrollValue(ActiveWindowSettings.HistoryLength, forward, 1, 7, out changed);
                break;
            case DcbFunction.VectorLength:
                CurrentPrefSet.VectorLength = ScrollValue(CurrentPrefSet.VectorLength, forward, 1, 20, out changed);
                break;
            case DcbFunction.Volume:
                // Volume runs from 1 to 99, and the new value is published so alert playback can
                // pick it up.
                DisplaySettings.Volume = ScrollValue(DisplaySettings.Volume, forward, 1, 99, out changed);
                EventBus.Publish(this,
                    new AsdexAlertVolumeChanged(DisplaySettings.Volume), DisplaySettings.EventScope);
                break;
        }

        // One update request covers all the value cases above that reported a change.
        if (changed)
        {
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }

        return true;
    }

    /// <summary>
    /// Steps one brightness setting within 1 to 99. List and bar brightness live in the current
    /// preference set, and the rest live in the active window's settings. Unmatched functions leave
    /// changed false.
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
                ActiveWindowSettings.MovementAreasBrightness =
                    ScrollValue(ActiveWindowSettings.MovementAreasBrightness, forward, 1, 99, out changed);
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
                ActiveWindowSettings.DataBlocksBrightness =
                    ScrollValue(ActiveWindowSettings.DataBlocksBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.ListsBrightness:
                CurrentPrefSet.ListsBrightness =
                    ScrollValue(CurrentPrefSet.ListsBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.TempMapAreasBrightness:
                ActiveWindowSettings.TempMapAreasBrightness =
                    ScrollValue(ActiveWindowSettings.TempMapAreasBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.TempMapTextBrightness:
                ActiveWindowSettings.TempMapTextBrightness =
                    ScrollValue(ActiveWindowSettings.TempMapTextBrightness, forward, 1, 99, out changed);
                break;
            case DcbFunction.DcbBrightness:
                CurrentPrefSet.DcbBrightness =
                    ScrollValue(CurrentPrefSet.DcbBrightness, forward, 1, 99, out changed);
                break;
        }
    }

    /// <summary>
    /// Steps one character-size setting. The bar's own size is limited to 1 to 3, and every other
    /// size runs from 1 to 6. Unmatched functions leave changed false.
    /// </summary>
    private void SetCharSize(DcbFunction function, bool forward, out bool changed)
    {
        changed = false;
        switch (function)
        {
            case DcbFunction.DataBlockCharSize:
                ActiveWindowSettings.DataBlockCharSize =
                    ScrollValue(ActiveWindowSettings.DataBlockCharSize, forward, 1, 6, out changed);
                break;
            case DcbFunction.DcbCharSize:
                CurrentPrefSet.DcbCharSize =
                    ScrollValue(CurrentPrefSet.DcbCharSize, forward, 1, 3, out changed);
                break;
            case DcbFunction.CoastSuspendCharSize:
                CurrentPrefSet.CoastSuspendCharSize =
                    ScrollValue(CurrentPrefSet.CoastSuspendCharSize, forward, 1, 6, out changed);
                break;
            case DcbFunction.TempDataCharSize:
                ActiveWindowSettings.TempDataCharSize =
                    ScrollValue(ActiveWindowSettings.TempDataCharSize, forward, 1, 6, out changed);
                break;
            case DcbFunction.PreviewAreaCharSize:
                CurrentPrefSet.PreviewAreaCharSize =
                    ScrollValue(CurrentPrefSet.PreviewAreaCharSize, forward, 1, 6, out changed);
                break;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here without unregistering or disposing the timer again.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // The element leaves the event bus and unhooks the timer handler before the timer is
            // disposed, so no tick or event reaches a disposed element.
            EventBus.Unregister(this);
            mTimeshareTimer.Elapsed -= TimeshareTimer_Tick;
            mTimeshareTimer.Dispose();
        }

        base.Dispose(disposing);
    }
}
