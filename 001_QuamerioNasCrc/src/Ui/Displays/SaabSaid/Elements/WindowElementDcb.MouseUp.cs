/*
 * Handles a mouse-button release over the window's Dcb button bar and turns it into a display
 * action. The release is dropped early when the bar is hidden or the cursor is outside it, and
 * swallowed when it is not a left release or the bar is locked. Otherwise the first depressed
 * button under the cursor is popped up and dispatched on its Function. Most functions arm a
 * command on the shared input manager (often recording the button as ActiveButton), start a value
 * edit through HandleValueButtonClicked, or flip a setting and publish DisplayUpdateRequested to
 * redraw. Settings that undo can restore are recorded with the undo manager before they change;
 * other toggles clear its stored setting.
 */
using System.Collections.Immutable;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using CommunityToolkit.Mvvm.DependencyInjection;
using Ninject;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// The result tells the caller whether the release was consumed. It is false only when the bar
    /// is not shown or the cursor is outside mDcbBounds; every other path returns true, even when
    /// nothing changes. A button counts as clicked only if its IsDepressed flag is set and the
    /// release lands inside its Bounds. The method reads that flag and clears it.
    /// </summary>
    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        // With the bar hidden, false is returned so the release can go to other input sinks.
        if (!DisplaySettings.ShowDcb)
        {
            return false;
        }

        // The position comes from the global cursor, not from the event args, then is mapped into
        // this window's coordinates, where its bar's button bounds are laid out.
        var clickedPoint = Engine.PointToClient(GCursor.Position);
        // A release outside the whole bar is left for other sinks, and no button's depressed state
        // is touched.
        if (!mDcbBounds.Contains(clickedPoint))
        {
            return false;
        }

        // Non-left releases inside the bar are consumed but change nothing, so any depressed
        // buttons stay depressed.
        if (e.Button != MouseButton.Left)
        {
            return true;
        }

        // While the current command keeps the bar locked, a release goes on only if ActiveButton
        // is a DcbValueButton. Otherwise it is swallowed and depressed flags are left as they are.
        if (!mInputManager.Command.DcbUnlocked && ActiveButton is not DcbValueButton)
        {
            return true;
        }

        // Computed once before the loop. It is true only in the ModifyTraitArea and
        // DefineTraitArea menus. The data-block toggle cases below use it to send their change to
        // the selected area's traits instead of the window or pref-set flags.
        var isTempObjectMenu = mDisplayContext.DcbMenu is DcbMenu.ModifyTraitArea or DcbMenu.DefineTraitArea;
        // Each case that matches returns, so only the first depressed button containing the point
        // is acted on. A depressed button whose Function has no case falls out of the switch, and
        // the loop moves on to the next button.
        foreach (var button in GetCurrentDcbButtons())
        {
            // Buttons that were not pressed are skipped, so a release that started off the bar
            // cannot trigger anything.
            if (!button.IsDepressed)
            {
                continue;
            }

            var buttonBounds = button.Bounds;
            // A depressed button counts only if the release is still over it. Pressing one button
            // and releasing over another acts on neither.
            if (!buttonBounds.Contains(clickedPoint))
            {
                continue;
            }

            // The flag is cleared before dispatch because every case returns. On this path no
            // other button's depressed flag is cleared.
            button.IsDepressed = false;

            switch (button.Function)
            {
                // Across the cases in this file, HandleValueButtonClicked gets the button, the
                // command that edits the value, and a second command type. That second type
                // matches the submenu the button belongs to: None for main-bar buttons, or Tools,
                // Brightness, CharSize or a trait-area command. The last argument, when given, is
                // the current value.
                case DcbFunction.Range:
                    // The (int) cast truncates a floating value toward zero, so 12.9 would become
                    // 12. By contrast, Convert.ToInt32 used for Rotation rounds to nearest with
                    // ties to even.
                    HandleValueButtonClicked(button, SaabSaidCommandType.Range, SaabSaidCommandType.None, (int)ActiveWindowSettings.Range);
                    return true;
                case DcbFunction.ToolsRange:
                    HandleValueButtonClicked(button, SaabSaidCommandType.ToolsRange, SaabSaidCommandType.Tools, (int)ActiveWindowSettings.Range);
                    return true;
                case DcbFunction.RangeRingsOnOff:
                    // Range rings are toggled without recording anything with the undo manager and
                    // without clearing it, unlike the other on/off toggles here.
                    ActiveWindowSettings.ShowRangeRings = !ActiveWindowSettings.ShowRangeRings;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.RangeRingsScale:
                    HandleValueButtonClicked(button, SaabSaidCommandType.RangeRingScale, SaabSaidCommandType.Tools, ActiveWindowSettings.RangeRingsScale);
                    return true;
                case DcbFunction.MapReposition:
                    // The same function arms a different command depending on the menu. Main gives
                    // MapReposition, and any other menu gives ToolsMapReposition.
                    if (mDisplayContext.DcbMenu == DcbMenu.Main)
                    {
                        mInputManager.SetCommand(SaabSaidCommandType.MapReposition);
                    }
                    else
                    {
                        mInputManager.SetCommand(SaabSaidCommandType.ToolsMapReposition);
                    }

                    // ActiveButton is set after the command here, so the button is linked to the
                    // command that was just armed.
                    ActiveButton = button;
                    return true;
                case DcbFunction.Rotate:
                    // Rotation is an edit on the main bar and a Tools edit elsewhere. For a
                    // floating value, Convert.ToInt32 rounds to nearest with ties to even, so
                    // 358.5 gives 358 and 359.5 gives 360.
                    if (mDisplayContext.DcbMenu == DcbMenu.Main)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.Rotate, SaabSaidCommandType.None, Convert.ToInt32(ActiveWindowSettings.Rotation));
                    }
                    else
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.ToolsRotate, SaabSaidCommandType.Tools, Convert.ToInt32(ActiveWindowSettings.Rotation));
                    }

                    return true;
                case DcbFunction.Undo:
                    // When the input manager reports the mouse as clipped, mRepositionCursor is
                    // set before undo runs. The Dcb position cases set the same flag.
                    if (mInputManager.IsMouseClipped)
                    {
                        mRepositionCursor = true;
                    }

                    mInputManager.HandleUndoRequested();
                    return true;
                case DcbFunction.Default:
                    // Both of these just hand off to the input manager; Prefs arms a command
                    // without setting ActiveButton.
                    mInputManager.ResetDefaultsRequested();
                    return true;
                case DcbFunction.Prefs:
                    mInputManager.SetCommand(SaabSaidCommandType.Prefs);
                    return true;
                case DcbFunction.OpInits:
                    // ActiveButton is assigned before SetCommand here. The pref-set cases further
                    // down assign it after.
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.SetOperatingInitials);
                    return true;
                case DcbFunction.ChangePin:
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.ChangePin);
                    return true;
                case DcbFunction.Pref:
                    var prefButton = (DcbPrefButton)button;
                    // The id is the operating initials followed by the pref number padded to at
                    // least two digits. Initials "AB" with ActualPrefNumber 7 give "AB07", and 12
                    // gives "AB12". The cast assumes every button with the Pref function is a
                    // DcbPrefButton.
                    var id = $"{DisplaySettings.OperatingInitials}{prefButton.ActualPrefNumber:D2}";
                    // While a modify or delete pref-set command is active, clicking a slot hands
                    // its id to the slew handler. This happens even for an empty slot, and nothing
                    // is loaded.
                    if (mInputManager.Command.Type == SaabSaidCommandType.ModifyPrefSet || mInputManager.Command.Type == SaabSaidCommandType.DeletePrefSet)
                    {
                        mInputManager.HandlePrefSetSlew(id);
                        return true;
                    }

                    // A null PrefName marks an empty slot. The message is shown and nothing is
                    // loaded.
                    if (prefButton.PrefName == null)
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                        return true;
                    }

                    mPrefSetManager.LoadById(id);
                    return true;
                case DcbFunction.SavePref:
                    // Save pre-fills the command with the next free id from the pref-set manager,
                    // so the operator does not pick the slot.
                    mInputManager.SetCommand(SaabSaidCommandType.SavePrefSet, new[] { mPrefSetManager.GetNextAvailableId() });
                    ActiveButton = button;
                    return true;
                case DcbFunction.ModifyPref:
                    mInputManager.SetCommand(SaabSaidCommandType.ModifyPrefSet);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DeletePref:
                    mInputManager.SetCommand(SaabSaidCommandType.DeletePrefSet);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DayNite:
                    // Day/night clears the undo manager's stored setting rather than recording the
                    // old mode. An earlier stored setting is dropped before the flip.
                    mUndoManager.ClearStoredSetting();
                    DisplaySettings.NightMode = !DisplaySettings.NightMode;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.Brightness:
                    mInputManager.SetCommand(SaabSaidCommandType.Brightness);
                    return true;
                case DcbFunction.HoldBarsBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.HoldBarsBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.HoldBarsBrightness);
                    return true;
                case DcbFunction.MovementAreasBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.MovementAreasBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.MovementAreasBrightness);
                    return true;
                case DcbFunction.BackgroundBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.BackgroundBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.BackgroundBrightness);
                    return true;
                case DcbFunction.TrackBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.TrackBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.TrackBrightness);
                    return true;
                case DcbFunction.DataBlocksBrightness:
                    // Inside a trait-area menu this edits that area's data-block brightness, and
                    // no current value is passed. In any other menu it edits the active window's
                    // value under Brightness.
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.DefineTraitAreaDbBrightness, SaabSaidCommandType.DefineTraitAreaTraits);
                    }
                    else if (mDisplayContext.DcbMenu == DcbMenu.ModifyTraitArea)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.ModifyTraitAreaDbBrightness, SaabSaidCommandType.ModifyTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.DataBlocksBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.DataBlocksBrightness);
                    }

                    return true;
                case DcbFunction.ListsBrightness:
                    // Lists brightness and Dcb brightness read their current value from
                    // CurrentPrefSet, not from ActiveWindowSettings.
                    HandleValueButtonClicked(button, SaabSaidCommandType.ListsBrightness, SaabSaidCommandType.Brightness, CurrentPrefSet.ListsBrightness);
                    return true;
                case DcbFunction.TempMapAreasBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.TempMapAreasBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.TempMapAreasBrightness);
                    return true;
                case DcbFunction.TempMapTextBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.TempMapTextBrightness, SaabSaidCommandType.Brightness, ActiveWindowSettings.TempMapTextBrightness);
                    return true;
                case DcbFunction.DcbBrightness:
                    HandleValueButtonClicked(button, SaabSaidCommandType.DcbBrightness, SaabSaidCommandType.Brightness, CurrentPrefSet.DcbBrightness);
                    return true;
                case DcbFunction.CharSize:
                    mInputManager.SetCommand(SaabSaidCommandType.CharSize);
                    return true;
                case DcbFunction.DataBlockCharSize:
                    // This follows the same three-way split as data-block brightness: define trait
                    // area, modify trait area, or the window's own size under CharSize.
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.DefineTraitAreaDbCharSize, SaabSaidCommandType.DefineTraitAreaTraits);
                    }
                    else if (mDisplayContext.DcbMenu == DcbMenu.ModifyTraitArea)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.ModifyTraitAreaDbCharSize, SaabSaidCommandType.ModifyTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.DataBlockCharSize, SaabSaidCommandType.CharSize, ActiveWindowSettings.DataBlockCharSize);
                    }

                    return true;
                case DcbFunction.DcbCharSize:
                    // The Dcb, coast/suspend and preview-area sizes come from the pref set; the
                    // data-block and temp-data sizes come from the active window settings.
                    HandleValueButtonClicked(button, SaabSaidCommandType.DcbCharSize, SaabSaidCommandType.CharSize, CurrentPrefSet.DcbCharSize);
                    return true;
                case DcbFunction.CoastSuspendCharSize:
                    HandleValueButtonClicked(button, SaabSaidCommandType.CoastSuspendCharSize, SaabSaidCommandType.CharSize, CurrentPrefSet.CoastSuspendCharSize);
                    return true;
                case DcbFunction.TempDataCharSize:
                    HandleValueButtonClicked(button, SaabSaidCommandType.TempDataCharSize, SaabSaidCommandType.CharSize, ActiveWindowSettings.TempDataCharSize);
                    return true;
                case DcbFunction.PreviewAreaCharSize:
                    HandleValueButtonClicked(button, SaabSaidCommandType.PreviewAreaCharSize, SaabSaidCommandType.CharSize, CurrentPrefSet.PreviewAreaCharSize);
                    return true;
                case DcbFunction.Tools:
                    mInputManager.SetCommand(SaabSaidCommandType.Tools);
                    return true;
                case DcbFunction.NewWindow:
                    // With Count 5, the test gives 5 - 1 = 4, which is at least 4, so the click is
                    // consumed silently and no command is armed. With Count 4 it gives 3, and the
                    // new-window command proceeds.
                    if (CurrentPrefSet.Windows.Count - 1 >= 4)
                        return true;

                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.ToolsNewWindow);
                    return true;
                case DcbFunction.DeleteWindow:
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DeleteWindow);
                    return true;
                case DcbFunction.ResizeWindow:
                    // For the main window, resize and reposition are refused without a message,
                    // and the button is left popped up.
                    if (mWindowManager.ActiveWindow.IsMainWindow)
                    {
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.ResizeWindow);
                    return true;
                case DcbFunction.WindowReposition:
                    if (mWindowManager.ActiveWindow.IsMainWindow)
                    {
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.WindowReposition);
                    return true;
                case DcbFunction.History:
                    // History passes the window's HistoryLength as the current value. CursorSpeed
                    // passes none.
                    HandleValueButtonClicked(button, SaabSaidCommandType.History, SaabSaidCommandType.Tools, ActiveWindowSettings.HistoryLength);
                    return true;
                case DcbFunction.CursorSpeed:
                    HandleValueButtonClicked(button, SaabSaidCommandType.CursorSpeed, SaabSaidCommandType.Tools);
                    return true;
                case DcbFunction.PreviewReposition:
                    mInputManager.SetCommand(SaabSaidCommandType.PreviewReposition);
                    ActiveButton = button;
                    return true;
                case DcbFunction.CoastReposition:
                    mInputManager.SetCommand(SaabSaidCommandType.ToolsCoastReposition);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DcbTop:
                    // All four Dcb position cases run the same steps and differ only in the target
                    // position. CalculateSizes(1) runs, the scroll offset goes back to 0, and the
                    // old position is stored for undo. Only then is the new one written. Storing
                    // after the write would make undo restore the new position.
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Top;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbBottom:
                    // Same sequence as DcbTop, ending with the bar at the bottom.
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Bottom;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbLeft:
                    // Same sequence as DcbTop, ending with the bar on the left.
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Left;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbRight:
                    // Same sequence as DcbTop, ending with the bar on the right.
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Right;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.TempData:
                    mInputManager.SetCommand(SaabSaidCommandType.TempData);
                    return true;
                case DcbFunction.StoredGlobalTempData:
                    mInputManager.SetCommand(SaabSaidCommandType.StoredGlobalTempData);
                    return true;
                // The pref pages and the stored global temp-data pages share mPrefPage.
                // PrefsPage1, StoredGlobalTempDataPage1 and Pages1and2 all select page 1. A later
                // redraw reads the value.
                case DcbFunction.PrefsPage1:
                case DcbFunction.StoredGlobalTempDataPage1:
                case DcbFunction.StoredGlobalTempDataPages1and2:
                    mPrefPage = 1;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.PrefsPage2:
                case DcbFunction.StoredGlobalTempDataPage2:
                    mPrefPage = 2;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.StoredGlobalTempDataPage3:
                // Pages3and4 selects page 3, just as Pages1and2 selects page 1.
                case DcbFunction.StoredGlobalTempDataPages3and4:
                    mPrefPage = 3;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.StoredGlobalTempDataPage4:
                    mPrefPage = 4;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.SaveTempDataPreset:
                    // Saving a preset needs at least one visible global item. GetAllVisible is
                    // called again for the count, so each check runs its own query.
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Any() == false)
                    {
                        mInputManager.ShowSystemResponse("NO GLOBAL DATA");
                        return true;
                    }

                    // With 99 visible items the save proceeds; with 100 or more it is refused with
                    // a message and no command is armed.
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.SaveTempDataPreset);
                    return true;
                case DcbFunction.DeleteTempDataPreset:
                    // Deleting needs at least one stored preset. The check uses GetAll, so hidden
                    // or visible state does not matter here.
                    if (mTempDataPresetRepository.GetAll().Any() == false)
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                        return true;
                    }
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DeleteTempDataPreset);
                    return true;
                case DcbFunction.TempDataPreset:

                    // The preset is looked up by the button's ActualPrefNumber used as an id, and
                    // the result may be null. The cast assumes the button is a DcbPrefButton.
                    var preset = mTempDataPresetRepository.GetById(((DcbPrefButton)button).ActualPrefNumber);
                    // During a delete-preset command, the looked-up preset is passed to the slew
                    // handler, including a null one, and nothing is toggled.
                    if (mInputManager.Command.Type == SaabSaidCommandType.DeleteTempDataPreset)
                    {
                        mInputManager.HandleTempDataPresetSlew(preset);
                        return true;
                    }

                    if (preset is null)
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                    }

                    // For an existing preset whose data is also found, a hidden item is simply
                    // unhidden. A visible one has its preset toggle requested through the input
                    // manager. If the data id is not found, nothing happens.
                    if (preset is not null)
                    {
                        var tempData = mTempDataRepository.GetById(preset.DataId);
                        if (tempData is not null)
                        {
                            if (tempData.IsHidden)
                            {
                                tempData.IsHidden = false;
                            }
                            else
                            {
                                mInputManager.ToggleTempDataPresetRequested(preset.Id);
                            }
                        }
                    }

                    return true;
                case DcbFunction.DefineClosedArea:
                    // Defining a closed area, restricted area or temp text shares the same limit.
                    // At 100 or more visible items, a message is shown instead of arming the
                    // command.
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DefineClosedArea);
                    return true;
                case DcbFunction.DefineRestrictedArea:
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DefineRestrictedArea);
                    return true;
                case DcbFunction.DefineTempText:
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DefineTempText);
                    return true;
                case DcbFunction.ShowHiddenTempData:
                    // Showing hidden data clears the undo stored setting, then unhides every item
                    // from GetAll. The ToList snapshot is taken before the flags change.
                    if (mTempDataRepository.GetAll().Any(t => t.IsHidden) == false)
                    {
                        mInputManager.ShowSystemResponse("NO HIDDEN DATA");
                    }
                    else
                    {
                        mUndoManager.ClearStoredSetting();
                        mTempDataRepository.GetAll().ToList().ForEach(t => t.IsHidden = false);
                    }

                    return true;
                case DcbFunction.HideTempData:
                    // Hide and delete both need at least one visible global item. Otherwise only a
                    // message is shown and ActiveButton is left unchanged.
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Any() == false)
                    {
                        mInputManager.ShowSystemResponse("NO GLOBAL DATA");
                    }
                    else
                    {
                        ActiveButton = button;
                        mInputManager.SetCommand(SaabSaidCommandType.HideTempData);
                    }

                    return true;

                case DcbFunction.DeleteGlobalTempData:
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Any() == false)
                    {
                        mInputManager.ShowSystemResponse("NO GLOBAL DATA");
                    }
                    else
                    {
                        ActiveButton = button;
                        mInputManager.SetCommand(SaabSaidCommandType.DeleteGlobalTempData);
                    }

                    return true;
                case DcbFunction.VectorLength:
                    // VectorLength passes no current value, while LeaderLength passes the
                    // window's.
                    HandleValueButtonClicked(button, SaabSaidCommandType.VectorLength, SaabSaidCommandType.None);
                    return true;
                case DcbFunction.LeaderLength:
                    HandleValueButtonClicked(button, SaabSaidCommandType.LeaderLength, SaabSaidCommandType.None, ActiveWindowSettings.LeaderLength);
                    return true;
                case DcbFunction.LabelDeconflict:
                    // The toggle only takes effect while Range is below 500. At 500 or above the
                    // click is consumed with no change and no message.
                    if (ActiveWindowSettings.Range < 500)
                    {
                        ActiveWindowSettings.LabelDeconflictEnabled = !ActiveWindowSettings.LabelDeconflictEnabled;
                        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    }

                    return true;
                case DcbFunction.DataBlockEdit:
                    mInputManager.SetCommand(SaabSaidCommandType.DbEdit);
                    return true;
                case DcbFunction.DataBlockArea:
                    mInputManager.SetCommand(SaabSaidCommandType.DbArea);
                    return true;
                case DcbFunction.DefineDbOffArea:
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DefineOffArea);
                    return true;
                case DcbFunction.DefineDbTraitArea:
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.DefineTraitArea);
                    return true;
                case DcbFunction.ModifyDbTraitArea:
                    ActiveButton = button;
                    mInputManager.SetCommand(SaabSaidCommandType.ModifyTraitArea);
                    return true;
                case DcbFunction.DeleteOneDbArea:
                    mInputManager.SetCommand(SaabSaidCommandType.DeleteOneDbArea);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DeleteAllDbAreas:
                    mInputManager.SetCommand(SaabSaidCommandType.DeleteAllDbAreas);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DataBlocksOnOff:
                    // The old flag is stored for undo before the flip. Every track, and every temp
                    // text item from GetAllText, then gets SetShowDataBlock with this window's id.
                    // Those calls come after the flip. ToList snapshots each collection first.
                    mUndoManager.SetStoredSetting(SettingType.ShowDataBlocks, ActiveWindowSettings.ShowDataBlocks);
                    ActiveWindowSettings.ShowDataBlocks = !ActiveWindowSettings.ShowDataBlocks;
                    mTrackRepository.GetAll().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id));
                    mTempDataRepository.GetAllText().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id));
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.VectorOnOff:
                    mUndoManager.SetStoredSetting(SettingType.ShowVectorLine, ActiveWindowSettings.ShowVectorLine);
                    ActiveWindowSettings.ShowVectorLine = !ActiveWindowSettings.ShowVectorLine;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbAreaLeaderLength:
                    // Only the DefineTraitArea menu gets the define variant. Every other menu, the
                    // main one included, falls to the modify variant. Leader direction below
                    // splits the same way.
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.DefineTraitAreaLeaderLength, SaabSaidCommandType.DefineTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.ModifyTraitAreaLeaderLength, SaabSaidCommandType.ModifyTraitAreaTraits);
                    }

                    return true;
                case DcbFunction.DbAreaLeaderDirection:
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.DefineTraitAreaLeaderDirection, SaabSaidCommandType.DefineTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, SaabSaidCommandType.ModifyTraitAreaLeaderDirection, SaabSaidCommandType.ModifyTraitAreaTraits);
                    }
                    return true;
                case DcbFunction.HistoryOnOff:
                    mUndoManager.SetStoredSetting(SettingType.ShowHistory, ActiveWindowSettings.ShowHistory);
                    ActiveWindowSettings.ShowHistory = !ActiveWindowSettings.ShowHistory;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.CoastOnOff:
                    mUndoManager.SetStoredSetting(SettingType.ShowCoastList, CurrentPrefSet.ShowCoastList);
                    CurrentPrefSet.ShowCoastList = !CurrentPrefSet.ShowCoastList;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbFullPart:
                    // In each data-block field toggle, the undo setting is cleared first. In a
                    // trait-area menu, the selected area's trait is flipped and
                    // SaabSaidDbTraitAreaEdited is published with the area and the active window
                    // id. Otherwise a flag is flipped. A redraw follows in both cases.
                    // FullDataBlocks uses the window's flag; the other fields below use pref-set
                    // flags.
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.FullDataBlocks = !mDisplayContext.SelectedDbArea.Traits.FullDataBlocks;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        ActiveWindowSettings.FullDataBlocks = !ActiveWindowSettings.FullDataBlocks;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbAltitudeOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowAltitude = !mDisplayContext.SelectedDbArea.Traits.ShowAltitude;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowAltitudeInDb = !CurrentPrefSet.ShowAltitudeInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbTypeOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowAircraftType = !mDisplayContext.SelectedDbArea.Traits.ShowAircraftType;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowAircraftTypeInDb = !CurrentPrefSet.ShowAircraftTypeInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;

                case DcbFunction.DbSensorsOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowSensors = !mDisplayContext.SelectedDbArea.Traits.ShowSensors;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowSensorsInDb = !CurrentPrefSet.ShowSensorsInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbCategoryOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowAircraftCategory = !mDisplayContext.SelectedDbArea.Traits.ShowAircraftCategory;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowAircraftCategoryInDb = !CurrentPrefSet.ShowAircraftCategoryInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbFixOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowFix = !mDisplayContext.SelectedDbArea.Traits.ShowFix;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowFixInDb = !CurrentPrefSet.ShowFixInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbVelocityOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowVelocity = !mDisplayContext.SelectedDbArea.Traits.ShowVelocity;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowVelocityInDb = !CurrentPrefSet.ShowVelocityInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbScratchpadOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isTempObjectMenu)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowScratchpads = !mDisplayContext.SelectedDbArea.Traits.ShowScratchpads;
                        EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowScratchpadsInDb = !CurrentPrefSet.ShowScratchpadsInDb;
                    }
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbAreaVectorOnOff:
                    mUndoManager.ClearStoredSetting();
                    // This toggle does not check isTempObjectMenu. It always flips the selected
                    // area's vector trait, and it publishes only the edit event, not a separate
                    // redraw request.
                    mDisplayContext.SelectedDbArea.Traits.ShowVector = !mDisplayContext.SelectedDbArea.Traits.ShowVector;
                    EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbOnOff:
                    // The menu goes to Off from any other menu and to Main from Off, while DcbOff
                    // is flipped separately. From a submenu such as Tools, one click gives Off and
                    // the next gives Main.
                    if (mDisplayContext.DcbMenu != DcbMenu.Off)
                    {
                        mDisplayContext.DcbMenu = DcbMenu.Off;
                    }
                    else
                    {
                        mDisplayContext.DcbMenu = DcbMenu.Main;
                    }

                    DisplaySettings.DcbOff = !DisplaySettings.DcbOff;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.TermControl:
                    mInputManager.SetCommand(SaabSaidCommandType.TerminateTrack);
                    ActiveButton = button;
                    return true;
                case DcbFunction.TrackSuspend:
                    mInputManager.SetCommand(SaabSaidCommandType.SuspendTrack);
                    ActiveButton = button;
                    return true;
                case DcbFunction.InitControl:
                    mInputManager.SetCommand(SaabSaidCommandType.InitiateControl);
                    ActiveButton = button;
                    return true;
                case DcbFunction.Done:
                    // Done re-arms the command recorded as PreviousCommand on the current command.
                    // It does not change ActiveButton.
                    mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                    return true;
            }
        }

        // This is reached when no depressed button both contains the release point and has a
        // handled Function, for example a release on a gap between buttons. All depressed flags
        // are cleared, a redraw is requested, and the release is still consumed.
        GetCurrentDcbButtons().ForEach(b => b.IsDepressed = false);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);

        return true;
    }
}
