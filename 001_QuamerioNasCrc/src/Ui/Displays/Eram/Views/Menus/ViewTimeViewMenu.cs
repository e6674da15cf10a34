/*
 * Builds the time view's menu, with toggles for opacity and border and steppers for font size and
 * brightness. Each pick action changes the shared time-view settings. The font and brightness
 * actions then call RefreshStyles, which writes the new values into the time-view body style and
 * publishes a style recalculation request. Render pushes the current settings back into the pick
 * areas before the base class draws the menu, so toggles and values always reflect the settings at
 * draw time.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus
{
    public class ViewTimeViewMenu : MenuViewBase
    {
        /// <summary>
        /// Upper bound passed to the generic IncDec for font size; the lower bound is the inherited
        /// MIN_FONT_SIZE.
        /// </summary>
        protected const int MAX_FONT_SIZE = 8;

        private readonly MenuTogglePickArea mOpaquePickArea;
        private readonly MenuTogglePickArea mBorderPickArea;
        private readonly MenuIncDecPickArea mFontPickArea;
        private readonly MenuIncDecPickArea mBrightnessPickArea;

        private TimeViewSettings ViewSettings => DisplaySettings.TimeViewSettings;

        public ViewTimeViewMenu(
            EramDisplayContext displayContext,
            IStyleManager styleManager,
            IAutoRepeatManager autoRepeatManager
        )
            : base(
                displayContext,
                styleManager,
                MenuType.TimeView,
                styleManager.TimeViewMenuTitle,
                styleManager.TimeViewBorder,
                styleManager.TimeViewMenuClosePickArea,
                styleManager.TimeViewMenuCursorEmphasis
            )
        {
            // Shows "O" or "T" by state. The action only inverts IsOpaque, and the new state
            // appears when Render next calls SetIsActive.
            mOpaquePickArea = new MenuTogglePickArea(
                "O",
                "T",
                mWidth,
                mStyles.TimeViewMenuOpaquePickAreaActive,
                mStyles.TimeViewMenuOpaquePickAreaInactive,
                mStyles.TimeViewBorder,
                mStyles.TimeViewMenuCursorEmphasis,
                true
            )
            {
                PickAction = _ => ViewSettings.IsOpaque = !ViewSettings.IsOpaque
            };

            // Flips ShowBorder directly; no style refresh is needed because neither RefreshStyles
            // nor any style here reads the border flag.
            mBorderPickArea = new MenuTogglePickArea(
                "BORDER",
                mWidth,
                mStyles.TimeViewMenuBorderPickAreaActive,
                mStyles.TimeViewMenuBorderPickAreaInactive,
                mStyles.TimeViewBorder,
                mStyles.TimeViewMenuCursorEmphasis
            )
            {
                PickAction = _ => ViewSettings.ShowBorder = !ViewSettings.ShowBorder
            };

            // Uses the generic IncDec with a property name and explicit bounds, so the font limit
            // here is set by this menu's own constant. RefreshStyles runs as the callback after
            // the value changes.
            mFontPickArea = new MenuIncDecPickArea(
                "FONT",
                mWidth,
                mStyles.TimeViewMenuFontSizePickArea,
                mStyles.TimeViewBorder,
                mStyles.TimeViewMenuCursorEmphasis
            )
            {
                PickAction = isEnter => IncDec(isEnter, ViewSettings, FONT_PROP_NAME, MAX_FONT_SIZE, MIN_FONT_SIZE, RefreshStyles)
            };

            // Built with the auto-repeat manager, unlike the font pick area above.
            mBrightnessPickArea = new MenuIncDecPickArea(
                "BRIGHT",
                mWidth,
                mStyles.TimeViewMenuBrightnessPickArea,
                mStyles.TimeViewBorder,
                mStyles.TimeViewMenuCursorEmphasis,
                autoRepeatManager
            )
            {
                PickAction = isEnter => IncDecBrightness(isEnter, ViewSettings, RefreshStyles)
            };

            mRoot.Children.Add(mOpaquePickArea);
            mRoot.Children.Add(mBorderPickArea);
            mRoot.Children.Add(mFontPickArea);
            mRoot.Children.Add(mBrightnessPickArea);

            // Applies stored font size and brightness to the body style before the first render.
            RefreshStyles();
        }

        /// <summary>
        /// Reads every setting fresh on each render, because the pick actions change only the
        /// settings and never the pick areas themselves.
        /// </summary>
        public override void Render()
        {
            mOpaquePickArea.SetIsActive(ViewSettings.IsOpaque);
            mBorderPickArea.SetIsActive(ViewSettings.ShowBorder);
            mFontPickArea.SetValue(ViewSettings.FontSize);
            mBrightnessPickArea.SetValue(ViewSettings.Brightness);

            base.Render();
        }

        /// <summary>
        /// Only TimeViewBody takes the derived font size and brightness; the menu and border styles
        /// are left unchanged. The request is published last so the recalculation sees both new
        /// values.
        /// </summary>
        private void RefreshStyles()
        {
            mStyles.TimeViewBody.DerivedFontSize = ViewSettings.FontSize;
            mStyles.TimeViewBody.DerivedBrightness = ViewSettings.Brightness;

            EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
        }
    }
}
