/*
 * Toolbar button that turns one data block field override on while it is held and off when it is
 * released. A pick sets the override and records which mouse button must come up, middle for an
 * enter and left otherwise; HandleMouseUp clears the override when that button is released.
 * Populate restyles the pick area and the cut-corner triangle from the override flags in
 * DisplaySettings, so the button's look follows the settings rather than a local flag.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons
{
    public class PressHoldButton : ButtonBase
    {
        /// <summary>
        /// This is the triangle's size in both dimensions.
        /// </summary>
        private const int CUT_CORNER_WIDTH = 10;

        private readonly Triangle mCutCorner;

        /// <summary>
        /// This holds the button whose release clears the override. It is overwritten on every
        /// SetActive call.
        /// </summary>
        private MouseButton mHeldButton = MouseButton.None;

        protected override Action<bool> PickAction => isEnter => SetActive(true, isEnter);

        public PressHoldButton(ButtonType type, int subLevel, TearoffBase tearoff, IStyleManager styles, EramDisplayContext displayContext)
            : base(type, subLevel, tearoff, styles.PressHoldButtonPickAreaInactive, styles.PressHoldButtonBorder, styles, displayContext)
        {
            // The triangle is positioned absolutely at the right edge with a margin of 1, and it
            // is added to Root after the base constructor has built the button.
            mCutCorner = new Triangle(mStyles.PressHoldButtonCutCornerInactive, CUT_CORNER_WIDTH, CUT_CORNER_WIDTH)
            {
                Position = Position.Absolute,
                AbsoluteHorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Margin(1)
            };
            Root.Children.Add(mCutCorner);
        }

        public override void Populate()
        {
            base.Populate();

            if (IsActive())
            {
                mPickArea.Style = mStyles.PressHoldButtonPickAreaActive;
                mCutCorner.Style = mStyles.PressHoldButtonCutCornerActive;
            }
            else
            {
                mPickArea.Style = mStyles.PressHoldButtonPickAreaInactive;
                mCutCorner.Style = mStyles.PressHoldButtonCutCornerInactive;
            }
        }

        /// <summary>
        /// Any button type not listed here is shown as inactive.
        /// </summary>
        private bool IsActive() => Type switch
        {
            ButtonType.VriOverride => DisplaySettings.DbFieldOverrides.IsSet(DbFieldOverrides.Vri),
            ButtonType.BeaconCodeDisplayOverride => DisplaySettings.DbFieldOverrides.IsSet(DbFieldOverrides.Code),
            ButtonType.SpeedDisplayOverride => DisplaySettings.DbFieldOverrides.IsSet(DbFieldOverrides.Speed),
            ButtonType.DelayFormatOverride => DisplaySettings.DbFieldOverrides.IsSet(DbFieldOverrides.DelayFormat),
            _ => false
        };

        private void SetActive(bool isActive, bool isEnter = false)
        {
            // Because a release also calls this method, with isEnter defaulting to false, this
            // field is reset to Left after each release.
            mHeldButton = isEnter ? MouseButton.Middle : MouseButton.Left;

            // Any other button type throws, so this button must be built only with one of these
            // four types.
            var field = Type switch
            {
                ButtonType.VriOverride => DbFieldOverrides.Vri,
                ButtonType.BeaconCodeDisplayOverride => DbFieldOverrides.Code,
                ButtonType.SpeedDisplayOverride => DbFieldOverrides.Speed,
                ButtonType.DelayFormatOverride => DbFieldOverrides.DelayFormat,
                _ => throw new ApplicationException("Invalid button type")
            };

            DisplaySettings.DbFieldOverrides = isActive
                ? DisplaySettings.DbFieldOverrides.Set(field)
                : DisplaySettings.DbFieldOverrides.Clear(field);
        }

        public override bool HandleMouseUp(CRCMouseEventArgs e)
        {
            // The release of any other mouse button leaves the override set and goes only to the
            // base handler.
            if (e.Button == mHeldButton)
            {
                SetActive(false);
            }

            return base.HandleMouseUp(e);
        }
    }
}
