/*
 * Builds the top-level menu of 17 buttons, most of whose types are named after other menus. On its
 * two-slot grid, rows 0 to 7 are full and row 8 holds VectorLength alone in slot 0.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class MasterMenu : MenuBase
{
    /// <summary>
    /// The other menus defined alongside this one do not override SubLevel, so they keep the
    /// MenuBase value while this menu reports 0.
    /// </summary>
    protected override int SubLevel => 0;

    public MasterMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        AddButton(ButtonType.AnnotationMenu, 0, 0);
        AddButton(ButtonType.ViewsMenu, 1, 0);

        AddButton(ButtonType.AtcToolsMenu, 0, 1);
        AddButton(ButtonType.CheckListsMenu, 1, 1);

        AddButton(ButtonType.SdSettingMenu, 0, 2);
        AddButton(ButtonType.CategoryMenus, 1, 2);

        AddButton(ButtonType.RangeView, 0, 3);
        AddButton(ButtonType.GeomapMenu, 1, 3);

        AddButton(ButtonType.CursorMenu, 0, 4);
        AddButton(ButtonType.AltitudeLimitsMenu, 1, 4);

        AddButton(ButtonType.BrightnessMenu, 0, 5);
        AddButton(ButtonType.RadarFilterMenu, 1, 5);

        AddButton(ButtonType.FontSizeMenu, 0, 6);
        AddButton(ButtonType.PrefsetMenu, 1, 6);

        AddButton(ButtonType.DbFieldsMenu, 0, 7);
        AddButton(ButtonType.DeleteTearoff, 1, 7);

        AddButton(ButtonType.VectorLength, 0, 8);
    }
}
