/*
 * Builds the menu for the checklist view, binding each pick area to one field of
 * ChecklistViewSettings. Lines and highlight brightness go through the generic base IncDec helper
 * by property name. Highlight brightness borrows the base brightness bounds and step size and also
 * passes RefreshStyles. Each visible render sets the menu title from the menu parameters and
 * copies the current settings into the pick areas. RefreshStyles, run at construction and after
 * font or brightness changes, writes those values into the checklist styles and requests a
 * recalculation.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

public class ViewChecklistViewMenu : MenuViewBase
{
    /// <summary>
    /// This is public, and Render shows it as "21+".
    /// </summary>
    public const int MAX_LINES = 21;
    private const string LINES_PROP_NAME = nameof(ChecklistViewSettings.Lines);
    private const int MIN_LINES = 3;
    /// <summary>
    /// This name is passed to IncDec, so the highlight value is stepped through the same helper
    /// used for Lines.
    /// </summary>
    private const string HIGHLIGHT_BRIGHTNESS_PROP_NAME = nameof(ChecklistViewSettings.HighlightBrightness);

    private readonly MenuTogglePickArea mOpaquePickArea;
    private readonly MenuTogglePickArea mBorderPickArea;
    private readonly MenuIncDecPickArea mLinesPickArea;
    private readonly MenuIncDecPickArea mFontPickArea;
    private readonly MenuIncDecPickArea mHighlightBrightnessPickArea;
    private readonly MenuIncDecPickArea mBrightnessPickArea;

    private ChecklistViewSettings ViewSettings => DisplaySettings.ChecklistViewSettings;

    /// <summary>
    /// This hides the base Parameters with a cast, so mParameters must be a
    /// ChecklistViewMenuParameters or the cast throws when Render reads Title.
    /// </summary>
    private new ChecklistViewMenuParameters Parameters => (ChecklistViewMenuParameters)mParameters;

    public ViewChecklistViewMenu(EramDisplayContext displayContext, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager)
        : base(displayContext, styleManager, MenuType.ChecklistView, styleManager.CheckListViewMenuTitle, styleManager.CheckListViewBorder, styleManager.CheckListViewMenuClosePickArea, styleManager.CheckListViewMenuCursorEmphasis)
    {
        mOpaquePickArea = new MenuTogglePickArea("O", "T", mWidth,
            mStyles.CheckListViewMenuOpaquePickAreaActive,
            mStyles.CheckListViewMenuOpaquePickAreaInactive,
            mStyles.CheckListViewBorder,
            mStyles.CheckListViewMenuCursorEmphasis,
            true) { PickAction = _ => { ViewSettings.IsOpaque = !ViewSettings.IsOpaque; } };

        mBorderPickArea = new MenuTogglePickArea("BORDER", mWidth,
            mStyles.CheckListViewMenuBorderPickAreaActive,
            mStyles.CheckListViewMenuBorderPickAreaInactive,
            mStyles.CheckListViewBorder,
            mStyles.CheckListViewMenuCursorEmphasis) { PickAction = _ => { ViewSettings.ShowBorder = !ViewSettings.ShowBorder; } };

        // Lines step between 3 and 21 with the default step.
        mLinesPickArea = new MenuIncDecPickArea("LINES", mWidth,
            mStyles.CheckListViewMenuLinesPickAreaSelectable,
            mStyles.CheckListViewBorder,
            mStyles.CheckListViewMenuCursorEmphasis,
            autoRepeatManager) { PickAction = isEnter => { IncDec(isEnter, ViewSettings, LINES_PROP_NAME, MAX_LINES, MIN_LINES); } };

        mFontPickArea = new MenuIncDecPickArea("FONT", mWidth,
            mStyles.CheckListViewMenuFontSizePickArea,
            mStyles.CheckListViewBorder,
            mStyles.CheckListViewMenuCursorEmphasis) { PickAction = isEnter => { IncDecFont(isEnter, ViewSettings, RefreshStyles); } };

        // The highlight area reuses the inherited MAX_BRIGHTNESS, MIN_BRIGHTNESS and
        // BRIGHTNESS_STEP_SIZE constants. It passes RefreshStyles so that the active entry's
        // background follows the new value.
        mHighlightBrightnessPickArea = new MenuIncDecPickArea("HIGHLIGHT", mWidth,
            mStyles.CheckListViewMenuHighlightBrightnessPickArea,
            mStyles.CheckListViewBorder,
            mStyles.CheckListViewMenuCursorEmphasis,
            autoRepeatManager) { PickAction = isEnter => { IncDec(isEnter, ViewSettings, HIGHLIGHT_BRIGHTNESS_PROP_NAME, MAX_BRIGHTNESS, MIN_BRIGHTNESS, BRIGHTNESS_STEP_SIZE, RefreshStyles); } };

        // Despite the "TEXT" label, this area drives the Brightness setting through
        // IncDecBrightness.
        mBrightnessPickArea = new MenuIncDecPickArea("TEXT", mWidth,
            mStyles.CheckListViewMenuBrightnessPickArea,
            mStyles.CheckListViewBorder,
            mStyles.CheckListViewMenuCursorEmphasis,
            autoRepeatManager) { PickAction = isEnter => { IncDecBrightness(isEnter, ViewSettings, RefreshStyles); } };

        mRoot.Children.Add(mOpaquePickArea);
        mRoot.Children.Add(mBorderPickArea);
        mRoot.Children.Add(mLinesPickArea);
        mRoot.Children.Add(mFontPickArea);
        mRoot.Children.Add(mHighlightBrightnessPickArea);
        mRoot.Children.Add(mBrightnessPickArea);

        RefreshStyles();
    }

    public override void Render()
    {
        if (!IsVisible)
        {
            return;
        }

        // The title comes from the parameters on every visible render, so new parameters take
        // effect on the next render.
        SetTitle(Parameters.Title);
        mOpaquePickArea.SetIsActive(ViewSettings.IsOpaque);
        mBorderPickArea.SetIsActive(ViewSettings.ShowBorder);
        mLinesPickArea.SetValue(ViewSettings.Lines == MAX_LINES ? $"{MAX_LINES}+" : ViewSettings.Lines.ToString());
        mFontPickArea.SetValue(ViewSettings.FontSize);
        mHighlightBrightnessPickArea.SetValue(ViewSettings.HighlightBrightness);
        mBrightnessPickArea.SetValue(ViewSettings.Brightness);

        base.Render();
    }

    private void RefreshStyles()
    {
        // Title
        mStyles.CheckListViewHeaderOpaque.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewMenuPickAreaOpaque.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewSuppressionPickAreaOpaque.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewHeaderTransparent.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewMenuPickAreaTransparent.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewSuppressionPickAreaTransparent.DerivedBrightness = ViewSettings.Brightness;

        // Body
        mStyles.CheckListViewEntryActive.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewEntryInactive.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewScrollPickAreasEmphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.CheckListViewScrollPickAreasDeemphasized.DerivedBrightness = ViewSettings.Brightness;

        // HighlightBrightness feeds only the active entry's background brightness, while its text
        // brightness comes from Brightness above.
        mStyles.CheckListViewEntryActive.DerivedBackgroundBrightness = ViewSettings.HighlightBrightness;

        mStyles.CheckListViewEntryActive.DerivedFontSize = ViewSettings.FontSize;
        mStyles.CheckListViewEntryInactive.DerivedFontSize = ViewSettings.FontSize;

        // The recalculation request is published after all assignments, within this menu's
        // EventScope.
        EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
    }
}
