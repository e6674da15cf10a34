/*
 * Builds a menu from 28 AddButton calls on a grid. The first coordinate is 0 or 1 and the second
 * runs from 0 to 14. The constructor is the whole class, so the layout is fixed once the menu is
 * created.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class BrightnessMenu : MenuBase
{
    public BrightnessMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        // Rows 0 to 12 are filled in both slots, so a new button needs a free (slot, row) pair;
        // slot 0 is free only from row 13 onward.
        AddButton(ButtonType.MapBrightnessMenu, 0, 0);
        AddButton(ButtonType.BacklightBrightness, 1, 0);

        AddButton(ButtonType.CpdlcBrightnessMenu, 0, 1);
        AddButton(ButtonType.ButtonBrightness, 1, 1);

        AddButton(ButtonType.BackgroundBrightness, 0, 2);
        AddButton(ButtonType.BorderBrightness, 1, 2);

        AddButton(ButtonType.CursorBrightness, 0, 3);
        AddButton(ButtonType.ToolbarBrightness, 1, 3);

        AddButton(ButtonType.TextBrightness, 0, 4);
        AddButton(ButtonType.ToolbarBorderBrightness, 1, 4);

        AddButton(ButtonType.PairedTargetBrightness, 0, 5);
        AddButton(ButtonType.SdBorderBrightness, 1, 5);

        AddButton(ButtonType.UnpairedTargetBrightness, 0, 6);
        AddButton(ButtonType.FdbBrightness, 1, 6);

        AddButton(ButtonType.PairedTargetHistoryBrightness, 0, 7);
        AddButton(ButtonType.FdbPortalBrightness, 1, 7);

        AddButton(ButtonType.UnpairedTargetHistoryBrightness, 0, 8);
        AddButton(ButtonType.SatCommBrightness, 1, 8);

        AddButton(ButtonType.LdbBrightness, 0, 9);
        AddButton(ButtonType.FdbOnFrequencyBrightness, 1, 9);
        AddButton(ButtonType.SelectLdbBrightness, 0, 10);
        AddButton(ButtonType.FdbLine4Brightness, 1, 10);

        AddButton(ButtonType.WeatherBrightness, 0, 11);
        AddButton(ButtonType.DwellBrightness, 1, 11);

        AddButton(ButtonType.NexradBrightness, 0, 12);
        AddButton(ButtonType.FdbPortalFenceBrightness, 1, 12);

        // Slot 0 stops at row 12, so these last two buttons extend slot 1 alone to rows 13 and 14,
        // leaving slot 0 empty there.
        AddButton(ButtonType.FelIndicatorBrightness, 1, 13);
        AddButton(ButtonType.OutageBrightness, 1, 14);
    }
}
