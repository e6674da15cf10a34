/*
 * Builds the menu that sets width, font size and brightness for the response area and lets the
 * user clear its text. The constructor creates four pick areas, adds them to the menu root in
 * display order, and applies the stored settings to the shared styles once. Each pick action
 * changes the response-area settings, then either refreshes the styles or publishes an event on
 * the event bus within this display's scope. Render copies the current settings back into the pick
 * areas, so every change shows on the next draw.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus
{
    public class ViewResponseAreaViewMenu : MenuViewBase
    {
        /// <summary>
        /// Width only toggles between these two values; IncDecWidth has no steps in between, so 25
        /// jumps to 50 and 50 drops to 25.
        /// </summary>
        private const int MAX_WIDTH = 50;
        private const int MIN_WIDTH = 25;

        private readonly MenuIncDecPickArea mWidthPickArea;
        private readonly MenuIncDecPickArea mFontPickArea;
        private readonly MenuIncDecPickArea mBrightnessPickArea;

        private ResponseAreaViewSettings ViewSettings => DisplaySettings.ResponseAreaViewSettings;

        public ViewResponseAreaViewMenu(
            EramDisplayContext displayContext,
            IStyleManager styleManager,
            IAutoRepeatManager autoRepeatManager
        )
            : base(
                displayContext,
                styleManager,
                MenuType.ResponseAreaView,
                styleManager.ResponseAreaViewMenuTitle,
                styleManager.ResponseAreaViewBorder,
                styleManager.ResponseAreaViewMenuClosePickArea,
                styleManager.CursorSelectionEmphasis
            )
        {
            mWidthPickArea = new MenuIncDecPickArea(
                "WIDTH",
                mWidth,
                mStyles.ResponseAreaViewMenuWidthPickArea,
                mStyles.ResponseAreaViewBorder,
                mStyles.CursorSelectionEmphasis
            )
            {
                PickAction = IncDecWidth
            };

            // Font and brightness are clamped and stepped by inherited helpers, which receive the
            // live settings object and RefreshStyles as the callback to run after a change.
            mFontPickArea = new MenuIncDecPickArea(
                "FONT",
                mWidth,
                mStyles.ResponseAreaViewMenuFontSizePickArea,
                mStyles.ResponseAreaViewBorder,
                mStyles.CursorSelectionEmphasis
            )
            {
                PickAction = isEnter => IncDecFont(isEnter, ViewSettings, RefreshStyles)
            };

            // Only this pick area gets the auto-repeat manager; the width and font pick areas are
            // built without one.
            mBrightnessPickArea = new MenuIncDecPickArea(
                "BRIGHT",
                mWidth,
                mStyles.ResponseAreaViewMenuBrightnessPickArea,
                mStyles.ResponseAreaViewBorder,
                mStyles.CursorSelectionEmphasis,
                autoRepeatManager
            )
            {
                PickAction = isEnter => IncDecBrightness(isEnter, ViewSettings, RefreshStyles)
            };

            // Publishing an update with empty text clears the response area; IncDecWidth sends the
            // same event when it narrows the area.
            var exitPickArea = new MenuPickArea(
                "CLEAR",
                mWidth,
                mStyles.ResponseAreaViewMenuClearPickArea,
                mStyles.ResponseAreaViewBorder,
                mStyles.CursorSelectionEmphasis
            )
            {
                PickAction = _ => EventBus.Publish(this, new ResponseAreaUpdateRequested(""), EventScope)
            };

            mRoot.Children.Add(mWidthPickArea);
            mRoot.Children.Add(mFontPickArea);
            mRoot.Children.Add(mBrightnessPickArea);
            mRoot.Children.Add(exitPickArea);

            // Run once here so the body and scroll-bar styles match the stored settings before the
            // first render, not only after the first pick.
            RefreshStyles();
        }

        /// <summary>
        /// Pick actions only change settings, so the displayed values are refreshed from them here
        /// before the base class draws the menu.
        /// </summary>
        public override void Render()
        {
            mWidthPickArea.SetValue(ViewSettings.Width);
            mFontPickArea.SetValue(ViewSettings.FontSize);
            mBrightnessPickArea.SetValue(ViewSettings.Brightness);

            base.Render();
        }

        /// <summary>
        /// With isEnter true, a width of 25 becomes 50, and a width already at 50 is refused with
        /// the invalid-enter cursor. With isEnter false, 50 becomes 25 and the response text is
        /// cleared, and a width at 25 is refused with the invalid-select cursor.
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
                    return;
                }
            }
            else
            {
                if (ViewSettings.Width == MAX_WIDTH)
                {
                    ViewSettings.Width = MIN_WIDTH;
                    // Narrowing the area also empties its text, using the same empty update as the
                    // CLEAR pick.
                    EventBus.Publish(this, new ResponseAreaUpdateRequested(""), EventScope);
                }
                else if (ViewSettings.Width == MIN_WIDTH)
                {
                    EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                    return;
                }
            }

            // Refused picks return above, so this runs only when the width was not rejected.
            MaintainCursorOffset();
        }

        /// <summary>
        /// Brightness goes to the body and to both scroll-bar styles, but font size goes to the
        /// body only. The published request then has the derived styles recalculated from these
        /// values.
        /// </summary>
        private void RefreshStyles()
        {
            mStyles.ResponseAreaViewBody.DerivedBrightness = ViewSettings.Brightness;
            mStyles.ResponseAreaViewScrollBarsEmphasized.DerivedBrightness = ViewSettings.Brightness;
            mStyles.ResponseAreaViewScrollBarsDeemphasized.DerivedBrightness = ViewSettings.Brightness;
            mStyles.ResponseAreaViewBody.DerivedFontSize = ViewSettings.FontSize;
            EventBus.Publish(this, StylesCalculationRequested.Instance, EventScope);
        }
    }
}
