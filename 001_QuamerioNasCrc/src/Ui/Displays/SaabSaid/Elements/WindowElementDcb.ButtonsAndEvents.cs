/*
 * Builds the DCB (the button bar) for a display window: it creates the typed buttons, switches the
 * shown menu as commands change, fills each button from settings just before use, and sizes the
 * bar. Buttons live in mDcbButtons as pairs of menu and button, and GetCurrentDcbButtons picks
 * those whose menu equals mDisplayContext.DcbMenu, which HandleEvent for command changes sets.
 * mPrefPage is one page counter shared by the pref and stored temp-data menus; it drives both
 * ButtonIsVisible and the slot offsets in PopulateButtonData. Initialize must run before pref
 * buttons are filled, since mPrefSets starts out with nothing loaded.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using CommunityToolkit.Mvvm.Messaging;
using System.Runtime.InteropServices;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement
{
    /// <summary>
    /// Factory helpers that pass the shared display context and window to every button, so callers
    /// only give the function and label lines. The subtype chosen here must match the cast
    /// PopulateButtonData makes for that function.
    /// </summary>
    private DcbButton CreateDcbButton(DcbFunction function, List<string> lines) =>
        new DcbButton(function, lines, mDisplayContext, mWindow);

    /// <summary>
    /// A vacant button is built with no function or lines, which makes it a blank slot in the bar.
    /// </summary>
    private DcbButton CreateDcbVacantButton() =>
        new DcbButton(mDisplayContext, mWindow);

    private DcbSystemStateButton CreateDcbSystemStateButton() =>
        new DcbSystemStateButton(mNetworkClient, mDisplayContext, mWindow);

    private DcbToggleButton CreateDcbToggleButton(DcbFunction function, List<string> lines) =>
        new DcbToggleButton(function, lines, mDisplayContext, mWindow);

    private DcbToggleButton CreateDcbToggleButton(DcbFunction function, List<string> lines, string onLabel, string offLabel) =>
        new DcbToggleButton(function, lines, onLabel, offLabel, mDisplayContext, mWindow);

    private DcbMenuButton CreateDcbMenuButton(DcbFunction function, List<string> lines) =>
        new DcbMenuButton(function, lines, mDisplayContext, mWindow);

    private DcbValueButton CreateDcbValueButton(DcbFunction function, List<string> lines, bool showValue = true) =>
        new DcbValueButton(function, lines, showValue, mDisplayContext, mWindow);

    /// <summary>
    /// Pref buttons get no label lines; their text comes later from PrefName, and PrefNumber is set
    /// through the initializer as the button's slot number on a page.
    /// </summary>
    private DcbPrefButton CreateDcbPrefButton(DcbFunction function, int prefNumber) =>
        new DcbPrefButton(function, [], mDisplayContext, false, mWindow) { PrefNumber = prefNumber };

    /// <summary>
    /// Loads every saved pref set into mPrefSets once. The work is synchronous, so an already
    /// completed task is returned.
    /// </summary>
    public Task Initialize()
    {
        mPrefSets.AddRange(mPrefSetManager.LoadAll());
        return Task.CompletedTask;
    }

    /// <summary>
    /// Clears before reloading so the list holds exactly what LoadAll returns, with no entries left
    /// over from the earlier load.
    /// </summary>
    public void HandleEvent(SaabSaidPrefSetsUpdated a)
    {
        mPrefSets.Clear();
        mPrefSets.AddRange(mPrefSetManager.LoadAll());
    }

    /// <summary>
    /// Only raises a flag; no cursor work happens inside this handler.
    /// </summary>
    public void HandleEvent(SelectedPrefSetChanged a)
    {
        mRepositionCursor = true;
    }

    /// <summary>
    /// Runs in two stages. The first clears the active button when the command being left is one of
    /// those listed, so the button that started it stops looking pressed. The second moves the DCB
    /// to the submenu matching the new command, unless the DCB is switched off.
    /// </summary>
    public void HandleEvent(SaabSaidCommandChanged e)
    {
        switch (e.OldCommand.Type)
        {
            case SaabSaidCommandType.TerminateTrack:
            case SaabSaidCommandType.InitiateControl:
            case SaabSaidCommandType.SuspendTrack:
            case SaabSaidCommandType.Range:
            case SaabSaidCommandType.MapReposition:
            case SaabSaidCommandType.Rotate:
            case SaabSaidCommandType.HoldBarsBrightness:
            case SaabSaidCommandType.MovementAreasBrightness:
            case SaabSaidCommandType.BackgroundBrightness:
            case SaabSaidCommandType.TrackBrightness:
            case SaabSaidCommandType.DataBlocksBrightness:
            case SaabSaidCommandType.ListsBrightness:
            case SaabSaidCommandType.TempMapAreasBrightness:
            case SaabSaidCommandType.TempMapTextBrightness:
            case SaabSaidCommandType.DcbBrightness:
            case SaabSaidCommandType.DataBlockCharSize:
            case SaabSaidCommandType.DcbCharSize:
            case SaabSaidCommandType.CoastSuspendCharSize:
            case SaabSaidCommandType.TempDataCharSize:
            case SaabSaidCommandType.PreviewAreaCharSize:
            case SaabSaidCommandType.ToolsRange:
            case SaabSaidCommandType.RangeRingScale:
            case SaabSaidCommandType.ToolsMapReposition:
            case SaabSaidCommandType.ToolsRotate:
            case SaabSaidCommandType.ToolsNewWindow:
            case SaabSaidCommandType.DeleteWindow:
            case SaabSaidCommandType.ResizeWindow:
            case SaabSaidCommandType.WindowReposition:
            case SaabSaidCommandType.History:
            case SaabSaidCommandType.PreviewReposition:
            case SaabSaidCommandType.ToolsCoastReposition:
            case SaabSaidCommandType.CursorSpeed:
            case SaabSaidCommandType.VectorLength:
            case SaabSaidCommandType.TempDataClosedRunway:
            case SaabSaidCommandType.SaveTempDataPresetText:
            case SaabSaidCommandType.ConfirmDeleteTempDataPreset:
            case SaabSaidCommandType.DefineClosedArea:
            case SaabSaidCommandType.DefineRestrictedArea:
            case SaabSaidCommandType.DefineTempTextLocation:
            case SaabSaidCommandType.HideTempData:
            case SaabSaidCommandType.DeleteGlobalTempData:
            case SaabSaidCommandType.LeaderLength:
            case SaabSaidCommandType.DefineTraitArea:
            case SaabSaidCommandType.DefineTraitAreaDbCharSize:
            case SaabSaidCommandType.DefineTraitAreaDbBrightness:
            case SaabSaidCommandType.DefineTraitAreaLeaderLength:
            case SaabSaidCommandType.DefineTraitAreaLeaderDirection:
            case SaabSaidCommandType.DefineOffArea:
            case SaabSaidCommandType.ModifyTraitArea:
            case SaabSaidCommandType.ModifyTraitAreaDbCharSize:
            case SaabSaidCommandType.ModifyTraitAreaDbBrightness:
            case SaabSaidCommandType.ModifyTraitAreaLeaderLength:
            case SaabSaidCommandType.ModifyTraitAreaLeaderDirection:
            case SaabSaidCommandType.DeleteAllDbAreas:
            case SaabSaidCommandType.DeleteOneDbArea:
            case SaabSaidCommandType.SetOperatingInitials:
            case SaabSaidCommandType.ChangePin:
            case SaabSaidCommandType.SavePrefSet:
            case SaabSaidCommandType.ModifyPrefSet:
            case SaabSaidCommandType.DeletePrefSet:
                ActiveButton = null;
                break;
            // Leaving a preset save or delete clears the active button only on a return to the
            // stored global temp data menu. Moving to any other command keeps it highlighted.
            case SaabSaidCommandType.SaveTempDataPreset:
            case SaabSaidCommandType.DeleteTempDataPreset:
                if (e.NewCommand.Type == SaabSaidCommandType.StoredGlobalTempData)
                    ActiveButton = null;
                break;
            // Likewise, leaving DefineTempText releases the button only when the next command is
            // TempData.
            case SaabSaidCommandType.DefineTempText:
                if (e.NewCommand.Type == SaabSaidCommandType.TempData)
                    ActiveButton = null;
                break;
        }

        // With the DCB off the menu must stay Off, so no submenu is chosen. The active button was
        // still cleared above.
        if (mDisplayContext.DcbMenu == DcbMenu.Off)
            return;

        // Command types not listed here leave DcbMenu as it was, so a child command keeps its
        // parent's buttons on screen.
        switch (e.NewCommand.Type)
        {
            case SaabSaidCommandType.None:
                mDisplayContext.DcbMenu = DcbMenu.Main;
                break;
            // Opening Prefs or StoredGlobalTempData resets the shared page counter to 1, so a page
            // left over from the other menu is not reused.
            case SaabSaidCommandType.Prefs:
                mPrefPage = 1;
                mDisplayContext.DcbMenu = DcbMenu.Pref;
                break;
            case SaabSaidCommandType.Brightness:
                mDisplayContext.DcbMenu = DcbMenu.Brightness;
                break;
            case SaabSaidCommandType.CharSize:
                mDisplayContext.DcbMenu = DcbMenu.CharSize;
                break;
            case SaabSaidCommandType.Tools:
                mDisplayContext.DcbMenu = DcbMenu.Tools;
                break;
            case SaabSaidCommandType.TempData:
                mDisplayContext.DcbMenu = DcbMenu.TempData;
                break;
            case SaabSaidCommandType.StoredGlobalTempData:
                mPrefPage = 1;
                mDisplayContext.DcbMenu = DcbMenu.StoredGlobalTempData;
                break;
            case SaabSaidCommandType.DbArea:
                mDisplayContext.DcbMenu = DcbMenu.DbArea;
                break;
            case SaabSaidCommandType.DefineTraitAreaTraits:
                mDisplayContext.DcbMenu = DcbMenu.DefineTraitArea;
                break;
            case SaabSaidCommandType.ModifyTraitAreaTraits:
                mDisplayContext.DcbMenu = DcbMenu.ModifyTraitArea;
                break;
            case SaabSaidCommandType.DbEdit:
                mDisplayContext.DcbMenu = DcbMenu.DbEdit;
                break;
        }
    }

    /// <summary>
    /// Both lists are built fresh on each call from mDcbButtons. The current list keeps only
    /// buttons registered for the active menu, in registration order.
    /// </summary>
    private List<DcbButton> GetAllDcbButtons() => mDcbButtons.Select(b => b.Item2).ToList();
    private List<DcbButton> GetCurrentDcbButtons() => mDcbButtons
        .Where(b => b.Item1 == mDisplayContext.DcbMenu)
        .Select(b => b.Item2)
        .ToList();

    /// <summary>
    /// Page-navigation buttons hide the page that is already shown; any other function is always
    /// visible.
    /// </summary>
    private bool ButtonIsVisible(DcbButton button)
    {

        // For the stored temp data menu there are four pages shown two buttons at a time. On page
        // 1 the buttons are Page2 and Pages3and4; on page 2, Page1 and Pages3and4; on page 3,
        // Pages1and2 and Page4; on page 4, Pages1and2 and Page3.
        return button.Function switch
        {
            DcbFunction.PrefsPage1 => mPrefPage != 1,
            DcbFunction.PrefsPage2 => mPrefPage != 2,
            DcbFunction.StoredGlobalTempDataPage1 => mPrefPage == 2,
            DcbFunction.StoredGlobalTempDataPages1and2 => mPrefPage is 3 or 4,
            DcbFunction.StoredGlobalTempDataPage2 => mPrefPage == 1,
            DcbFunction.StoredGlobalTempDataPage3 => mPrefPage == 4,
            DcbFunction.StoredGlobalTempDataPages3and4 => mPrefPage is 1 or 2,
            DcbFunction.StoredGlobalTempDataPage4 => mPrefPage == 3,
            _ => true
        };
    }

    /// <summary>
    /// Copies live values into a button right before it is used. Each case casts to the subtype it
    /// expects for its function, so a function paired with a different button class would throw
    /// InvalidCastException here.
    /// </summary>
    private void PopulateButtonData(DcbButton button)
    {
        // Both the define and modify trait area menus show the selected DB area's traits instead
        // of the window or pref set values. In those menus SelectedDbArea must be set, or the
        // null-forgiving reads below fail.
        var modifyTraitArea = mDisplayContext.DcbMenu is DcbMenu.ModifyTraitArea or DcbMenu.DefineTraitArea;

        switch (button.Function)
        {
            case DcbFunction.Prefs:
                // A pref set with no title shows a single space, keeping the second label line
                // present.
                button.Lines = ["PREF", CurrentPrefSet.Title ?? " "];
                break;
            case DcbFunction.Range:
            case DcbFunction.ToolsRange:
                ((DcbValueButton)button).Value = (int)ActiveWindowSettings.Range;
                break;
            case DcbFunction.Rotate:
            case DcbFunction.ToolsRotate:
                ((DcbValueButton)button).Value = Convert.ToInt32(ActiveWindowSettings.Rotation);
                break;
            case DcbFunction.DataBlocksOnOff:
                ((DcbToggleButton)button).On = ActiveWindowSettings.ShowDataBlocks;
                break;
            case DcbFunction.DcbOnOff:
                ((DcbToggleButton)button).On = !DisplaySettings.DcbOff;
                break;
            case DcbFunction.LeaderLength:
                ((DcbValueButton)button).Value = ActiveWindowSettings.LeaderLength;
                break;
            case DcbFunction.LabelDeconflict:
                ((DcbToggleButton)button).On = ActiveWindowSettings.LabelDeconflictEnabled;
                break;
            case DcbFunction.RangeRingsOnOff:
                ((DcbToggleButton)button).On = ActiveWindowSettings.ShowRangeRings;
                break;
            case DcbFunction.RangeRingsScale:
                ((DcbValueButton)button).Value = ActiveWindowSettings.RangeRingsScale;
                break;
            case DcbFunction.DayNite:
                ((DcbToggleButton)button).On = !DisplaySettings.NightMode;
                break;
            case DcbFunction.VectorLength:
                ((DcbValueButton)button).Value = CurrentPrefSet.VectorLength;
                break;
            case DcbFunction.VectorOnOff:
                ((DcbToggleButton)button).On = ActiveWindowSettings.ShowVectorLine;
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
                ((DcbValueButton)button).Value = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.DataBlocksBrightness
                    : ActiveWindowSettings.DataBlocksBrightness;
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
                ((DcbValueButton)button).Value = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.DataBlocksCharSize
                    : ActiveWindowSettings.DataBlockCharSize;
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
            // Cursor speed and cursor home are fixed values here and are not read from any
            // setting.
            case DcbFunction.CursorSpeed:
                ((DcbValueButton)button).Value = 1;
                break;
            case DcbFunction.CursorHomeOnOff:
                ((DcbToggleButton)button).On = false;
                break;
            // Pref slots are numbered per page of 16, so page 2 adds an offset of 16. With
            // PrefNumber 3 on page 2, the set looked up is the one whose Index equals the button's
            // ActualPrefNumber with that offset applied, for the current operating initials.
            case DcbFunction.Pref:
                var prefButton = (DcbPrefButton)button;
                prefButton.PrefNumberOffset = (mPrefPage - 1) * 16;
                var prefSet = mPrefSets.Find(p =>
                {
                    return p.OperatingInitials == DisplaySettings.OperatingInitials && p.Index == prefButton.ActualPrefNumber;
                });
                prefButton.PrefName = prefSet?.Title;
                // The Id null check stops a set without an Id from matching an empty slot, where
                // prefSet?.Id is also null, and so lighting it as active.
                prefButton.PrefIsActive = CurrentPrefSet.Id is not null && CurrentPrefSet.Id == prefSet?.Id;
                break;

            // Temp data presets use pages of 22 slots and match by Id rather than Index. The
            // repository is queried again for every preset button.
            case DcbFunction.TempDataPreset:
                var prefButton2 = (DcbPrefButton)button;
                prefButton2.PrefNumberOffset = (mPrefPage - 1) * 22;
                var presetDto = mTempDataPresetRepository.GetAll().FirstOrDefault(p => p.Id == prefButton2.ActualPrefNumber);
                if (presetDto is not null)
                {
                    prefButton2.PrefName = presetDto.Name;
                    prefButton2.PrefIsActive = presetDto.IsActive;
                }
                else
                {
                    // An empty slot has its name and active state cleared, so a value from the
                    // previous page does not stay on the button.
                    prefButton2.PrefName = null;
                    prefButton2.PrefIsActive = false;
                }
                break;

            case DcbFunction.OpInits:
                // OP INITS shows the operating initials as its second line.
                button.Lines = ["OP INITS", DisplaySettings.OperatingInitials];
                break;
            case DcbFunction.DbFullPart:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.FullDataBlocks
                    : ActiveWindowSettings.FullDataBlocks;
                break;
            case DcbFunction.DbAltitudeOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowAltitude
                    : CurrentPrefSet.ShowAltitudeInDb;
                break;
            case DcbFunction.DbTypeOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowAircraftType
                    : CurrentPrefSet.ShowAircraftTypeInDb;
                break;
            case DcbFunction.DbSensorsOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowSensors
                    : CurrentPrefSet.ShowSensorsInDb;
                break;
            case DcbFunction.DbCategoryOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowAircraftCategory
                    : CurrentPrefSet.ShowAircraftCategoryInDb;
                break;
            case DcbFunction.DbFixOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowFix
                    : CurrentPrefSet.ShowFixInDb;
                break;
            case DcbFunction.DbVelocityOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowVelocity
                    : CurrentPrefSet.ShowVelocityInDb;
                break;
            case DcbFunction.DbScratchpadOnOff:
                ((DcbToggleButton)button).On = modifyTraitArea
                    ? mDisplayContext.SelectedDbArea!.Traits.ShowScratchpads
                    : CurrentPrefSet.ShowScratchpadsInDb;
                break;
            // These DB area buttons always read from SelectedDbArea, whatever the menu, so they
            // may only be filled while an area is selected.
            case DcbFunction.DbAreaVectorOnOff:
                ((DcbToggleButton)button).On = mDisplayContext.SelectedDbArea!.Traits.ShowVector;
                break;
            case DcbFunction.DbAreaLeaderLength:
                ((DcbValueButton)button).Value = mDisplayContext.SelectedDbArea!.Traits.LeaderLength;
                break;
            case DcbFunction.DbAreaLeaderDirection:
                ((DcbValueButton)button).Value = (int)(mGeneralSettings.InvertNumericKeypadSaid
                    ? mDisplayContext.SelectedDbArea!.Traits.LeaderDirection.Invert()
                    : mDisplayContext.SelectedDbArea!.Traits.LeaderDirection);
                break;
        }
    }

    /// <summary>
    /// Derives every DCB dimension from the font cell height for the given character size. The
    /// result sets Size to the off size or to the layout given by the pref set's DCB position.
    /// </summary>
    private void CalculateSizes(int charSize)
    {
        var textBounds = Engine.GetCharSize(FontType.SaabSaid, charSize);
        // A button is two text rows tall plus 9 pixels of padding. For a 10-pixel cell height this
        // gives 29, so buttons are 87 by 29.
        int size = textBounds.Height * 2 + 9;

        mButtonSize = new Size(size * 3, size);

        // Horizontal layout places COLUMN_COUNT button columns with BUTTON_SPACING around each and
        // is two buttons high plus 9, or 67 for the 29-pixel button above. Vertical layout is one
        // button wide plus 6 and stacks twice COLUMN_COUNT buttons plus 87.
        var hSize = new Size((mButtonSize.Width + BUTTON_SPACING) * COLUMN_COUNT + BUTTON_SPACING, mButtonSize.Height * 2 + 9);
        var vSize = new Size(mButtonSize.Width + 6, mButtonSize.Height * COLUMN_COUNT * 2 + 87);
        var dcbSize = CurrentPrefSet.DcbPosition.IsHorizontal() ? hSize : vSize;
        // When the DCB is off, mOffSize wins over either layout, so only the collapsed bar is laid
        // out.
        Size = mDisplayContext.DcbMenu == DcbMenu.Off ? mOffSize : dcbSize;
    }
}
