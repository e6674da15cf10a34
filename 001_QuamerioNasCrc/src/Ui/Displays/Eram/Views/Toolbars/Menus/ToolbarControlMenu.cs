/*
 * Arranges five Display buttons over their matching RaiseLower buttons in columns 0 to 4. Sub
 * level 0 places these buttons at the top level, below the default of 1.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class ToolbarControlMenu : MenuBase
{
    protected override int SubLevel => 0;

    public ToolbarControlMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        // Row 0 holds each toolbar's display button and row 1 its raise/lower button, so the
        // Buttons list alternates between them.
        AddButton(ButtonType.MasterToolbarDisplay, 0, 0);
        AddButton(ButtonType.MasterToolbarRaiseLower, 1, 0);

        AddButton(ButtonType.McaToolbarDisplay, 0, 1);
        AddButton(ButtonType.McaToolbarRaiseLower, 1, 1);

        AddButton(ButtonType.HorizontalToolbarDisplay, 0, 2);
        AddButton(ButtonType.HorizontalToolbarRaiseLower, 1, 2);

        AddButton(ButtonType.LeftVerticalToolbarDisplay, 0, 3);
        AddButton(ButtonType.LeftVerticalToolbarRaiseLower, 1, 3);

        AddButton(ButtonType.RightVerticalToolbarDisplay, 0, 4);
        AddButton(ButtonType.RightVerticalToolbarRaiseLower, 1, 4);
    }
}
