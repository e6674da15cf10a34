/*
 * Handles a mouse-button release over the display control bar: finds the depressed button under
 * the cursor and carries out that button's function. Most functions either start a command on
 * mInputManager (often recording the button as ActiveButton), pass a current setting value to
 * HandleValueButtonClicked, or flip a setting directly, recording or clearing an undo value
 * through mUndoManager and publishing DisplayUpdateRequested so the display redraws. The button's
 * IsDepressed flag is shared with the rest of the class. A handled release clears the flag on that
 * one button, and a release that no button claims clears the flags on all of them. The current
 * DcbMenu in mDisplayContext chooses between main, tools and trait-area forms of several
 * functions.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// Returns false only when the bar is hidden or the cursor lies outside its bounds. Every other
    /// path returns true, including releases that change nothing, so the result tells a caller
    /// whether the release fell on the bar, not whether it did anything.
    /// </summary>
    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        // A hidden bar has no buttons to hit, so the release is reported as not handled before any
        // hit testing.
        if (!DisplaySettings.ShowDcb)
        {
            return false;
        }

        // The hit point comes from the global cursor position mapped into display coordinates, not
        // from the event arguments. Every bounds test below uses this one point.
        var point = mWindowManager.ScreenToDisplay(GCursor.Position);

        // Releases outside the bar's rectangle are left unhandled. From here on the release
        // belongs to the bar even if no button reacts.
        if (!mDcbBounds.Contains(point))
        {
            return false;
        }

        // A right or middle release inside the bar is swallowed. It leaves every IsDepressed flag
        // as it was, because the reset at the end of the method is not reached.
        if (e.Button != MouseButton.Left)
        {
            return true;
        }

        // While the current command has not unlocked the bar, buttons are ignored, unless the
        // active button is a value button. In that case a release still goes through. This path
        // also skips the final reset, so depressed flags stay set.
        if (!mInputManager.Command.DcbUnlocked && ActiveButton is not DcbValueButton)
        {
            return true;
        }

        // Worked out once before the loop because the data-block trait toggles below all branch on
        // it. It is true in the Define and Modify trait area menus, where those toggles edit the
        // selected area instead of the global settings.
        var isDefineModifyTraitArea = mDisplayContext.DcbMenu is DcbMenu.ModifyTraitArea or DcbMenu.DefineTraitArea;

        // Only a button that is both depressed and under the release point is acted on. The first
        // such button whose function has a case returns from inside the switch, so at most one
        // button is handled per release.
        foreach (var button in GetCurrentDcbButtons())
        {
            if (!button.IsDepressed)
            {
                continue;
            }

            var buttonBounds = button.Bounds;

            if (!buttonBounds.Contains(point))
            {
                continue;
            }

            // The flag is cleared before dispatch so the button is drawn released whatever its
            // case goes on to do. ActiveButton, set by many cases, is what keeps a command's
            // button marked afterwards.
            button.IsDepressed = false;

            switch (button.Function)
            {
                // The same button gives a main-menu range command or a tools-menu range command.
                // The second command type passed differs to match (None versus Tools). The current
                // range is passed as an int.
                case DcbFunction.Range:
                    if (mDisplayContext.DcbMenu == DcbMenu.Main)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.Range, AsdexCommandType.None, (int)ActiveWindowSettings.Range);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.ToolsRange, AsdexCommandType.Tools, (int)ActiveWindowSettings.Range);
                    }

                    return true;
                // Reposition gives no value entry. It sets the matching command for the main or
                // tools menu and marks this button as the active one.
                case DcbFunction.MapReposition:
                    if (mDisplayContext.DcbMenu == DcbMenu.Main)
                    {
                        mInputManager.SetCommand(AsdexCommandType.MapReposition);
                    }
                    else
                    {
                        mInputManager.SetCommand(AsdexCommandType.ToolsMapReposition);
                    }

                    ActiveButton = button;
                    return true;
                // Like Range, but the window rotation is converted with Convert.ToInt32 before
                // being passed as the current value.
                case DcbFunction.Rotate:
                    if (mDisplayContext.DcbMenu == DcbMenu.Main)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.Rotate, AsdexCommandType.None, Convert.ToInt32(ActiveWindowSettings.Rotation));
                    }
                    else
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.ToolsRotate, AsdexCommandType.Tools, Convert.ToInt32(ActiveWindowSettings.Rotation));
                    }

                    return true;
                // When the mouse is clipped, mRepositionCursor is set before the undo runs, so the
                // flag is already in place when the undo changes the layout.
                case DcbFunction.Undo:
                    if (mInputManager.IsMouseClipped)
                    {
                        mRepositionCursor = true;
                    }

                    mInputManager.HandleUndoRequested();
                    return true;
                // Defaults and Prefs only forward a request or start a command. They do not set
                // ActiveButton.
                case DcbFunction.Default:
                    mInputManager.ResetDefaultsRequested();
                    return true;
                case DcbFunction.Prefs:
                    mInputManager.SetCommand(AsdexCommandType.Prefs);
                    return true;
                // Operating initials and PIN entry both keep this button active while their
                // command runs.
                case DcbFunction.OpInits:
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.SetOperatingInitials);
                    return true;
                case DcbFunction.ChangePin:
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.ChangePin);
                    return true;
                // Braces give this case its own scope for prefButton and selectedId.
                case DcbFunction.Pref:
                {
                    var prefButton = (DcbPrefButton)button;
                    // The id joins the operating initials to the button's pref number padded to
                    // two digits. For example, initials "AB" with pref number 7 give "AB07".
                    var selectedId = $"{DisplaySettings.OperatingInitials}{prefButton.ActualPrefNumber:D2}";
                    // In modify or delete mode the slot is passed on as a selection before the
                    // empty check. Choosing a slot with no stored set is therefore left to
                    // HandlePrefSetSlew and does not give "NO STORED DATA" here.
                    if (mInputManager.Command.Type is AsdexCommandType.ModifyPrefSet or AsdexCommandType.DeletePrefSet)
                    {
                        mInputManager.HandlePrefSetSlew(selectedId);
                        return true;
                    }

                    // Outside modify and delete, an empty slot gives a system response and loads
                    // nothing.
                    if (prefButton.PrefName is null)
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                        return true;
                    }

                    mPrefSetManager.LoadById(selectedId);
                    return true;
                }
                // Saving starts the command with the next free id from mPrefSetManager as its one
                // argument, so the save target is fixed when the button is pressed.
                case DcbFunction.SavePref:
                    mInputManager.SetCommand(AsdexCommandType.SavePrefSet, [mPrefSetManager.GetNextAvailableId()]);
                    ActiveButton = button;
                    return true;
                // Modify and delete only enter a mode. The set to act on is chosen later by
                // pressing a Pref button, which the Pref case above sends to HandlePrefSetSlew.
                case DcbFunction.ModifyPref:
                    mInputManager.SetCommand(AsdexCommandType.ModifyPrefSet);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DeletePref:
                    mInputManager.SetCommand(AsdexCommandType.DeletePrefSet);
                    ActiveButton = button;
                    return true;
                // Day/night is flipped directly. The stored undo setting is cleared, not replaced
                // with the old mode, so Undo is not given this change.
                case DcbFunction.DayNite:
                    mUndoManager.ClearStoredSetting();
                    DisplaySettings.NightMode = !DisplaySettings.NightMode;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.SafetyLogic:
                    mInputManager.SetCommand(AsdexCommandType.SafetyLogic);
                    return true;
                // The same function maps to the safety-logic closed-runway command when the Safety
                // Logic menu is showing, and to the temp-data form from any other menu.
                case DcbFunction.ClosedRunway:
                    if (mDisplayContext.DcbMenu == DcbMenu.SafetyLogic)
                    {
                        mInputManager.SetCommand(AsdexCommandType.ClosedRunway);
                    }
                    else
                    {
                        mInputManager.SetCommand(AsdexCommandType.TempDataClosedRunway);
                    }

                    return true;
                // Brightness opens the brightness submenu. The value buttons below pass Brightness
                // as their second command type.
                case DcbFunction.Brightness:
                    mInputManager.SetCommand(AsdexCommandType.Brightness);
                    return true;
                // Hold bars, movement areas, background, track and the temp map brightnesses come
                // from ActiveWindowSettings, so they are per window. Lists and DCB brightness
                // further down come from CurrentPrefSet instead.
                case DcbFunction.HoldBarsBrightness:
                    HandleValueButtonClicked(button, AsdexCommandType.HoldBarsBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.HoldBarsBrightness);
                    return true;
                case DcbFunction.MovementAreasBrightness:
                    HandleValueButtonClicked(button, AsdexCommandType.MovementAreasBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.MovementAreasBrightness);
                    return true;
                case DcbFunction.BackgroundBrightness:
                    HandleValueButtonClicked(button, AsdexCommandType.BackgroundBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.BackgroundBrightness);
                    return true;
                case DcbFunction.TrackBrightness:
                    HandleValueButtonClicked(button, AsdexCommandType.TrackBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.TrackBrightness);
                    return true;
                // Inside a trait area menu, data-block brightness edits the area's traits and
                // passes no current value. Elsewhere it uses the active window's data-block
                // brightness under the Brightness submenu.
                case DcbFunction.DataBlocksBrightness:
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.DefineTraitAreaDbBrightness, AsdexCommandType.DefineTraitAreaTraits);
                    }
                    else if (mDisplayContext.DcbMenu == DcbMenu.ModifyTraitArea)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.ModifyTraitAreaDbBrightness, AsdexCommandType.ModifyTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.DataBlocksBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.DataBlocksBrightness);
                    }

                    return true;
                case DcbFunction.ListsBrightness:
                    // Lists brightness is read from the pref set, not the window settings, so it
                    // is shared across windows.
                    HandleValueButtonClicked(button, AsdexCommandType.ListsBrightness, AsdexCommandType.Brightness, CurrentPrefSet.ListsBrightness);
                    return true;
                case DcbFunction.TempMapAreasBrightness:
                    HandleValueButtonClicked(button, AsdexCommandType.TempMapAreasBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.TempMapAreasBrightness);
                    return true;
                case DcbFunction.TempMapTextBrightness:
                    HandleValueButtonClicked(button, AsdexCommandType.TempMapTextBrightness, AsdexCommandType.Brightness, ActiveWindowSettings.TempMapTextBrightness);
                    return true;
                case DcbFunction.DcbBrightness:
                    // DCB brightness is also a pref-set value.
                    HandleValueButtonClicked(button, AsdexCommandType.DcbBrightness, AsdexCommandType.Brightness, CurrentPrefSet.DcbBrightness);
                    return true;
                // CharSize opens the character-size submenu. The size buttons below pass CharSize
                // as their second command type.
                case DcbFunction.CharSize:
                    mInputManager.SetCommand(AsdexCommandType.CharSize);
                    return true;
                // Uses the same three-way menu split as data-block brightness. Only the
                // non-trait-area form passes a current value, taken from the active window.
                case DcbFunction.DataBlockCharSize:
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.DefineTraitAreaDbCharSize, AsdexCommandType.DefineTraitAreaTraits);
                    }
                    else if (mDisplayContext.DcbMenu == DcbMenu.ModifyTraitArea)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.ModifyTraitAreaDbCharSize, AsdexCommandType.ModifyTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.DataBlockCharSize, AsdexCommandType.CharSize, ActiveWindowSettings.DataBlockCharSize);
                    }

                    return true;
                // DCB, coast/suspend and preview-area sizes are pref-set values. Temp-data size is
                // per window.
                case DcbFunction.DcbCharSize:
                    HandleValueButtonClicked(button, AsdexCommandType.DcbCharSize, AsdexCommandType.CharSize, CurrentPrefSet.DcbCharSize);
                    return true;
                case DcbFunction.CoastSuspendCharSize:
                    HandleValueButtonClicked(button, AsdexCommandType.CoastSuspendCharSize, AsdexCommandType.CharSize, CurrentPrefSet.CoastSuspendCharSize);
                    return true;
                case DcbFunction.TempDataCharSize:
                    HandleValueButtonClicked(button, AsdexCommandType.TempDataCharSize, AsdexCommandType.CharSize, ActiveWindowSettings.TempDataCharSize);
                    return true;
                case DcbFunction.PreviewAreaCharSize:
                    HandleValueButtonClicked(button, AsdexCommandType.PreviewAreaCharSize, AsdexCommandType.CharSize, CurrentPrefSet.PreviewAreaCharSize);
                    return true;
                // A close-runway button with no label does nothing. Otherwise the label and the
                // button's current On state are passed so the request can open or close that
                // runway.
                case DcbFunction.CloseRunway:
                    var closeRunwayButton = (DcbConfigButton)button;
                    if (closeRunwayButton.Label is not null)
                    {
                        mInputManager.OpenCloseRunwayRequested(closeRunwayButton.Label, closeRunwayButton.On);
                    }

                    return true;
                case DcbFunction.RunwayConfig:
                    mInputManager.SetCommand(AsdexCommandType.RunwayConfig);
                    return true;
                // Preset slots are numbered from 1 and RunwayConfigurations from 0, so slot 3
                // selects RunwayConfigurations[2]. Empty slots give "NO STORED DATA", and pressing
                // the preset that is already active does nothing.
                case DcbFunction.RunwayConfigPreset:
                    var configPresetButton = (DcbPrefButton)button;
                    if (configPresetButton.PrefName is null)
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                        return true;
                    }

                    if (configPresetButton.PrefIsActive)
                    {
                        return true;
                    }

                    mInputManager.SetRunwayConfigurationRequested(RunwayConfigurations[configPresetButton.ActualPrefNumber - 1]);
                    return true;
                // Tower config and arrival alerts open the command in which TowerConfigPreset
                // buttons act. The command type decides whether those buttons change active
                // positions or arrival-alert inhibits.
                case DcbFunction.TowerConfig:
                    mInputManager.SetCommand(AsdexCommandType.TowerConfig);
                    return true;
                case DcbFunction.ArrivalAlerts:
                    mInputManager.SetCommand(AsdexCommandType.ArrivalAlerts);
                    return true;
                case DcbFunction.TrackAlertInhibit:
                    mInputManager.SetCommand(AsdexCommandType.TrackAlertInhibit);
                    ActiveButton = button;
                    return true;
                // Enabling alerts for all tracks is a single request with no command mode.
                case DcbFunction.AllTracksEnableAlerts:
                    mInputManager.EnableAllAlertsRequested();
                    return true;
                case DcbFunction.AlertReposition:
                    mInputManager.SetCommand(AsdexCommandType.AlertReposition);
                    ActiveButton = button;
                    return true;
                // Volume and cursor speed pass no current value. Volume passes SafetyLogic as its
                // second command type.
                case DcbFunction.Volume:
                    HandleValueButtonClicked(button, AsdexCommandType.Volume, AsdexCommandType.SafetyLogic);
                    return true;
                // The test message plays right away, after the stored undo setting is cleared. The
                // VolumeTest command is entered afterwards so Done can tell this mode apart.
                case DcbFunction.VolumeTest:
                    mUndoManager.ClearStoredSetting();
                    mAuralAlertManager.Play([AsdexAuralAlert.TestMessage]);
                    mInputManager.SetCommand(AsdexCommandType.VolumeTest);
                    return true;
                case DcbFunction.Tools:
                    mInputManager.SetCommand(AsdexCommandType.Tools);
                    return true;
                // Creating a window is silently refused once Windows.Count reaches 5. For example,
                // with 5 windows, 5 - 1 = 4 meets the limit and the button does nothing.
                case DcbFunction.NewWindow:
                    if (CurrentPrefSet.Windows.Count - 1 >= 4)
                    {
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.ToolsNewWindow);
                    return true;
                case DcbFunction.DeleteWindow:
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DeleteWindow);
                    return true;
                // The main window cannot be resized or moved. Pressing these with it active
                // returns with no command and no message.
                case DcbFunction.ResizeWindow:
                    if (mWindowManager.ActiveWindow.IsMainWindow) return true;
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.ResizeWindow);
                    return true;
                case DcbFunction.WindowReposition:
                    if (mWindowManager.ActiveWindow.IsMainWindow) return true;
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.WindowReposition);
                    return true;
                // History passes the active window's history length as its current value, under
                // the Tools submenu.
                case DcbFunction.History:
                    HandleValueButtonClicked(button, AsdexCommandType.History, AsdexCommandType.Tools, ActiveWindowSettings.HistoryLength);
                    return true;
                case DcbFunction.CursorSpeed:
                    HandleValueButtonClicked(button, AsdexCommandType.CursorSpeed, AsdexCommandType.Tools);
                    return true;
                case DcbFunction.PreviewReposition:
                    mInputManager.SetCommand(AsdexCommandType.PreviewReposition);
                    ActiveButton = button;
                    return true;
                case DcbFunction.CoastReposition:
                    mInputManager.SetCommand(AsdexCommandType.ToolsCoastReposition);
                    ActiveButton = button;
                    return true;
                // The four position buttons do the same steps with a different target side. The
                // undo value must be stored before the assignment so it holds the old side. The
                // scroll offset is zeroed for the new layout, and mRepositionCursor is set before
                // the redraw is requested.
                case DcbFunction.DcbTop:
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Top;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbBottom:
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Bottom;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbLeft:
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Left;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DcbRight:
                    CalculateSizes(1);
                    mDisplayContext.DcbScrollOffset = 0;
                    mUndoManager.SetStoredSetting(SettingType.DcbPosition, CurrentPrefSet.DcbPosition);
                    CurrentPrefSet.DcbPosition = DcbPosition.Right;
                    mRepositionCursor = true;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Temp data and stored global temp data each open their submenu command.
                case DcbFunction.TempData:
                    mInputManager.SetCommand(AsdexCommandType.TempData);
                    return true;
                case DcbFunction.StoredGlobalTempData:
                    mInputManager.SetCommand(AsdexCommandType.StoredGlobalTempData);
                    return true;
                // One page field, mPrefPage, serves pref sets, runway presets and stored temp data
                // alike. A two-page button maps to the lower page number: 1-and-2 gives page 1,
                // and 3-and-4 gives page 3.
                case DcbFunction.PrefsPage1:
                case DcbFunction.RunwayConfigPresetsPage1:
                case DcbFunction.StoredGlobalTempDataPage1:
                case DcbFunction.StoredGlobalTempDataPages1and2:
                    mPrefPage = 1;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Page 2 buttons for all three paged lists set the same shared field.
                case DcbFunction.PrefsPage2:
                case DcbFunction.RunwayConfigPresetsPage2:
                case DcbFunction.StoredGlobalTempDataPage2:
                    mPrefPage = 2;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Page 3 buttons and the pages 3-and-4 button set the shared field to 3.
                case DcbFunction.RunwayConfigPresetsPage3:
                case DcbFunction.StoredGlobalTempDataPage3:
                case DcbFunction.StoredGlobalTempDataPages3and4:
                    mPrefPage = 3;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Only the stored temp data list has a fourth page.
                case DcbFunction.StoredGlobalTempDataPage4:
                    mPrefPage = 4;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Saving needs at least one visible item and fewer than 100. GetAllVisible is
                // called and enumerated separately for each check.
                case DcbFunction.SaveTempDataPreset:
                    if (!mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Any())
                    {
                        mInputManager.ShowSystemResponse("NO GLOBAL DATA");
                        return true;
                    }

                    // 100 is the upper bound used for visible temp data here and in the three
                    // define cases. At 100 or more, saving is refused with "ERROR: MAX LIMIT".
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.SaveTempDataPreset);
                    return true;
                // Delete mode is entered only when at least one preset is stored. Otherwise "NO
                // STORED DATA" is shown.
                case DcbFunction.DeleteTempDataPreset:
                    if (!mTempDataPresetRepository.GetAll().Any())
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DeleteTempDataPreset);
                    return true;
                case DcbFunction.TempDataPreset:
                    // The lookup uses the button's pref number as the preset id and may return
                    // null for an empty slot.
                    var tempDataPreset = mTempDataPresetRepository.GetById(((DcbPrefButton)button).ActualPrefNumber);

                    // In delete mode the preset, possibly null, goes straight to
                    // HandleTempDataPresetSlew. The null message and the show/hide logic below are
                    // skipped.
                    if (mInputManager.Command.Type == AsdexCommandType.DeleteTempDataPreset)
                    {
                        mInputManager.HandleTempDataPresetSlew(tempDataPreset);
                        return true;
                    }

                    // An empty slot shows "NO STORED DATA". The following non-null check then
                    // makes the rest of the case a no-op.
                    if (tempDataPreset is null)
                    {
                        mInputManager.ShowSystemResponse("NO STORED DATA");
                    }

                    if (tempDataPreset is not null)
                    {
                        // When the preset's linked data no longer exists in the repository,
                        // nothing happens and no message is shown.
                        var tempData = mTempDataRepository.GetById(tempDataPreset.DataId);
                        if (tempData is not null)
                        {
                            // Data hidden by Hide Temp Data is simply shown again here, with no
                            // toggle request sent for the preset.
                            if (tempData.IsHidden)
                            {
                                // Set the previously-temp-hidden data back to showing.
                                tempData.IsHidden = false;
                            }
                            else
                            {
                                mInputManager.ToggleTempDataPresetRequested(tempDataPreset.Id);
                            }
                        }
                    }

                    return true;
                // Tower position buttons are numbered from 1, so button Id 2 selects Positions[1].
                // An unlabelled button, or the position set as the configuration's default, cannot
                // be toggled.
                case DcbFunction.TowerConfigPreset:
                    var towerConfigButton = ((DcbConfigButton)button);
                    if (towerConfigButton.Label is null)
                    {
                        return true;
                    }

                    var positionId = Positions[towerConfigButton.Id - 1].Id;
                    if (mDisplayContext.Configuration.DefaultPositionId == positionId)
                    {
                        return true;
                    }

                    // In Tower Config mode the button changes which positions are active, using
                    // its On state to decide between removing and adding. In any other mode it
                    // enables or inhibits arrival alerts for the position.
                    if (mInputManager.Command.Type == AsdexCommandType.TowerConfig)
                    {
                        mUndoManager.ClearStoredSetting();
                        if (towerConfigButton.On)
                        {
                            DisplaySettings.ActivePositionIds.Remove(positionId);
                        }
                        else
                        {
                            DisplaySettings.ActivePositionIds.Add(positionId);
                        }
                    }
                    else
                    {
                        mInputManager.EnableInhibitArrivalAlertsRequested(positionId, towerConfigButton.On);
                    }

                    // The button's own On flag is flipped after the request is made from its old
                    // value, so it shows the new state. This case publishes no redraw.
                    towerConfigButton.On = !towerConfigButton.On;
                    return true;
                // Closed areas, restricted areas and temp text each refuse a new definition once
                // 100 visible items exist, and keep the button active otherwise.
                case DcbFunction.DefineClosedArea:
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DefineClosedArea);
                    return true;
                case DcbFunction.DefineRestrictedArea:
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DefineRestrictedArea);
                    return true;
                case DcbFunction.DefineTempText:
                    if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Count() >= 100)
                    {
                        mInputManager.ShowSystemResponse("ERROR: MAX LIMIT");
                        return true;
                    }

                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DefineTempText);
                    return true;
                // When anything is hidden, all temp data is made visible at once, after the stored
                // undo setting is cleared. ToList is needed because ForEach is a List method.
                case DcbFunction.ShowHiddenTempData:
                    if (!mTempDataRepository.GetAll().Any(t => t.IsHidden))
                    {
                        mInputManager.ShowSystemResponse("NO HIDDEN DATA");
                    }
                    else
                    {
                        mUndoManager.ClearStoredSetting();
                        mTempDataRepository.GetAll().ToList().ForEach(t => t.IsHidden = false);
                    }

                    return true;
                // Hide and delete both need at least one visible item, or they answer "NO GLOBAL
                // DATA" without entering a command.
                case DcbFunction.HideTempData:
                    if (!mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Any())
                    {
                        mInputManager.ShowSystemResponse("NO GLOBAL DATA");
                    }
                    else
                    {
                        ActiveButton = button;
                        mInputManager.SetCommand(AsdexCommandType.HideTempData);
                    }

                    return true;
                case DcbFunction.DeleteGlobalTempData:
                    if (!mTempDataRepository.GetAllVisible(mTempDataPresetRepository).Any())
                    {
                        mInputManager.ShowSystemResponse("NO GLOBAL DATA");
                    }
                    else
                    {
                        ActiveButton = button;
                        mInputManager.SetCommand(AsdexCommandType.DeleteGlobalTempData);
                    }

                    return true;
                // Vector length passes no current value. Leader length passes the active window's
                // value. Both use None as the second command type, like the main-menu range.
                case DcbFunction.VectorLength:
                    HandleValueButtonClicked(button, AsdexCommandType.VectorLength, AsdexCommandType.None);
                    return true;
                case DcbFunction.LeaderLength:
                    HandleValueButtonClicked(button, AsdexCommandType.LeaderLength, AsdexCommandType.None, ActiveWindowSettings.LeaderLength);
                    return true;
                // Data-block edit and area open their submenus. The define, modify and delete area
                // buttons below keep themselves active while their command runs.
                case DcbFunction.DataBlockEdit:
                    mInputManager.SetCommand(AsdexCommandType.DbEdit);
                    return true;
                case DcbFunction.DataBlockArea:
                    mInputManager.SetCommand(AsdexCommandType.DbArea);
                    return true;
                case DcbFunction.DefineDbOffArea:
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DefineOffArea);
                    return true;
                case DcbFunction.DefineDbTraitArea:
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.DefineTraitArea);
                    return true;
                case DcbFunction.ModifyDbTraitArea:
                    ActiveButton = button;
                    mInputManager.SetCommand(AsdexCommandType.ModifyTraitArea);
                    return true;
                case DcbFunction.DeleteOneDbArea:
                    mInputManager.SetCommand(AsdexCommandType.DeleteOneDbArea);
                    ActiveButton = button;
                    return true;
                case DcbFunction.DeleteAllDbAreas:
                    mInputManager.SetCommand(AsdexCommandType.DeleteAllDbAreas);
                    ActiveButton = button;
                    return true;
                // The old flag is stored for undo before it is flipped. Then every track and every
                // temp text item has SetShowDataBlock called with the active window's Id, after
                // the flip.
                case DcbFunction.DataBlocksOnOff:
                    mUndoManager.SetStoredSetting(SettingType.ShowDataBlocks, ActiveWindowSettings.ShowDataBlocks);
                    ActiveWindowSettings.ShowDataBlocks = !ActiveWindowSettings.ShowDataBlocks;
                    mTrackRepository.GetAll().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id));
                    mTempDataRepository.GetAllText().ToList().ForEach(t => t.SetShowDataBlock(ActiveWindowSettings.Id));
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Vector lines are a per-window toggle with an undo value.
                case DcbFunction.VectorOnOff:
                    mUndoManager.SetStoredSetting(SettingType.ShowVectorLine, ActiveWindowSettings.ShowVectorLine);
                    ActiveWindowSettings.ShowVectorLine = !ActiveWindowSettings.ShowVectorLine;
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Leader length and direction for a trait area take the Define form only in the
                // Define Trait Area menu. Any other menu gets the Modify form.
                case DcbFunction.DbAreaLeaderLength:
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.DefineTraitAreaLeaderLength, AsdexCommandType.DefineTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.ModifyTraitAreaLeaderLength, AsdexCommandType.ModifyTraitAreaTraits);
                    }

                    return true;
                case DcbFunction.DbAreaLeaderDirection:
                    if (mDisplayContext.DcbMenu == DcbMenu.DefineTraitArea)
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.DefineTraitAreaLeaderDirection, AsdexCommandType.DefineTraitAreaTraits);
                    }
                    else
                    {
                        HandleValueButtonClicked(button, AsdexCommandType.ModifyTraitAreaLeaderDirection, AsdexCommandType.ModifyTraitAreaTraits);
                    }

                    return true;
                // History display is per window and coast list display is per pref set. Both store
                // their old value for undo before flipping.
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
                // The data-block field toggles from here to the scratchpad case share one shape.
                // The undo value is cleared, not stored. In a trait area menu the selected area's
                // trait is flipped and DbTraitAreaEdited is published with the active window's Id.
                // Otherwise the global setting is flipped. A redraw is requested in both paths.
                case DcbFunction.DbFullPart:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.FullDataBlocks = !mDisplayContext.SelectedDbArea.Traits.FullDataBlocks;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        // Full/partial is the one field toggle in this group kept in the window
                        // settings. The rest go to CurrentPrefSet.
                        ActiveWindowSettings.FullDataBlocks = !ActiveWindowSettings.FullDataBlocks;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Altitude, type, sensors, category, fix, velocity and scratchpads follow the same
                // pattern, with the non-area values kept in CurrentPrefSet.
                case DcbFunction.DbAltitudeOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowAltitude = !mDisplayContext.SelectedDbArea.Traits.ShowAltitude;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowAltitudeInDb = !CurrentPrefSet.ShowAltitudeInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbTypeOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowAircraftType = !mDisplayContext.SelectedDbArea.Traits.ShowAircraftType;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowAircraftTypeInDb = !CurrentPrefSet.ShowAircraftTypeInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbSensorsOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowSensors = !mDisplayContext.SelectedDbArea.Traits.ShowSensors;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowSensorsInDb = !CurrentPrefSet.ShowSensorsInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbCategoryOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowAircraftCategory = !mDisplayContext.SelectedDbArea.Traits.ShowAircraftCategory;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowAircraftCategoryInDb = !CurrentPrefSet.ShowAircraftCategoryInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbFixOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowFix = !mDisplayContext.SelectedDbArea.Traits.ShowFix;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowFixInDb = !CurrentPrefSet.ShowFixInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbVelocityOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowVelocity = !mDisplayContext.SelectedDbArea.Traits.ShowVelocity;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowVelocityInDb = !CurrentPrefSet.ShowVelocityInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                case DcbFunction.DbScratchpadOnOff:
                    mUndoManager.ClearStoredSetting();
                    if (isDefineModifyTraitArea)
                    {
                        mDisplayContext.SelectedDbArea.Traits.ShowScratchpads = !mDisplayContext.SelectedDbArea.Traits.ShowScratchpads;
                        EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    }
                    else
                    {
                        CurrentPrefSet.ShowScratchpadsInDb = !CurrentPrefSet.ShowScratchpadsInDb;
                    }

                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    return true;
                // Unlike the toggles above, this one reads SelectedDbArea with no menu check and
                // requests no general redraw. It only publishes the area edit.
                case DcbFunction.DbAreaVectorOnOff:
                    mUndoManager.ClearStoredSetting();
                    mDisplayContext.SelectedDbArea.Traits.ShowVector = !mDisplayContext.SelectedDbArea.Traits.ShowVector;
                    EventBus.Publish(this, new DbTraitAreaEdited(mDisplayContext.SelectedDbArea, ActiveWindow.Id), DisplaySettings.EventScope);
                    return true;
                // Any menu other than Off switches to Off, and Off switches back to Main, so the
                // submenu showing before is not restored. DcbOff is inverted separately from the
                // menu change.
                case DcbFunction.DcbOnOff:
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
                // Terminate, suspend and initiate control each enter a track command and keep this
                // button active.
                case DcbFunction.TermControl:
                    mInputManager.SetCommand(AsdexCommandType.TerminateTrack);
                    ActiveButton = button;
                    return true;
                case DcbFunction.TrackSuspend:
                    mInputManager.SetCommand(AsdexCommandType.SuspendTrack);
                    ActiveButton = button;
                    return true;
                case DcbFunction.InitControl:
                    mInputManager.SetCommand(AsdexCommandType.InitiateControl);
                    ActiveButton = button;
                    return true;
                // Done leaves the volume test for no command at all. From any other command it
                // returns to the command's PreviousCommand.
                case DcbFunction.Done:
                    if (mInputManager.Command.Type == AsdexCommandType.VolumeTest)
                    {
                        mInputManager.SetCommand(AsdexCommandType.None);
                    }
                    else
                    {
                        mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                    }

                    return true;
            }
        }

        // Invalid button clicked, so reset depressed values
        GetCurrentDcbButtons().ForEach(b => b.IsDepressed = false);
        // Reached when no depressed button lies under the point, or when the matched button's
        // function has no case above. Every button's flag has just been cleared, and this redraw
        // shows them released.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return true;
    }
}
