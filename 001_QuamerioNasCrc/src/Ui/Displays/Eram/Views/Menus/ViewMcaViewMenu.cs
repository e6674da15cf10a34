/*
 * Builds the MCA view menu from four inc/dec pick areas for preview-area lines, width, font size
 * and brightness, each writing into the shared McaViewSettings. Render copies the current settings
 * into the pick areas before the base class draws. Line and width changes publish
 * McaUpdateRequested so the MCA redraws. Font and brightness changes go through RefreshStyles,
 * which pushes the values into the MCA styles and requests a style recalculation.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

/// <summary>
/// The view MCA view menu.
/// </summary>
public class ViewMcaViewMenu : MenuViewBase
{
    /// <summary>
    /// Name of the settings property that the inherited IncDec helper adjusts for the PA LINES pick
    /// area.
    /// </summary>
    private const string PA_LINES_PROP_NAME = "PreviewAreaLines";

    private const int MAX_PA_LINES = 10;
    private const int MIN_PA_LINES = 2;
    /// <summary>
    /// Width is never stepped. IncDecWidth only switches between MIN_WIDTH and MAX_WIDTH.
    /// </summary>
    private const int MAX_WIDTH = 50;
    private const int MIN_WIDTH = 30;

    private readonly MenuIncDecPickArea mPaLinesPickArea;
    private readonly MenuIncDecPickArea mWidthPickArea;
    private readonly MenuIncDecPickArea mFontPickArea;
    private readonly MenuIncDecPickArea mBrightnessPickArea;

    private McaViewSettings ViewSettings => DisplaySettings.McaViewSettings;

    /// <summary>
    /// Constructor for the MCA view menu.
    /// </summary>
    public ViewMcaViewMenu(EramDisplayContext displayContext, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager) : base(displayContext, styleManager, MenuType.McaView,
        styleManager.McaViewMenuTitle, styleManager.McaViewBorder, styleManager.McaViewMenuClosePickArea, styleManager.McaViewCursorEmphasis)
    {
        mPaLinesPickArea = new MenuIncDecPickArea("PA LINES", mWidth, mStyles.McaViewMenuPaLinesPickArea, mStyles.McaViewBorder, mStyles.McaViewCursorEmphasis, autoRepeatManager)
        {
            PickAction = isEnter => { IncDec(isEnter, ViewSettings, PA_LINES_PROP_NAME, MAX_PA_LINES, MIN_PA_LINES, UpdateMca); }
        };

        // The width pick area gets no auto-repeat manager, and its action is the method group
        // IncDecWidth.
        mWidthPickArea = new MenuIncDecPickArea("WIDTH", mWidth, mStyles.McaViewMenuWidthPickArea, mStyles.McaViewBorder, mStyles.McaViewCursorEmphasis)
        {
            PickAction = IncDecWidth
        };

        mFontPickArea = new MenuIncDecPickArea("FONT", mWidth, mStyles.McaViewMenuFontSizePickArea, mStyles.McaViewBorder, mStyles.McaViewCursorEmphasis)
        {
            PickAction = isEnter => { IncDecFont(isEnter, ViewSettings, RefreshStyles); }
        };

        mBrightnessPickArea = new MenuIncDecPickArea("BRIGHT", mWidth, mStyles.McaViewMenuBrightnessPickArea, mStyles.McaViewBorder, mStyles.McaViewCursorEmphasis, autoRepeatManager)
        {
            PickAction = isEnter => { IncDecBrightness(isEnter, ViewSettings, RefreshStyles); }
        };

        mRoot.Children.Add(mPaLinesPickArea);
        mRoot.Children.Add(mWidthPickArea);
        mRoot.Children.Add(mFontPickArea);
        mRoot.Children.Add(mBrightnessPickArea);

        RefreshStyles();
    }

    /// <inheritdoc />
    public override void Render()
    {
        mPaLinesPickArea.SetValue(ViewSettings.PreviewAreaLines);
        mWidthPickArea.SetValue(ViewSettings.Width);
        mFontPickArea.SetValue(ViewSettings.FontSize);
        mBrightnessPickArea.SetValue(ViewSettings.Brightness);
        base.Render();
    }

    /// <summary>
    /// Enter at 30 sets 50, and Enter at 50 shows an invalid-enter cursor. Select at 50 sets 30 and
    /// sends a response-area update, and Select at 30 shows an invalid-select cursor. Any other
    /// width is left unchanged with no feedback.
    /// </summary>
    private void IncDecWidth(bool isEnter)
    {
        if (isEnter)
        {
            if (ViewSettings.Width == MIN_WIDTH)
            {
                ViewSettings.Width = MAX_WIDTH;
            }
            else if (ViewSettings.Width == MAX_WIDTH)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
            }
        }
        else
        {
            if (ViewSettings.Width == MAX_WIDTH)
            {
                ViewSettings.Width = MIN_WIDTH;
                EventBus.Publish(this, new ResponseAreaUpdateRequested(""), EventScope);
            }
            else if (ViewSettings.Width == MIN_WIDTH)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
            }
        }

        // Published on every path, including rejected ones, followed by MaintainCursorOffset.
        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
        MaintainCursorOffset();
    }

    private void UpdateMca()
    {
        EventBus.Publish(this, McaUpdateRequested.Instance, EventScope);
    }

    /// <summary>
    /// We must re-assign each of the styles in this view with their new brightness values in order to correctly render cursor pick area emphasis.
    /// We also need to re-assign the font size parameter to these styles, otherwise they will use the default size.
    /// </summary>
    private void RefreshStyles()
    {
        // The cursor symbol styles below get only the font size, not brightness.
        mStyles.McaFeedbackAreaCheckMark.DerivedBrightness = ViewSettings.Brightness;
        mStyles.McaFeedbackAreaXMark.DerivedBrightness = ViewSettings.Brightness;
        mStyles.McaViewPreviewAreaFeedbackAreaText.DerivedBrightness = ViewSettings.Brightness;
        mStyles.McaViewScrollBarsDeemphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.McaViewScrollBarsEmphasized.DerivedBrightness = ViewSettings.Brightness;
        mStyles.McaFeedbackAreaCheckMark.DerivedFontSize = ViewSettings.FontSize;
        mStyles.McaFeedbackAreaXMark.DerivedFontSize = ViewSettings.FontSize;
        mStyles.McaViewPreviewAreaFeedbackAreaText.DerivedFontSize = ViewSettings.FontSize;
        mStyles.McaViewOverstrikeCursorSymbol.DerivedFontSize = ViewSettings.FontSize;
        mStyles.McaViewInsertCursorSymbol.DerivedFontSize = ViewSettings.FontSize;

        // Published after all assignments, so the recalculation uses the new values.
        EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
    }
}
