/*
 * Builds a menu from 17 AddButton calls on a two-slot grid, where the first coordinate is 0 or 1
 * and the second is the row. Rows 0 to 7 each hold one button per slot. The layout is fixed at
 * construction because the class adds nothing beyond its constructor.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class DbFieldsMenu : MenuBase
{
    public DbFieldsMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        AddButton(ButtonType.NonRvsmIndicatorDisplay, 0, 0);
        AddButton(ButtonType.NonAdsbIndicatorDisplay, 1, 0);

        AddButton(ButtonType.VriOverride, 0, 1);
        AddButton(ButtonType.NonAdsbBrightness, 1, 1);

        AddButton(ButtonType.BeaconCodeDisplayOverride, 0, 2);
        AddButton(ButtonType.SatCommDisplay, 1, 2);

        AddButton(ButtonType.SpeedDisplayOverride, 0, 3);
        AddButton(ButtonType.TfmRerouteIndicatorDisplay, 1, 3);

        AddButton(ButtonType.DestinationDisplay, 0, 4);
        AddButton(ButtonType.CrrRdbDisplay, 1, 4);

        AddButton(ButtonType.AircraftDataDisplay, 0, 5);
        AddButton(ButtonType.StaRdbDisplay, 1, 5);

        AddButton(ButtonType.FdbLeaderLength, 0, 6);
        AddButton(ButtonType.DelayRdbDisplay, 1, 6);

        AddButton(ButtonType.BcastFlidDisplay, 0, 7);
        AddButton(ButtonType.DelayFormatOverride, 1, 7);

        // Row 8 has only this slot-0 button, so slot 1 is the free position on that row for any
        // addition.
        AddButton(ButtonType.FdbPortalFenceDisplay, 0, 8);
    }
}
