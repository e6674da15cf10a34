/*
 * Lays out, fills and draws the DCB button panel for one display window, and handles mouse
 * movement and presses over it. Render sizes the panel from a character size, stepping that size
 * down from 3 toward 1 until the panel fits along its long axis. It then places the panel at the
 * top, bottom, left or right edge and positions each visible button, in a two-row grid when
 * horizontal or a single column when vertical. Before drawing each button it calls
 * PopulateButtonData to copy current settings into it, and it publishes DcbResized when the menu
 * bounds or button size change. The mouse handlers hit-test against mDcbBounds, mCurrentMenuBounds
 * and the button Bounds set by the last Render.
 */
using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// Copies the live value behind a button's function into the button before it is drawn. The
    /// casts assume each function is paired with a matching button subclass; a mismatch throws
    /// InvalidCastException. Functions with an empty case keep whatever the button already holds.
    /// </summary>
    private void PopulateButtonData(DcbButton button)
    {
        // In the trait-area menus, the data-block buttons below show the selected area's traits
        // instead of the window or pref-set values. SelectedDbArea is null-forgiven, so it must be
        // set whenever either menu is open.
        var editingOtherArea = mDisplayContext.DcbMenu is DcbMenu.ModifyTraitArea or DcbMenu.DefineTraitArea;

        switch (button.Function)
        {
            case DcbFunction.SafetyLogic:
                // The third line shows the name of the runway configuration currently returned by
                // the repository.
                button.Lines = ["SAFETY", "LOGIC", mSafetyLogicConfigurationRepository.GetRunwayConfiguration().Name];
                break;
            case DcbFunction.Range:
                ((DcbValueButton)button).Value = (int)ActiveWindowSettings.Range;
                break;
            case DcbFunction.MapReposition:
                break;
            case DcbFunction.Rotate:
                ((DcbValueButton)button).Value = Convert.ToInt32(ActiveWindowSettings.Rotation);
                break;
            case DcbFunction.DataBlocksOnOff:
                ((DcbToggleButton)button).On = ActiveWindowSettings.ShowDataBlocks;
                break;
            case DcbFunction.DcbOnOff:
                ((DcbToggleButton)button).On = !DisplaySettings.DcbOff;
                break;
            case DcbFunction.Prefs:
                // A single space stands in for a missing title, so the button still gets a second
                // line.
                button.Lines = ["PREF", CurrentPrefSet.Title ?? " "];
                break;
            case DcbFunction.Pref:
                var prefButton = (DcbPrefButton)button;
                // Pref slots are paged 16 at a time, so on page 2 the offset is 16.
                prefButton.PrefNumberOffset = (mPrefPage - 1) * 16;
                // A pref set matches only when both the operating initials and its index match.
                // With no match, the name becomes null.
                var prefSet = mPrefSets.Find(p => p.OperatingInitials == DisplaySettings.OperatingInitials && p.Index == prefButton.ActualPrefNumber);
                prefButton.PrefName = prefSet?.Title;
                // The non-null Id check stops an unsaved current set from matching a missing slot,
                // where both Ids would be null.
                prefButton.PrefIsActive = CurrentPrefSet.Id != null && CurrentPrefSet.Id == prefSet?.Id;
                break;
            case DcbFunction.DayNite:
                ((DcbToggleButton)button).On = !DisplaySettings.NightMode;
                break;
            case DcbFunction.LeaderLength:
                ((DcbValueButton)button).Value = ActiveWindowSettings.LeaderLength;
                break;
            case DcbFunction.VectorLength:
                ((DcbValueButton)button).Value = CurrentPrefSet.VectorLength;
                break;
            case DcbFunction.VectorOnOff:
                ((DcbToggleButton)button).On = ActiveWindowSettings.ShowVectorLine;
                break;
            case DcbFunction.Volume:
                ((DcbValueButton)button).Value = DisplaySettings.Volume;
                break;
            case DcbFunction.HoldBarsBrightness:
                ((DcbValueButton)button).Value = ActiveWindowSettings.HoldBarsBrightness;
                break;
            case DcbFunction.MovementAreasBrightness:
                ((DcbValueButton)button).Value = ActiveWindowSettings.MovementAreasBrightness;
                break;
            case DcbFunction.BackgroundBrightness:
                ((DcbValueButton)button).Value = ActiveWindowSettings.BackgroundBrightness;
                break;
            case DcbFunction.TrackBrightness:
                ((DcbValueButton)button).Value = ActiveWindowSettings.TrackBrightness;
                break;
            case DcbFunction.DataBlocksBrightness:
                ((DcbValueButton)button).Value = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.DataBlocksBrightness : ActiveWindowSettings.DataBlocksBrightness;
                break;
            case DcbFunction.ListsBrightness:
                ((DcbValueButton)button).Value = CurrentPrefSet.ListsBrightness;
                break;
            case DcbFunction.TempMapAreasBrightness:
                ((DcbValueButton)button).Value = ActiveWindowSettings.TempMapAreasBrightness;
                break;
            case DcbFunction.TempMapTextBrightness:
                ((DcbValueButton)button).Value = ActiveWindowSettings.TempMapTextBrightness;
                break;
            case DcbFunction.DcbBrightness:
                ((DcbValueButton)button).Value = CurrentPrefSet.DcbBrightness;
                break;
            case DcbFunction.DataBlockCharSize:
                ((DcbValueButton)button).Value = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.DataBlocksCharSize : ActiveWindowSettings.DataBlockCharSize;
                break;
            case DcbFunction.DcbCharSize:
                ((DcbValueButton)button).Value = CurrentPrefSet.DcbCharSize;
                break;
            case DcbFunction.CoastSuspendCharSize:
                ((DcbValueButton)button).Value = CurrentPrefSet.CoastSuspendCharSize;
                break;
            case DcbFunction.TempDataCharSize:
                ((DcbValueButton)button).Value = ActiveWindowSettings.TempDataCharSize;
                break;
            case DcbFunction.PreviewAreaCharSize:
                ((DcbValueButton)button).Value = CurrentPrefSet.PreviewAreaCharSize;
                break;
            case DcbFunction.HistoryOnOff:
                ((DcbToggleButton)button).On = ActiveWindowSettings.ShowHistory;
                break;
            case DcbFunction.History:
                ((DcbValueButton)button).Value = ActiveWindowSettings.HistoryLength;
                break;
            case DcbFunction.CoastOnOff:
                ((DcbToggleButton)button).On = CurrentPrefSet.ShowCoastList;
                break;
            case DcbFunction.Undo:
                break;
            case DcbFunction.Default:
                break;
            case DcbFunction.Tools:
                break;
            case DcbFunction.CursorSpeed:
                ((DcbValueButton)button).Value = 1;
                break;
            case DcbFunction.CursorHomeOnOff:
                ((DcbToggleButton)button).On = false;
                break;
            case DcbFunction.VolumeTest:
                break;
            case DcbFunction.TempData:
                break;
            case DcbFunction.ClosedRunway:
                break;
            case DcbFunction.TempDataPreset:
                var tempDataButton = (DcbPrefButton)button;
                // Temp-data presets are paged 22 at a time. A preset is looked up by Id equal to
                // the slot number, and a missing preset blanks the button and shows it inactive.
                tempDataButton.PrefNumberOffset = (mPrefPage - 1) * 22;
                var tempDataPreset = mTempDataPresetRepository.GetAll().FirstOrDefault(p => p.Id == tempDataButton.ActualPrefNumber);
                if (tempDataPreset != null)
                {
                    tempDataButton.PrefName = tempDataPreset.Name;
                    tempDataButton.PrefIsActive = tempDataPreset.IsActive;
                }
                else
                {
                    tempDataButton.PrefName = null;
                    tempDataButton.PrefIsActive = false;
                }

                break;

            case DcbFunction.CloseRunway:
                var closeButton = (DcbConfigButton)button;
                var closeSettings = mSafetyLogicConfigurationRepository.GetAllRunways().ToList();
                // Button Id is a 1-based index into the runway list. With 3 runways, button 4 gets
                // a null label and its On state is left unchanged.
                if (closeSettings.Count < closeButton.Id)
                {
                    closeButton.Label = null;
                }
                else
                {
                    closeButton.Label = closeSettings[closeButton.Id - 1].Id;
                    // On means the runway is open, the inverse of IsClosed.
                    closeButton.On = !closeSettings[closeButton.Id - 1].IsClosed;
                }

                break;
            case DcbFunction.RunwayConfigPreset:
                var runwayConfigButton = (DcbPrefButton)button;
                // Runway configurations are paged 20 at a time and indexed 1-based. For example,
                // page 2, slot 1 gives ActualPrefNumber 21 if the slot number is added to the
                // offset.
                runwayConfigButton.PrefNumberOffset = (mPrefPage - 1) * 20;
                if (RunwayConfigurations.Count < runwayConfigButton.ActualPrefNumber)
                {
                    runwayConfigButton.PrefName = null;
                    runwayConfigButton.PrefIsActive = false;
                }
                else
                {
                    runwayConfigButton.PrefName = RunwayConfigurations[runwayConfigButton.ActualPrefNumber - 1].Name;
                    // Active when this configuration's Id equals that of the configuration
                    // currently in effect.
                    runwayConfigButton.PrefIsActive = mSafetyLogicConfigurationRepository.GetRunwayConfiguration().Id == RunwayConfigurations[runwayConfigButton.ActualPrefNumber - 1].Id;
                }

                break;
            case DcbFunction.TowerConfigPreset:
                var towerConfigButton = (DcbConfigButton)button;
                // Button Id is a 1-based index into Positions. Ids past the end clear both labels.
                if (Positions.Count < towerConfigButton.Id)
                {
                    towerConfigButton.Label = null;
                    towerConfigButton.OffLabel = null;
                }
                else
                {
                    towerConfigButton.Label = Positions[towerConfigButton.Id - 1].Name;
                    var positionId = Positions[towerConfigButton.Id - 1].Id;
                    // While a TowerConfig command is in progress, On reflects active positions.
                    // Otherwise it reflects positions whose arrival alerts are not inhibited. The
                    // default position reads on in both cases.
                    if (mInputManager.Command.Type == AsdexCommandType.TowerConfig)
                    {
                        towerConfigButton.On = mDisplayContext.Configuration.DefaultPositionId == positionId || DisplaySettings.ActivePositionIds.Contains(positionId);
                    }
                    else
                    {
                        towerConfigButton.On = mDisplayContext.Configuration.DefaultPositionId == positionId || !mSafetyLogicConfigurationRepository.GetAllInhibitedArrivalAlertPositionIds().Contains(positionId);
                    }
                    // The default position is always shown on, so it gets no OFF label.
                    towerConfigButton.OffLabel = mDisplayContext.Configuration.DefaultPositionId == positionId ? null : "OFF";
                }

                break;
            case DcbFunction.OpInits:
                button.Lines = ["OP INITS", DisplaySettings.OperatingInitials];
                break;
            case DcbFunction.Local1:
                break;
            case DcbFunction.Local2:
                break;
            case DcbFunction.DataBlockArea:
                break;
            case DcbFunction.DataBlockEdit:
                break;
            case DcbFunction.DbFullPart:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.FullDataBlocks : ActiveWindowSettings.FullDataBlocks;
                break;
            case DcbFunction.DbAltitudeOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowAltitude : CurrentPrefSet.ShowAltitudeInDb;
                break;
            case DcbFunction.DbTypeOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowAircraftType : CurrentPrefSet.ShowAircraftTypeInDb;
                break;
            case DcbFunction.DbSensorsOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowSensors : CurrentPrefSet.ShowSensorsInDb;
                break;
            case DcbFunction.DbCategoryOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowAircraftCategory : CurrentPrefSet.ShowAircraftCategoryInDb;
                break;
            case DcbFunction.DbFixOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowFix : CurrentPrefSet.ShowFixInDb;
                break;
            case DcbFunction.DbVelocityOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowVelocity : CurrentPrefSet.ShowVelocityInDb;
                break;
            case DcbFunction.DbScratchpadOnOff:
                ((DcbToggleButton)button).On = editingOtherArea ? mDisplayContext.SelectedDbArea!.Traits.ShowScratchpads : CurrentPrefSet.ShowScratchpadsInDb;
                break;
            case DcbFunction.DbAreaVectorOnOff:
                ((DcbToggleButton)button).On = mDisplayContext.SelectedDbArea!.Traits.ShowVector;
                break;
            case DcbFunction.DbAreaLeaderLength:
                ((DcbValueButton)button).Value = mDisplayContext.SelectedDbArea!.Traits.LeaderLength;
                break;
            case DcbFunction.DbAreaLeaderDirection:
                ((DcbValueButton)button).Value = (int)(mGeneralSettings.InvertNumericKeypadAsdex ? mDisplayContext.SelectedDbArea!.Traits.LeaderDirection.Invert() : mDisplayContext.SelectedDbArea!.Traits.LeaderDirection);
                break;
            case DcbFunction.InitControl:
                break;
            case DcbFunction.TrackSuspend:
                break;
            case DcbFunction.TermControl:
                break;
            case DcbFunction.OperationalMode:
                break;
            case DcbFunction.Vacant:
                break;
            case DcbFunction.NewWindow:
                break;
            case DcbFunction.ResizeWindow:
                break;
            case DcbFunction.DeleteWindow:
                break;
            case DcbFunction.WindowReposition:
                break;
            case DcbFunction.CoastReposition:
                break;
            case DcbFunction.PreviewReposition:
                break;
            case DcbFunction.DcbTop:
                break;
            case DcbFunction.DcbLeft:
                break;
            case DcbFunction.DcbRight:
                break;
            case DcbFunction.DcbBottom:
                break;
            case DcbFunction.ChangePassword:
                break;
            case DcbFunction.PlayBack:
                break;
            case DcbFunction.DefineDbTraitArea:
                break;
            case DcbFunction.DefineDbOffArea:
                break;
            case DcbFunction.ModifyDbTraitArea:
                break;
            case DcbFunction.DeleteAllDbAreas:
                break;
            case DcbFunction.DeleteOneDbArea:
                break;
        }
    }

    /// <summary>
    /// Derives button and panel size from the font height at a given character size. One rank is
    /// two text lines plus 9 pixels, and a button is three ranks wide. For a font height of 10, the
    /// rank is 29 and the button is 87 by 29. When the menu is off, Size becomes mOffSize, which is
    /// the value set by the previous Render.
    /// </summary>
    private void CalculateSizes(int charSize)
    {
        var fontHeight = Engine.GetCharSize(FontType.Asdex, charSize).Height;
        // Two text lines per button plus 9 pixels of padding.
        var verticalRank = fontHeight * 2 + 9;
        mButtonSize = new Size(verticalRank * 3, verticalRank);
        // A horizontal panel is COLUMN_COUNT columns of button plus spacing, with one extra
        // spacing, and two rows high plus 9.
        var horizontalSize = new Size((mButtonSize.Width + BUTTON_SPACING) * COLUMN_COUNT + BUTTON_SPACING, mButtonSize.Height * 2 + 9);
        // A vertical panel is one button wide plus 6. Its height scales with COLUMN_COUNT times
        // two buttons, plus 87.
        var verticalSize = new Size(mButtonSize.Width + 6, mButtonSize.Height * COLUMN_COUNT * 2 + 87);
        var currentSize = CurrentPrefSet.DcbPosition.IsHorizontal() ? horizontalSize : verticalSize;
        Size = mDisplayContext.DcbMenu == DcbMenu.Off ? mOffSize : currentSize;
    }

    public void Render()
    {
        // On the first Render, each character size from 3 down to 1 is computed once before any
        // layout; didAllSizes keeps this to a single pass.
        if (!didAllSizes)
        {
            CalculateSizes(3);
            CalculateSizes(2);
            CalculateSizes(1);
            didAllSizes = true;
        }

        // Snapshots of the previous bounds and button size let the end of Render publish
        // DcbResized only on change.
        var previousMenuBounds = mCurrentMenuBounds;

        var previousButtonSize = mButtonSize;

        // Clearing every button's bounds, including those not in the current menu, means stale
        // rectangles cannot match in the mouse handlers. An empty rectangle contains no point.
        // This happens before the ShowDcb check, so a hidden DCB also leaves nothing clickable.
        GetAllDcbButtons().ForEach(b => b.Bounds = Rectangle.Empty);
        if (!DisplaySettings.ShowDcb)
        {
            // A hidden DCB reports zero size and returns early without publishing DcbResized.
            Size = Size.Empty;
            return;
        }

        var charSize = 3;
        CalculateSizes(charSize);
        // Shrinks the character size until the panel fits, checking width when horizontal and
        // height when vertical. The loop stops at size 1 even if the panel still overflows; the
        // scroll offset then decides which part is shown.
        while (charSize > 1 && (CurrentPrefSet.DcbPosition.IsHorizontal() ? (DisplaySize.Width < Size.Width) : DisplaySize.Height < Size.Height))
        {
            charSize--;
            CalculateSizes(charSize);
        }

        var effectiveBackgroundColor = RenderUtils.ApplyColorBrightness(sColorDcbBackground, CurrentPrefSet.DcbBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
        var effectiveButtonBorderColor = RenderUtils.ApplyColorBrightness(sColorDcbButtonBorder, CurrentPrefSet.DcbBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);

        // Off size is one button wide plus 6 and two rows high plus 9. Because it is set after
        // CalculateSizes ran above, the off-state Size trails by one frame.
        mOffSize = new Size(mButtonSize.Width + 6, mButtonSize.Height * 2 + 9);

        if (CurrentPrefSet.DcbPosition.IsHorizontal())
        {
            // Scroll offset is clamped between the overflow and zero. A panel 1300 wide on a
            // 1000-wide engine gives bounds of -300 and 0.
            mDisplayContext.DcbScrollOffset = mDisplayContext.DcbScrollOffset.Clamp(MainEngine.Size.Width - Size.Width, 0);
            // An overflowing panel is placed by the scroll offset, and a fitting one is centred.
            // For example, on a 1200-wide display a 1000-wide panel gets x = 100.
            var x = DisplaySize.Width <= Size.Width ? mDisplayContext.DcbScrollOffset : (DisplaySize.Width - Size.Width) / 2;
            var y = CurrentPrefSet.DcbPosition == DcbPosition.Bottom ? DisplaySize.Height - Size.Height : 0;
            // 1-based column and row cursor for the two-row grid.
            var (columnCount, rowCount) = (1, 1);

            if (mDisplayContext.DcbMenu != DcbMenu.Off)
            {
                // The background strip spans the full display width at the panel's y, not just the
                // panel.
                mDcbBounds = new Rectangle(0, y, DisplaySize.Width, Size.Height);
                Engine.RenderQuad(mDcbBounds, mZCoord, effectiveBackgroundColor);
            }
            else
            {
                // When the menu is off, the small box always sits at the top-right corner
                // regardless of DcbPosition, and only that box counts as DCB area.
                x = DisplaySize.Width - Size.Width;
                y = 0;
                mDcbBounds = new Rectangle(x, y, Size.Width, Size.Height);
            }

            Engine.RenderQuad(new RectangleF(x, y, Size.Width, Size.Height), mZCoord, effectiveButtonBorderColor);

            // Menu bounds are clipped to a non-negative origin and to the engine size. They gate
            // mouse input when the DCB is locked and are the area the mouse is captured into.
            mCurrentMenuBounds = new Rectangle(Math.Max(0, x), Math.Max(0, y), Math.Min(Size.Width, MainEngine.Size.Width), Math.Min(Size.Height, MainEngine.Size.Height));

            // One-shot: the capture request flag is cleared once the mouse has been confined to
            // the new menu bounds.
            if (mRepositionCursor)
            {
                mInputManager.CaptureMouse(mCurrentMenuBounds);
                mRepositionCursor = false;
            }

            foreach (var button in GetCurrentDcbButtons())
            {
                if (!ButtonIsVisible(button))
                {
                    continue;
                }

                // Column 1 starts at x + spacing, and column 2 at x + 2 * spacing + one button
                // width.
                var bx = columnCount * BUTTON_SPACING + (columnCount - 1) * mButtonSize.Width + x;
                // Row 1 sits 3 pixels below the panel top, and row 2 a button height plus 6 below
                // it.
                var by = (rowCount == 1 ? 3 : 6 + mButtonSize.Height) + y;
                // A large button spans both rows plus the gap between them.
                button.Bounds = new Rectangle(bx, by, mButtonSize.Width, button.IsLarge ? mButtonSize.Height * 2 + BUTTON_SPACING : mButtonSize.Height);

                // The cursor moves to the next column after filling row 2, or after a large button
                // placed in row 1; otherwise the next button goes into row 2 of the same column.
                if (rowCount == 2 || (rowCount == 1 && button.IsLarge))
                {
                    columnCount++;
                    rowCount = 1;
                }
                else
                {
                    rowCount = 2;
                }

                // Only visible buttons in the current menu are populated and drawn.
                PopulateButtonData(button);
                // Text size is the smaller of the fitted size and the pref set's DCB char size, so
                // the pref can shrink text but never enlarge it past what fits.
                button.Render(mZCoord + 0.01, Math.Min(charSize, CurrentPrefSet.DcbCharSize), CurrentPrefSet.DcbBrightness);
            }
        }
        else
        {
            // Vertical counterpart of the horizontal clamp, applied to height.
            mDisplayContext.DcbScrollOffset = mDisplayContext.DcbScrollOffset.Clamp(MainEngine.Size.Height - Size.Height, 0);
            // Right places the panel flush with the right edge; every other vertical position
            // starts at x = 0.
            var x = CurrentPrefSet.DcbPosition == DcbPosition.Right ? DisplaySize.Width - Size.Width : 0;
            // An overflowing panel uses the scroll offset vertically; a fitting one is centred
            // vertically.
            var y = DisplaySize.Height <= Size.Height ? mDisplayContext.DcbScrollOffset : (DisplaySize.Height - Size.Height) / 2;

            if (mDisplayContext.DcbMenu != DcbMenu.Off)
            {
                // The background strip spans the full display height at the panel's x.
                mDcbBounds = new Rectangle(x, 0, Size.Width, DisplaySize.Height);
                Engine.RenderQuad(mDcbBounds, mZCoord, effectiveBackgroundColor);
            }
            else
            {
                x = DisplaySize.Width - Size.Width;
                y = 0;
                mDcbBounds = new Rectangle(x, y, Size.Width, Size.Height);
            }

            Engine.RenderQuad(new RectangleF(x, y, Size.Width, Size.Height), mZCoord, effectiveButtonBorderColor);

            mCurrentMenuBounds = new Rectangle(Math.Max(0, x), Math.Max(0, y), Math.Min(Size.Width, MainEngine.Size.Width), Math.Min(Size.Height, MainEngine.Size.Height));

            if (mRepositionCursor)
            {
                mInputManager.CaptureMouse(mCurrentMenuBounds);
                mRepositionCursor = false;
            }

            // The single column starts 3 pixels inside the panel's top-left corner.
            var (by, bx) = (y + 3, x + 3);

            foreach (var button in GetCurrentDcbButtons())
            {
                if (!ButtonIsVisible(button))
                {
                    continue;
                }

                // Large buttons take two button heights plus spacing, and the next button starts
                // below that.
                var height = button.IsLarge ? mButtonSize.Height * 2 + BUTTON_SPACING : mButtonSize.Height;

                button.Bounds = new Rectangle(bx, by, mButtonSize.Width, height);

                by += height + BUTTON_SPACING;

                PopulateButtonData(button);
                button.Render(mZCoord + 0.01, Math.Min(charSize, CurrentPrefSet.DcbCharSize), CurrentPrefSet.DcbBrightness);
            }
        }

        // Publishes only when bounds or button size differ from the snapshots taken at the start
        // of this Render.
        if (mCurrentMenuBounds != previousMenuBounds || mButtonSize != previousButtonSize)
        {
            EventBus.Publish(this, new DcbResized(mCurrentMenuBounds, mButtonSize), DisplaySettings.EventScope);
        }
    }

    /// <summary>
    /// Claims the cursor whenever the pointer is inside the DCB, converting the DCB bounds to
    /// screen coordinates to compare with the event location. While the command keeps the DCB
    /// locked, it returns true without changing the cursor. Otherwise it requests the Captured or
    /// Dcb cursor, publishing only when the type actually changes.
    /// </summary>
    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (!mWindowManager.MainWindow.Engine.RectangleToScreen(mDcbBounds).Contains(e.Location))
        {
            return false;
        }

        if (!mInputManager.Command.DcbUnlocked)
        {
            return true;
        }

        var newCursorType = mInputManager.IsMouseClipped ? CursorType.Captured : CursorType.Dcb;
        if (mWindowManager.CurrentCursorType != newCursorType)
        {
            EventBus.Publish(this, new AsdexCursorChangeRequested(newCursorType), DisplaySettings.EventScope);
        }

        return true;
    }

    void IInputSink.PreviewHandleMouseMove(PointerEventArgs e)
    {
        // Clears this window's hovered button, keyed by window Id, on each pointer move.
        mDisplayContext.CursorOverDcbButton[mWindow.Id] = null;
    }

    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (!DisplaySettings.ShowDcb)
        {
            return false;
        }

        // Position comes from the global cursor converted to display coordinates, not from the
        // event arguments.
        var mousePos = mWindowManager.ScreenToDisplay(GCursor.Position);

        // Set before the containment test, so leaving the DCB resets the flag to false.
        mDisplayContext.CursorOverDcb = mDcbBounds.Contains(mousePos);

        if (!mDcbBounds.Contains(mousePos))
            return false;

        // A pressed button is forgotten once the pointer moves off it; its IsDepressed flag is not
        // reset here.
        if (mClickedButton != null)
        {
            if (!mClickedButton.Bounds.Contains(mousePos))
            {
                mClickedButton = null;
            }
        }

        // While locked, moves over the menu are consumed but produce no hover highlight.
        if (mCurrentMenuBounds.Contains(mousePos) && !mInputManager.Command.DcbUnlocked)
        {
            return true;
        }

        var button = GetCurrentDcbButtons().Find(b => b.Bounds.Contains(mousePos));

        // A redraw is requested only when the hovered button changes. Moving over a gap between
        // buttons leaves the stored hover as it is.
        if (button != null && !button.Equals(mDisplayContext.CursorOverDcbButton.GetValueOrDefault(mWindow.Id)))
        {
            mDisplayContext.CursorOverDcbButton[mWindow.Id] = button;
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }

        // Any move inside the DCB bounds is reported as handled.
        return true;
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (!DisplaySettings.ShowDcb)
        {
            return false;
        }

        // Shift plus middle click during a submenu command cycles the active window. This runs
        // before the bounds test, so it works anywhere on the display.
        if (e.Button == MouseButton.Middle && e.KeyModifiers == KeyModifiers.Shift && mInputManager.Command.Type.IsSubmenu())
        {
            mWindowManager.CycleActiveWindow();
        }

        var mousePos = mWindowManager.ScreenToDisplay(GCursor.Position);

        if (!mDcbBounds.Contains(mousePos))
            return false;

        // Only left mouse button is intercepted
        if (e.Button != MouseButton.Left)
        {
            return true;
        }

        // While locked, presses pass through only when the active button is a value button;
        // otherwise they are swallowed.
        if (!mInputManager.Command.DcbUnlocked && ActiveButton is not DcbValueButton)
        {
            return true;
        }

        // The first button whose bounds contain the press is marked depressed and remembered for
        // the move handler.
        foreach (var button in GetCurrentDcbButtons())
        {
            if (button.Bounds.Contains(mousePos))
            {
                button.IsDepressed = true;
                mClickedButton = button;
                return true;
            }
        }

        // A left press inside the DCB but outside every button is still consumed.
        return true;
    }
}
