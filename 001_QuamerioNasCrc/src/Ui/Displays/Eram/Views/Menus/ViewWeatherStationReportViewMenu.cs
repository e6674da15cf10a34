/*
 * Builds the weather station report view's menu, with toggles for opacity, border and tear-offs
 * and steppers for line count, font size and brightness. The constructor wires each pick area's
 * action to the shared report-view settings and adds the six areas to the menu root in display
 * order, then applies the stored values to the styles once. Font and brightness changes run
 * RefreshStyles, which copies the values into many report, tear-off and menu styles and requests a
 * style recalculation. Line-count changes skip that step. Render does nothing while the menu is
 * hidden; otherwise it mirrors the settings into the pick areas before drawing.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus
{
    public class ViewWeatherStationReportViewMenu : MenuViewBase
    {
        /// <summary>
        /// Public, so other code can read the same cap; at this value the menu shows "21+" instead
        /// of a plain count.
        /// </summary>
        public const int MAX_LINES = 21;
        /// <summary>
        /// Property name handed to the generic IncDec, so the settings property it adjusts must
        /// keep this exact name.
        /// </summary>
        private const string LINES_PROP_NAME = "Lines";
        private const int MIN_LINES = 3;

        private readonly MenuTogglePickArea mOpaquePickArea;
        private readonly MenuTogglePickArea mBorderPickArea;
        private readonly MenuTogglePickArea mTearoffsPickArea;
        private readonly MenuIncDecPickArea mLinesPickArea;
        private readonly MenuIncDecPickArea mFontPickArea;
        private readonly MenuIncDecPickArea mBrightnessPickArea;

        private WeatherStationReportViewSettings ViewSettings => DisplaySettings.WeatherStationReportViewSettings;

        public ViewWeatherStationReportViewMenu(
            EramDisplayContext displayContext,
            IStyleManager styleManager,
            IAutoRepeatManager autoRepeatManager
        )
            : base(
                displayContext,
                styleManager,
                MenuType.WeatherStationReportView,
                styleManager.WeatherStationReportViewMenuTitleClosePickAreas,
                styleManager.WeatherStationReportViewMenuBorder,
                styleManager.WeatherStationReportViewMenuTitleClosePickAreas,
                styleManager.WeatherStationReportViewCursorEmphasis
            )
        {
            // Shows "O" or "T" by state; the action only inverts IsOpaque, and Render then
            // displays the new state.
            mOpaquePickArea = new MenuTogglePickArea(
                "O",
                "T",
                mWidth,
                mStyles.WeatherStationReportViewMenuOpaquePickAreaOpaque,
                mStyles.WeatherStationReportViewMenuOpaquePickAreaTransparent,
                mStyles.WeatherStationReportViewMenuBorder,
                mStyles.WeatherStationReportViewCursorEmphasis,
                true
            )
            {
                PickAction = _ => ViewSettings.IsOpaque = !ViewSettings.IsOpaque
            };

            mBorderPickArea = new MenuTogglePickArea(
                "BORDER",
                mWidth,
                mStyles.WeatherStationReportViewMenuPickAreaActive,
                mStyles.WeatherStationReportViewMenuPickAreaInactive,
                mStyles.WeatherStationReportViewMenuBorder,
                mStyles.WeatherStationReportViewCursorEmphasis
            )
            {
                PickAction = _ => ViewSettings.ShowBorder = !ViewSettings.ShowBorder
            };

            // Tear-off and border use the same active and inactive styles; only their labels and
            // the setting they flip differ.
            mTearoffsPickArea = new MenuTogglePickArea(
                "TEAROFF",
                mWidth,
                mStyles.WeatherStationReportViewMenuPickAreaActive,
                mStyles.WeatherStationReportViewMenuPickAreaInactive,
                mStyles.WeatherStationReportViewMenuBorder,
                mStyles.WeatherStationReportViewCursorEmphasis
            )
            {
                PickAction = _ => ViewSettings.ShowTearoffs = !ViewSettings.ShowTearoffs
            };

            // Lines steps between 3 and 21 and gets auto-repeat. It passes null instead of
            // RefreshStyles because no style takes the line count, so no recalculation is
            // requested.
            mLinesPickArea = new MenuIncDecPickArea(
                "LINES",
                mWidth,
                mStyles.WeatherStationReportViewMenuLinesFontBrightnessPickAreas,
                mStyles.WeatherStationReportViewMenuBorder,
                mStyles.WeatherStationReportViewCursorEmphasis,
                autoRepeatManager
            )
            {
                PickAction = isEnter => IncDec(isEnter, ViewSettings, LINES_PROP_NAME, MAX_LINES, MIN_LINES, null)
            };

            // Font is built without auto-repeat; brightness below gets it, and all three steppers
            // share one style.
            mFontPickArea = new MenuIncDecPickArea(
                "FONT",
                mWidth,
                mStyles.WeatherStationReportViewMenuLinesFontBrightnessPickAreas,
                mStyles.WeatherStationReportViewMenuBorder,
                mStyles.WeatherStationReportViewCursorEmphasis
            )
            {
                PickAction = isEnter => IncDecFont(isEnter, ViewSettings, RefreshStyles)
            };

            mBrightnessPickArea = new MenuIncDecPickArea(
                "BRIGHT",
                mWidth,
                mStyles.WeatherStationReportViewMenuLinesFontBrightnessPickAreas,
                mStyles.WeatherStationReportViewMenuBorder,
                mStyles.WeatherStationReportViewCursorEmphasis,
                autoRepeatManager
            )
            {
                PickAction = isEnter => IncDecBrightness(isEnter, ViewSettings, RefreshStyles)
            };

            mRoot.Children.Add(mOpaquePickArea);
            mRoot.Children.Add(mBorderPickArea);
            mRoot.Children.Add(mTearoffsPickArea);
            mRoot.Children.Add(mLinesPickArea);
            mRoot.Children.Add(mFontPickArea);
            mRoot.Children.Add(mBrightnessPickArea);

            // Applies stored brightness and font size to the dependent styles before the first
            // render.
            RefreshStyles();
        }

        public override void Render()
        {
            // Unlike the other view menus, a hidden menu skips both the pick-area updates and the
            // base render.
            if (!IsVisible)
            {
                return;
            }

            mOpaquePickArea.SetIsActive(ViewSettings.IsOpaque);
            mBorderPickArea.SetIsActive(ViewSettings.ShowBorder);
            mTearoffsPickArea.SetIsActive(ViewSettings.ShowTearoffs);
            // Only the cap is marked as open-ended. For example, 21 shows as "21+", while 20 and 3
            // show as plain numbers.
            mLinesPickArea.SetValue(ViewSettings.Lines == MAX_LINES ? $"{MAX_LINES}+" : ViewSettings.Lines.ToString());
            mFontPickArea.SetValue(ViewSettings.FontSize);
            mBrightnessPickArea.SetValue(ViewSettings.Brightness);

            base.Render();
        }

        /// <summary>
        /// Brightness goes to the foreground of the entry, scroll-bar, time-attention, suppression,
        /// pop-up and menu title styles. The tear-off styles and the emphasized entry take it as
        /// background brightness, and font size reaches only the entry, emphasized entry and
        /// time-attention styles. The request is published last so the recalculation sees every
        /// assigned value.
        /// </summary>
        private void RefreshStyles()
        {
            mStyles.WeatherStationReportViewMenuTitleSuppressionPickAreaOpaque.DerivedBrightness = ViewSettings
                .Brightness;
            mStyles.WeatherStationReportViewMenuTitleSuppressionPickAreaTransparent.DerivedBrightness = ViewSettings
                .Brightness;
            mStyles.WeatherStationReportViewEntry.DerivedBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportViewScollBarsEmphasized.DerivedBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportViewScollBarsDeemphasized.DerivedBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportViewTimeAttention.DerivedBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportViewPopUpInputTitleClosePickAreas.DerivedBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportViewMenuTitleClosePickAreas.DerivedBrightness = ViewSettings.Brightness;

            // These styles take brightness on their background, not their foreground.
            mStyles.WeatherStationReportTearOffNotTornOff.DerivedBackgroundBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportTearOffTornOff.DerivedBackgroundBrightness = ViewSettings.Brightness;
            mStyles.WeatherStationReportViewEntryEmphasized.DerivedBackgroundBrightness = ViewSettings.Brightness;

            // Font size is applied to the text styles only; scroll bars, tear-offs and menu styles
            // keep their own sizes.
            mStyles.WeatherStationReportViewEntry.DerivedFontSize = ViewSettings.FontSize;
            mStyles.WeatherStationReportViewEntryEmphasized.DerivedFontSize = ViewSettings.FontSize;
            mStyles.WeatherStationReportViewTimeAttention.DerivedFontSize = ViewSettings.FontSize;
            EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
        }
    }
}
