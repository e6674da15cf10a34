/*
 * Lays out three buttons through AddButton: CrrFix and WeatherMenu at (0, 0) and (0, 2), with
 * SpeedAdvisory alone at (1, 1).
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class AtcToolsMenu : MenuBase
{
    public AtcToolsMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory) : base(displayContext, buttonFactory)
    {
        AddButton(ButtonType.CrrFix, 0, 0);
        AddButton(ButtonType.SpeedAdvisory, 1, 1);
        AddButton(ButtonType.WeatherMenu, 0, 2);
    }
}
