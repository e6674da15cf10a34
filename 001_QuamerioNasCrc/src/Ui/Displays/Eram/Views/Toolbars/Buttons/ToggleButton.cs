/*
 * Toolbar button that flips one display setting on each pick and shows that setting's state from
 * DisplaySettings when populated. The ButtonType decides which setting it flips: a radar filter, a
 * data block field filter, a view's visibility, the active checklist, a master toolbar flag, the
 * range zoom, or the altitude limits menu. For the altitude limits type, the button owns a child
 * menu placed in its expansion area, registers with the event bus for AltitudeLimitsMenuRequested,
 * and forwards mouse and key input to that menu while expanded; Dispose unregisters it. Toggle
 * only changes settings, and the style and label are refreshed by Populate.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons
{
    public class ToggleButton : ButtonBase, IDisposable
    {
        /// <summary>
        /// Set only when the constructor registers, so Dispose unregisters only buttons that were
        /// registered.
        /// </summary>
        protected bool mIsRegisteredWithEventBus;

        /// <summary>
        /// Null for every type except AltitudeLimitsMenu. Each member that uses it checks Type
        /// first.
        /// </summary>
        private readonly AltitudeLimitsMenu mAltitudeLimitsMenu;
        private bool mIsDisposed;

        protected override Action<bool> PickAction => Toggle;

        public ToggleButton(ButtonType type, int subLevel, TearoffBase tearoff, IStyleManager styles, EramDisplayContext displayContext, IMenuFactory menuFactory)
            : base(type, subLevel, tearoff, styles.ToggleButtonPickAreaInactive, styles.ToggleButtonBorder, styles, displayContext)
        {
            if (Type == ButtonType.AltitudeLimitsMenu)
            {
                mAltitudeLimitsMenu = menuFactory.CreateAltitudeLimitsMenu();
                mExpansionRoot.Children.Add(mAltitudeLimitsMenu.Root);
                // Registration lets the bus deliver AltitudeLimitsMenuRequested to HandleEvent
                // within this button's event scope.
                EventBus.Register(this, EventScope);
                mIsRegisteredWithEventBus = true;
            }

            if (Type is ButtonType.NonRvsmIndicatorDisplay)
            {
                // Being not selectable changes which active style Populate chooses for this
                // button.
                mIsSelectable = false;
            }
        }

        /// <summary>
        /// Collapses the altitude limits menu whenever this event is delivered to this button.
        /// Toggle publishes the same event in the same scope after it flips IsExpanded.
        /// </summary>
        public void HandleEvent(AltitudeLimitsMenuRequested _)
        {
            IsExpanded = false;
        }

        public override void Populate()
        {
            base.Populate();

            if (IsActive())
            {
                // An active button gets one of two styles depending on whether it is selectable,
                // while an inactive button always gets the same style.
                mPickArea.Style = mIsSelectable ? mStyles.ToggleButtonPickAreaActiveSelectable : mStyles.ToggleButtonPickAreaActiveNotSelectable;
            }
            else
            {
                mPickArea.Style = mStyles.ToggleButtonPickAreaInactive;
            }

            // special case code for populating zero bar buttons
            switch (Type)
            {
                case ButtonType.RangeView:
                    // The label shows the current range value, which Toggle changes by zooming.
                    PopulateLabel(null, DisplaySettings.Range.ToString());
                    break;
                case ButtonType.MasterToolbarRaiseLower:
                    PopulateLabel(null, DisplaySettings.RaiseMasterToolbar ? "LOWER" : "RAISE");
                    break;
                case ButtonType.AltitudeLimitsMenu:
                    // A single value is shown only when the target limits and the data block
                    // limits are equal; otherwise the label shows a placeholder of X characters.
                    // The child menu is repopulated in either case.
                    if (DisplaySettings.AltitudeLimitsTargets.Equals(DisplaySettings.AltitudeLimitsLdbs))
                    {
                        PopulateLabel(null, $"{DisplaySettings.AltitudeLimitsTargets}");
                    }
                    else
                    {
                        PopulateLabel(null, "XXXXXXX");
                    }
                    mAltitudeLimitsMenu.Populate();
                    break;
            }
        }

        /// <summary>
        /// The checks run in order, so an expanded button reads as active whatever its setting.
        /// Radar filter buttons are active when their filter bit is set. Data block field filter
        /// buttons are active when their bit is clear. Types that are not listed are inactive.
        /// </summary>
        protected virtual bool IsActive()
        {
            if (IsExpanded)
            {
                return true;
            }

            if (Type.IsRadarFilter())
            {
                return DisplaySettings.RadarFilters.IsSet(Type.ToRadarFilter());
            }

            if (Type.IsDbFieldFilter())
            {
                // This is inverted compared with radar filters: the button is lit when the filter
                // bit is not set.
                return !DisplaySettings.DbFieldFilters.IsSet(Type.ToDbFieldFilter());
            }

            return Type switch
            {
                ButtonType.AsView => DisplaySettings.AltimeterSettingsViewSettings.IsVisible,
                ButtonType.CodeView => DisplaySettings.BeaconCodeViewSettings.IsVisible,
                ButtonType.WxView => DisplaySettings.WeatherStationReportViewSettings.IsVisible,
                ButtonType.CrrView => DisplaySettings.CrrViewSettings.IsVisible,
                ButtonType.CrrFix => DisplaySettings.ShowCrrFix,
                ButtonType.PositionReliefCheckList => DisplaySettings.ActiveChecklist == ChecklistType.PositionRelief,
                ButtonType.EmergencyCheckList => DisplaySettings.ActiveChecklist == ChecklistType.Emergency,
                ButtonType.MasterToolbarDisplay => DisplaySettings.MasterToolbarVisible,
                ButtonType.MasterToolbarRaiseLower => DisplaySettings.RaiseMasterToolbar,
                _ => false
            };
        }

        private void Toggle(bool isEnter)
        {
            // The range button zooms out on an enter and in on a pick, in steps that shrink with the
            // range.
            if (Type == ButtonType.RangeView)
            {
                // For example, range 150 gives a step of 20, range 50 gives 5, and range 20 gives
                // 1 because 20 is not greater than 20. An enter passes +step and a pick passes
                // -step.
                var step = DisplaySettings.Range > 100 ? 20 : DisplaySettings.Range > 20 ? 5 : 1;
                mDisplayContext.Engine.IncrementalZoom(DisplaySettings, isEnter ? step : -step);
                return;
            }

            if (Type.IsRadarFilter())
            {
                // The flag helper's Toggle flips only this button's bit and leaves the other radar
                // filters as they were.
                DisplaySettings.RadarFilters = DisplaySettings.RadarFilters.Toggle(Type.ToRadarFilter());
                return;
            }

            if (Type.IsDbFieldFilter())
            {
                DisplaySettings.DbFieldFilters = DisplaySettings.DbFieldFilters.Toggle(Type.ToDbFieldFilter());

                // HasFlag with the combined mask is true only when both bits are set. After
                // toggling the destination bit, the aircraft data bit is cleared if both are set,
                // so the two are never left set together.
                if (Type == ButtonType.DestinationDisplay && DisplaySettings.DbFieldFilters.HasFlag(DbFieldFilters.Destination | DbFieldFilters.AircraftData))
                {
                    DisplaySettings.DbFieldFilters &= ~DbFieldFilters.AircraftData;
                }
                // This is the mirror case: toggling the aircraft data bit clears the destination
                // bit when both are set.
                if (Type == ButtonType.AircraftDataDisplay && DisplaySettings.DbFieldFilters.HasFlag(DbFieldFilters.Destination | DbFieldFilters.AircraftData))
                {
                    DisplaySettings.DbFieldFilters &= ~DbFieldFilters.Destination;
                }

                return;
            }

            switch (Type)
            {
                case ButtonType.AsView:
                    DisplaySettings.AltimeterSettingsViewSettings.IsVisible = !DisplaySettings.AltimeterSettingsViewSettings.IsVisible;
                    break;
                case ButtonType.CodeView:
                    DisplaySettings.BeaconCodeViewSettings.IsVisible = !DisplaySettings.BeaconCodeViewSettings.IsVisible;
                    break;
                case ButtonType.WxView:
                    DisplaySettings.WeatherStationReportViewSettings.IsVisible = !DisplaySettings.WeatherStationReportViewSettings.IsVisible;
                    break;
                case ButtonType.CrrView:
                    DisplaySettings.CrrViewSettings.IsVisible = !DisplaySettings.CrrViewSettings.IsVisible;
                    break;
                case ButtonType.CrrFix:
                    DisplaySettings.ShowCrrFix = !DisplaySettings.ShowCrrFix;
                    break;

                case ButtonType.EmergencyCheckList:
                    // Picking the checklist that is already active clears it to None. Picking it
                    // while the other checklist is active replaces that one, so at most one
                    // checklist is active at a time.
                    DisplaySettings.ActiveChecklist = DisplaySettings.ActiveChecklist == ChecklistType.Emergency ? ChecklistType.None : ChecklistType.Emergency;
                    break;
                case ButtonType.PositionReliefCheckList:
                    DisplaySettings.ActiveChecklist = DisplaySettings.ActiveChecklist == ChecklistType.PositionRelief ? ChecklistType.None : ChecklistType.PositionRelief;
                    break;

                case ButtonType.MasterToolbarDisplay:
                    DisplaySettings.MasterToolbarVisible = !DisplaySettings.MasterToolbarVisible;
                    break;
                case ButtonType.MasterToolbarRaiseLower:
                    DisplaySettings.RaiseMasterToolbar = !DisplaySettings.RaiseMasterToolbar;
                    break;

                case ButtonType.AltitudeLimitsMenu:
                    // IsExpanded is flipped before the event is published, so the handler sees the
                    // new state.
                    IsExpanded = !IsExpanded;
                    EventBus.Publish(this, AltitudeLimitsMenuRequested.Instance, EventScope);
                    break;
            }
        }

        public override bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence pickPrecedence)
        {
            // Input goes to the menu only when the altitude limits menu has pick precedence and
            // the menu is open; otherwise the base button handles it.
            if (Type == ButtonType.AltitudeLimitsMenu && pickPrecedence == PickPrecedenceManager.PickPrecedence.AltitudeLimitsMenu && IsExpanded)
            {
                return mAltitudeLimitsMenu.HandleMouseDown(e);
            }

            return base.HandleMouseDown(e, pickPrecedence);
        }

        public override bool HandleKeyPress(TextInputEventArgs e)
        {
            // The && chain stops before the menu is touched for other types, where the menu is
            // null. Key presses are otherwise reported as unhandled and never reach the base
            // class.
            return Type == ButtonType.AltitudeLimitsMenu && IsExpanded && mAltitudeLimitsMenu.HandleKeyPress(e);
        }

        public override bool HandleKeyDown(KeyEventArgs e)
        {
            // Key-down events follow the same rule: only an expanded altitude limits menu handles
            // them.
            return Type == ButtonType.AltitudeLimitsMenu && IsExpanded && mAltitudeLimitsMenu.HandleKeyDown(e);
        }

        /// <summary>
        /// Repeated calls do nothing. With disposing set to false, the unregister step is skipped
        /// and only the disposed flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mIsDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (mIsRegisteredWithEventBus)
                {
                    EventBus.Unregister(this);
                }
            }

            mIsDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the runtime from calling a finalizer for this object, since disposal has
            // already run.
            GC.SuppressFinalize(this);
        }
    }
}
