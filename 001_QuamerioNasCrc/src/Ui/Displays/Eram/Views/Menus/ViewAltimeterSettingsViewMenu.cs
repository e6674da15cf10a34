/*
 * Builds the menu that edits the altimeter settings view, with every pick area bound to one field
 * of the AltimeterSettingsViewSettings object reached through DisplaySettings. Toggle areas invert
 * a boolean flag, and inc/dec areas step a number through the base-class IncDec, IncDecFont and
 * IncDecBrightness helpers. The font and brightness helpers also receive RefreshStyles, which
 * copies those values into the view's derived styles and then asks for a style recalculation.
 * Render reads the settings back into the pick areas on each visible pass, so what is shown
 * follows the stored settings. RefreshStyles also runs once at construction.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

public class ViewAltimeterSettingsViewMenu : MenuViewBase
{
    /// <summary>
    /// These names are handed to the base IncDec helper as strings, and nameof keeps them in step
    /// with the settings properties if those are renamed.
    /// </summary>
    private const string LINES_PROP_NAME = nameof(AltimeterSettingsViewSettings.Lines);
    /// <summary>
    /// Lines may run from 3 to 24 and columns from 1 to 4, and these bounds are the max and min
    /// arguments to IncDec.
    /// </summary>
    private const int MAX_LINES = 24;
    private const int MIN_LINES = 3;
    private const string COLUMNS_PROP_NAME = nameof(AltimeterSettingsViewSettings.Columns);
    private const int MAX_COLUMNS = 4;
    private const int MIN_COLUMNS = 1;

    private readonly MenuTogglePickArea mOpaquePickArea;
    private readonly MenuTogglePickArea mBorderPickArea;
    private readonly MenuTogglePickArea mTearoffsPickArea;
    private readonly MenuIncDecPickArea mLinesPickArea;
    private readonly MenuIncDecPickArea mColumnsPickArea;
    private readonly MenuIncDecPickArea mFontPickArea;
    private readonly MenuIncDecPickArea mBrightnessPickArea;

    /// <summary>
    /// The expression body is evaluated on every access, so each lambda below works on whatever
    /// settings object DisplaySettings holds at pick time.
    /// </summary>
    private AltimeterSettingsViewSettings ViewSettings => DisplaySettings.AltimeterSettingsViewSettings;

    public ViewAltimeterSettingsViewMenu(EramDisplayContext displayContext, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager)
        : base(displayContext, styleManager, MenuType.AltimeterSettingsView, styleManager.AltimeterSettingsViewMenuClosePickArea, styleManager.AltimeterSettingsViewBorder, styleManager.AltimeterSettingsViewMenuClosePickArea, styleManager.AltimeterSettingsViewBorder)
    {
        // Each toggle's PickAction ignores its argument and only inverts one flag, and the
        // toggle's active look is set later, in Render.
        mOpaquePickArea = new MenuTogglePickArea("O", "T", mWidth,
            mStyles.AltimeterSettingsViewMenuOpaquePickAreaOpaque,
            mStyles.AltimeterSettingsViewMenuOpaquePickAreaTransparent,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection,
            true) { PickAction = _ => { ViewSettings.IsOpaque = !ViewSettings.IsOpaque; } };

        mBorderPickArea = new MenuTogglePickArea("BORDER", mWidth,
            mStyles.AltimeterSettingsViewMenuBorderTearoffPickAreasEmphasized,
            mStyles.AltimeterSettingsViewMenuBorderTearoffPickAreasDeemphasized,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection) { PickAction = _ => { ViewSettings.ShowBorder = !ViewSettings.ShowBorder; } };

        mTearoffsPickArea = new MenuTogglePickArea("TEAROFF", mWidth,
            mStyles.AltimeterSettingsViewMenuBorderTearoffPickAreasEmphasized,
            mStyles.AltimeterSettingsViewMenuBorderTearoffPickAreasDeemphasized,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection) { PickAction = _ => { ViewSettings.ShowTearoffs = !ViewSettings.ShowTearoffs; } };

        // The auto-repeat manager is given to the lines, columns and brightness areas but not to
        // the font area.
        mLinesPickArea = new MenuIncDecPickArea("LINES", mWidth,
            mStyles.AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection,
            autoRepeatManager) { PickAction = isEnter => { IncDec(isEnter, ViewSettings, LINES_PROP_NAME, MAX_LINES, MIN_LINES); } };

        mColumnsPickArea = new MenuIncDecPickArea("COL", mWidth,
            mStyles.AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection,
            autoRepeatManager) { PickAction = isEnter => { IncDec(isEnter, ViewSettings, COLUMNS_PROP_NAME, MAX_COLUMNS, MIN_COLUMNS); } };

        // Font and brightness pass RefreshStyles to their helpers so the derived styles can be
        // updated after the value changes.
        mFontPickArea = new MenuIncDecPickArea("FONT", mWidth,
            mStyles.AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection) { PickAction = isEnter => { IncDecFont(isEnter, ViewSettings, RefreshStyles); } };

        mBrightnessPickArea = new MenuIncDecPickArea("BRIGHT", mWidth,
            mStyles.AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection,
            autoRepeatManager) { PickAction = isEnter => { IncDecBrightness(isEnter, ViewSettings, RefreshStyles); } };

        // The template row gets no PickAction and no field. It is added to the menu but Render
        // never updates it.
        var templateRow = new MenuPickArea("TEMPLATE", mWidth,
            mStyles.AltimeterSettingsViewMenuTemplatePickArea,
            mStyles.AltimeterSettingsViewBorder,
            mStyles.AltimeterSettingsViewCursorSelection);

        mRoot.Children.Add(mOpaquePickArea);
        mRoot.Children.Add(mBorderPickArea);
        mRoot.Children.Add(mTearoffsPickArea);
        mRoot.Children.Add(mLinesPickArea);
        mRoot.Children.Add(mColumnsPickArea);
        mRoot.Children.Add(mFontPickArea);
        mRoot.Children.Add(mBrightnessPickArea);
        mRoot.Children.Add(templateRow);

        // This first refresh makes the derived brightness and font size match the stored settings
        // before any pick happens.
        RefreshStyles();
    }

    public override void Render()
    {
        // A hidden menu skips everything, including base.Render.
        if (!IsVisible)
        {
            return;
        }

        // The pick areas are re-synced from the settings on every render rather than after each
        // pick.
        mOpaquePickArea.SetIsActive(ViewSettings.IsOpaque);
        mBorderPickArea.SetIsActive(ViewSettings.ShowBorder);
        mTearoffsPickArea.SetIsActive(ViewSettings.ShowTearoffs);

        mLinesPickArea.SetValue(ViewSettings.Lines);
        mColumnsPickArea.SetValue(ViewSettings.Columns);
        mFontPickArea.SetValue(ViewSettings.FontSize);
        mBrightnessPickArea.SetValue(ViewSettings.Brightness);
        base.Render();
    }

    /// <summary>
    /// This copies Brightness into the title and body styles and FontSize into the text styles. The
    /// tear-off and selected-entry styles take brightness as their background brightness instead.
    /// </summary>
    private void RefreshStyles()
    {
        // Title
        mStyles.AltimeterSettingsViewMenuTitleSuppressionPickAreaOpaque.DerivedBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewMenuTitleSuppressionPickAreaTransparent.DerivedBrightness = ViewSettings.Brightness;

        // Body
        mStyles.AltimeterSettingsViewEntry.DerivedBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewScrollBarsEmphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewScrollBarsDeemphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewTimeAttention.DerivedBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewBelow2992Attention.DerivedBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewTearOffNotTornOff.DerivedBackgroundBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewTearOffTornOff.DerivedBackgroundBrightness = ViewSettings.Brightness;
        mStyles.AltimeterSettingsViewEntrySelected.DerivedBackgroundBrightness = ViewSettings.Brightness;

        mStyles.AltimeterSettingsViewEntry.DerivedFontSize = ViewSettings.FontSize;
        mStyles.AltimeterSettingsViewEntrySelected.DerivedFontSize = ViewSettings.FontSize;
        mStyles.AltimeterSettingsViewTimeAttention.DerivedFontSize = ViewSettings.FontSize;
        mStyles.AltimeterSettingsViewBelow2992Attention.DerivedFontSize = ViewSettings.FontSize;

        // The publish must follow the assignments so the recalculation, scoped to this menu's
        // EventScope, sees the new values.
        EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
    }
}
