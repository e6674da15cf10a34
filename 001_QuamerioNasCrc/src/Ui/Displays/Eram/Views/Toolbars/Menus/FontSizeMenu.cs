/*
 * Builds a menu of seven font-size buttons on a two-slot grid. Rows 0 to 2 each pair a slot-0 and
 * a slot-1 button, and row 3 holds ToolbarFontSize alone in slot 0.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class FontSizeMenu : MenuBase
{
    public FontSizeMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory) : base(displayContext, buttonFactory)
    {
        AddButton(ButtonType.Fdb4thLineFontSize, 0, 0);
        AddButton(ButtonType.RdbFontSize, 1, 0);

        AddButton(ButtonType.FdbFontSize, 0, 1);
        AddButton(ButtonType.LdbFontSize, 1, 1);

        AddButton(ButtonType.FdbPortalFontSize, 0, 2);
        AddButton(ButtonType.OutageFontSize, 1, 2);

        AddButton(ButtonType.ToolbarFontSize, 0, 3);
    }
}
