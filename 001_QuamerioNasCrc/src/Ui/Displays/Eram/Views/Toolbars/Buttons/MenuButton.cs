/*
 * A toolbar button that opens and closes a submenu and lays out the submenu's buttons beside it.
 * The constructor gets the menu for the button type from the menu factory and arranges its buttons
 * into one column per Column value, ordered by Row. For the geomap menu, it also subscribes to
 * ActiveGeoMapChanged so the label follows the active geomap. A pick toggles IsExpanded, and
 * Populate then restyles the button, sets the expansion's outline and z-order, and populates the
 * open menu. GetChildren exposes the open menu's buttons recursively, and Dispose releases the
 * menu and the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

public class MenuButton : ButtonBase, IDisposable
{
    /// <summary>
    /// The gap between columns and between buttons within a column; ToggleExpanded also uses it in
    /// the second-row margin.
    /// </summary>
    private const int BUTTON_SPACING = 2;

    /// <summary>
    /// Set only for the geomap menu, so Dispose unregisters only when the constructor registered.
    /// </summary>
    private readonly bool mIsRegisteredWithEventBus;
    private readonly MenuBase? mMenu;
    /// <summary>
    /// True for a button on the second toolbar row; ToggleExpanded shifts the expansion of such
    /// buttons when their menu has more than one row.
    /// </summary>
    private readonly bool mIsSecondRow;

    private bool mIsDisposed;

    protected override Action<bool> PickAction => _ => ToggleExpanded();

    public MenuButton(ButtonType type, int subLevel, bool isSecondRow, TearoffBase tearoff, IStyleManager styles, IMenuFactory menuFactory, EramDisplayContext displayContext)
        : base(type, subLevel, tearoff, styles.MenuButtonPickAreaInactive, styles.MenuButtonPickAreaBorder, styles, displayContext)
    {
        mIsSecondRow = isSecondRow;
        mMenu = type switch
        {
            ButtonType.ViewsMenu => menuFactory.CreateMenu<ViewsMenu>(),
            ButtonType.AtcToolsMenu => menuFactory.CreateMenu<AtcToolsMenu>(),
            ButtonType.WeatherMenu => menuFactory.CreateMenu<WeatherMenu>(),
            ButtonType.CheckListsMenu => menuFactory.CreateMenu<CheckListsMenu>(),
            ButtonType.GeomapMenu => menuFactory.CreateMenu<GeomapMenu>(),
            ButtonType.CursorMenu => menuFactory.CreateMenu<CursorMenu>(),
            ButtonType.BrightnessMenu => menuFactory.CreateMenu<BrightnessMenu>(),
            ButtonType.MapBrightnessMenu => menuFactory.CreateMenu<MapBrightnessMenu>(),
            ButtonType.RadarFilterMenu => menuFactory.CreateMenu<RadarFilterMenu>(),
            ButtonType.FontSizeMenu => menuFactory.CreateMenu<FontSizeMenu>(),
            ButtonType.DbFieldsMenu => menuFactory.CreateMenu<DbFieldsMenu>(),
            ButtonType.ToolbarControlMenu => menuFactory.CreateMenu<ToolbarControlMenu>(),
            _ => null,
        };

        // Types with no menu skip layout and registration; for them, ToggleExpanded and the menu
        // part of Populate do nothing.
        if (mMenu is null)
        {
            return;
        }

        mExpansionRoot.Gap = BUTTON_SPACING;
        mExpansionRoot.Style = styles.ButtonControlPickAreaIneligibleCopyIneligibleMove;

        foreach (var column in mMenu.Buttons.GroupBy(b => b.Column).Select(group => group.OrderBy(b => b.Row)))
        {
            var layout = new Column
            {
                Gap = BUTTON_SPACING,
            };
            // A column with no row-0 button is aligned to the bottom, so a column that holds only
            // row 1 lines up with row 1 of its taller neighbours.
            if (!column.Any(b => b.Row == 0))
            {
                layout.VerticalAlignment = VerticalAlignment.Bottom;
            }
            layout.Children.AddRange(column.Select(b => b.Button.Root));
            mExpansionRoot.Children.Add(layout);
        }
        if (Type == ButtonType.GeomapMenu)
        {
            LoadGeoMap();
            EventBus.Register(this, mDisplayContext.EventScope);
            mIsRegisteredWithEventBus = true;
        }
    }

    public void HandleEvent(ActiveGeoMapChanged _)
    {
        LoadGeoMap();
    }

    private void LoadGeoMap()
    {
        if (DisplaySettings.ActiveGeoMap == null || !mDisplayContext.Facility.EramConfiguration.GeoMaps.Exists(m => m.Name == DisplaySettings.ActiveGeoMap))
        {
            DisplaySettings.ActiveGeoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.FirstOrDefault()?.Name;
        }

        var geoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.Find(m => m.Name == DisplaySettings.ActiveGeoMap);

        PopulateLabel(geoMap?.LabelLine1 ?? "", geoMap?.LabelLine2 ?? "");
    }

    private void ToggleExpanded()
    {
        if (mMenu is null)
        {
            return;
        }

        IsExpanded = !IsExpanded;
        if (Tearoff is not null)
        {
            if (IsExpanded)
            {
                // Opening puts this tearoff's id at the front of TearoffButtonsMenuOrder, and
                // closing removes it, so the most recently opened tearoff menu comes first.
                DisplaySettings.TearoffButtonsMenuOrder.Insert(0, Tearoff.Id);
            }
            else
            {
                DisplaySettings.TearoffButtonsMenuOrder.Remove(Tearoff.Id);
            }
        }

        if (IsExpanded && mIsSecondRow)
        {
            // Only menus with buttons below row 0 are shifted; the left margin is the spacing
            // minus half the toolbar height, in integer division, so a toolbar height of 40 gives
            // 2 - 20 = -18.
            if (mMenu.Buttons.Exists(b => b.Row > 0))
            {
                mExpansionAnchor.Margin = new Margin((BUTTON_SPACING - mDisplayContext.ToolbarHeight / 2), 0, 0, 0);
            }
        }
    }

    public override void Populate()
    {
        base.Populate();

        if (mMenu is null)
        {
            return;
        }

        if (IsExpanded)
        {
            mPickArea.Style = mStyles.MenuButtonPickAreaActive;
            // If a nested menu button is also open, this level drops its outline, so only the
            // innermost open menu is outlined.
            if (mMenu.AllButtons.OfType<MenuButton>().Any(b => b.IsExpanded))
            {
                mExpansionRoot.Border.Style = null;
            }
            else
            {
                mExpansionRoot.Border.Style = mStyles.ButtonExpansionOutline;
            }

            if (Tearoff is not null)
            {
                if (Type == ButtonType.ToolbarControlMenu)
                {
                    // The anchor's z-index is relative to its tearoff: the precedence of the
                    // menu's buttons minus that of the owning control, looked up by tearoff id for
                    // ordinary tearoffs.
                    mExpansionAnchor.ZIndex = DisplayPrecedenceManager.DisplayPrecedence.ToolbarControlMenuButtons.GetZIndex(DisplaySettings, null) - DisplayPrecedenceManager.DisplayPrecedence.ToolbarControlButton.GetZIndex(DisplaySettings, null);
                }
                else
                {
                    mExpansionAnchor.ZIndex = DisplayPrecedenceManager.DisplayPrecedence.TearOffButtonsChildMenuButtons.GetZIndex(DisplaySettings, Tearoff.Id) - DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons.GetZIndex(DisplaySettings, Tearoff.Id);
                }
            }
            // The menu is populated only while it is open; a closed menu only resets the button's
            // pick-area style.
            mMenu.Populate();
        }
        else
        {
            mPickArea.Style = mStyles.MenuButtonPickAreaInactive;
        }
    }

    public override IEnumerable<ButtonBase> GetChildren()
    {
        if (mMenu is null || !IsExpanded)
        {
            return base.GetChildren();
        }
        // While the menu is open, returns each menu button followed by that button's own
        // descendants, so nested open menus appear depth-first.
        return mMenu.AllButtons.SelectMany(b => new[] { b }.Concat(b.GetChildren()));
    }

    /// <summary>
    /// Runs only once; with disposing set, it disposes the menu and unregisters from the event bus
    /// if the constructor registered.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            mMenu?.Dispose();
            if (mIsRegisteredWithEventBus)
            {
                EventBus.Unregister(this);
            }
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
