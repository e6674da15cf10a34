/*
 * Builds a two-button menu stacked in slot 0, with PositionReliefCheckList at row 0 and
 * EmergencyCheckList at row 1, and nothing in slot 1.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class CheckListsMenu : MenuBase
{
    public CheckListsMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory) : base(displayContext, buttonFactory)
    {
        AddButton(ButtonType.PositionReliefCheckList, 0, 0);
        AddButton(ButtonType.EmergencyCheckList, 0, 1);
    }
}
