/*
 * Builds a three-button menu stacked in slot 0 at rows 0 to 2: cursor speed, cursor size and,
 * below them, audio volume.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class CursorMenu : MenuBase
{
    public CursorMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        AddButton(ButtonType.CursorSpeed, 0, 0);
        AddButton(ButtonType.CursorSize, 0, 1);
        AddButton(ButtonType.AudioVolume, 0, 2);
    }
}
