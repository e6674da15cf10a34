/*
 * Builds the menu for the beacon code view, binding each pick area to one field of
 * BeaconCodeViewSettings. Unlike the generic IncDec path, lines and columns use their own methods,
 * which enforce a rule linking the two limits: lines can pass 20 only while there is one column,
 * and columns are frozen while lines sit at the 21 maximum. A rejected pick publishes a
 * cursor-change event and leaves the setting unchanged. Lines rejections also cancel auto-repeat,
 * and only a successful step calls MaintainCursorOffset. Render has no IsVisible guard here and
 * syncs the pick areas every time it runs.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

public class ViewBeaconCodeViewMenu : MenuViewBase
{
    /// <summary>
    /// This is public, and Render shows it as "21+" rather than as a plain number.
    /// </summary>
    public const int MAX_LINES = 21;
    private const int MIN_LINES = 3;
    private const int MIN_COLUMNS = 1;
    private const int MAX_COLUMNS = 5;

    private readonly MenuTogglePickArea mOpaquePickArea;
    private readonly MenuTogglePickArea mBorderPickArea;
    private readonly MenuIncDecPickArea mLinesPickArea;
    private readonly MenuIncDecPickArea mColumnsPickArea;
    private readonly MenuIncDecPickArea mFontPickArea;
    private readonly MenuIncDecPickArea mBrightnessPickArea;
    private readonly MenuTogglePickArea mSortPickArea;

    private BeaconCodeViewSettings ViewSettings => DisplaySettings.BeaconCodeViewSettings;

    public ViewBeaconCodeViewMenu(EramDisplayContext displayContext, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager)
        : base(displayContext, styleManager, MenuType.BeaconCodeView, styleManager.BeaconCodeViewMenuTitleClosePickAreas, styleManager.BeaconCodeViewMenuOutlines, styleManager.BeaconCodeViewMenuTitleClosePickAreas, styleManager.BeaconCodeViewCursorSelectionEmphasis)
    {
        // The toggles flip IsOpaque, ShowBorder and ManuallySort, and Render later shows each
        // flag's state.
        mOpaquePickArea = new MenuTogglePickArea("O", "T", mWidth,
            mStyles.BeaconCodeViewMenuOpaquePickAreaOpaque,
            mStyles.BeaconCodeViewMenuOpaquePickAreaSemiTransparent,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis,
            true) { PickAction = _ => { ViewSettings.IsOpaque = !ViewSettings.IsOpaque; } };

        mBorderPickArea = new MenuTogglePickArea("BORDER", mWidth,
            mStyles.BeaconCodeViewMenuBorderPickAreaEmphasized,
            mStyles.BeaconCodeViewMenuBorderPickAreaDeemphasized,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis) { PickAction = _ => { ViewSettings.ShowBorder = !ViewSettings.ShowBorder; } };

        mLinesPickArea = new MenuIncDecPickArea("LINES", mWidth,
            mStyles.BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis,
            autoRepeatManager) { PickAction = IncDecLines };

        // The columns area gets no auto-repeat manager, and IncDecColumns never publishes
        // AutoRepeatCanceled.
        mColumnsPickArea = new MenuIncDecPickArea("COL", mWidth,
            mStyles.BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis) { PickAction = IncDecColumns };

        mFontPickArea = new MenuIncDecPickArea("FONT", mWidth,
            mStyles.BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis) { PickAction = isEnter => { IncDecFont(isEnter, ViewSettings, RefreshStyles); } };

        mBrightnessPickArea = new MenuIncDecPickArea("BRIGHT", mWidth,
            mStyles.BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis,
            autoRepeatManager) { PickAction = isEnter => { IncDecBrightness(isEnter, ViewSettings, RefreshStyles); } };

        mSortPickArea = new MenuTogglePickArea("SORT MAN", mWidth,
            mStyles.BeaconCodeViewMenuSortPickAreaEmphasized,
            mStyles.BeaconCodeViewMenuSortPickAreaDeemphasized,
            mStyles.BeaconCodeViewMenuOutlines,
            mStyles.BeaconCodeViewCursorSelectionEmphasis) { PickAction = _ => { ViewSettings.ManuallySort = !ViewSettings.ManuallySort; } };

        mRoot.Children.Add(mOpaquePickArea);
        mRoot.Children.Add(mBorderPickArea);
        mRoot.Children.Add(mLinesPickArea);
        mRoot.Children.Add(mColumnsPickArea);
        mRoot.Children.Add(mFontPickArea);
        mRoot.Children.Add(mBrightnessPickArea);
        mRoot.Children.Add(mSortPickArea);

        RefreshStyles();
    }

    public override void Render()
    {
        mOpaquePickArea.SetIsActive(ViewSettings.IsOpaque);
        mBorderPickArea.SetIsActive(ViewSettings.ShowBorder);
        // When Lines is 21 the area shows "21+", and any other value shows as plain digits.
        mLinesPickArea.SetValue(ViewSettings.Lines == MAX_LINES ? $"{MAX_LINES}+" : ViewSettings.Lines.ToString());
        mColumnsPickArea.SetValue(ViewSettings.Columns);
        mFontPickArea.SetValue(ViewSettings.FontSize);
        mBrightnessPickArea.SetValue(ViewSettings.Brightness);
        mSortPickArea.SetIsActive(ViewSettings.ManuallySort);

        base.Render();
    }

    private void IncDecLines(bool isEnter)
    {
        if (isEnter)
        {
            // Enter adds a line unless lines are already at 21, or there is more than one column
            // and lines are at 20 or above. For example, Columns=2 and Lines=20 is rejected, while
            // Columns=1 and Lines=20 goes to 21.
            if (ViewSettings.Lines >= MAX_LINES || ViewSettings.Columns != 1 && ViewSettings.Lines >= 20)
            {
                // The cursor change is scoped to this menu, but AutoRepeatCanceled is published
                // without a scope so that a held pick stops stepping.
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
                EventBus.Publish(this, AutoRepeatCanceled.Instance);
                return;
            }

            ViewSettings.Lines++;
        }
        else
        {
            // Select removes a line down to the minimum of 3, and a pick at 3 is rejected with
            // InvalidSelect.
            if (ViewSettings.Lines <= MIN_LINES)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                EventBus.Publish(this, AutoRepeatCanceled.Instance);
                return;
            }

            ViewSettings.Lines--;
        }

        // This runs only after a successful change, because every rejected branch returns before
        // it.
        MaintainCursorOffset();
    }

    private void IncDecColumns(bool isEnter)
    {
        // While lines are at 21, column picks are rejected in both directions. Since lines can
        // only reach 21 with one column, this keeps 21 lines paired with a single column.
        if (ViewSettings.Lines == MAX_LINES)
        {
            EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
            return;
        }

        if (isEnter)
        {
            // Columns step between 1 and 5, with InvalidEnter at the top and InvalidSelect at the
            // bottom.
            if (ViewSettings.Columns >= MAX_COLUMNS)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
                return;
            }

            ViewSettings.Columns++;
        }
        else
        {
            if (ViewSettings.Columns <= MIN_COLUMNS)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                return;
            }

            ViewSettings.Columns--;
        }

        MaintainCursorOffset();
    }

    /// <summary>
    /// Brightness goes to the title, body entry and scroll bar styles, and FontSize goes only to
    /// the two body entry styles, before a recalculation is requested in this menu's scope.
    /// </summary>
    private void RefreshStyles()
    {
        // Title
        mStyles.BeaconCodeViewMenuTitleSuppressionPickAreaOpaque.DerivedBrightness = ViewSettings.Brightness;
        mStyles.BeaconCodeViewMenuTitleSuppressionPickAreaTransparent.DerivedBrightness = ViewSettings.Brightness;

        // Body
        mStyles.BeaconCodeViewBodyEntry.DerivedBrightness = ViewSettings.Brightness;
        mStyles.BeaconCodeViewBodyEntryWithEmphasis.DerivedBrightness = ViewSettings.Brightness;
        mStyles.BeaconCodeViewScrollBarsDeemphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.BeaconCodeViewScrollBarsEmphasized.DerivedBrightness = ViewSettings.Brightness;

        mStyles.BeaconCodeViewBodyEntry.DerivedFontSize = ViewSettings.FontSize;
        mStyles.BeaconCodeViewBodyEntryWithEmphasis.DerivedFontSize = ViewSettings.FontSize;

        EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
    }
}
