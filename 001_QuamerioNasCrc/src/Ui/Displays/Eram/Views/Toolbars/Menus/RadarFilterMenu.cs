/*
 * Lays out the nine radar filter buttons in two rows across five columns. The lone NonModeCFilter
 * button fills column 4 of row 0.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class RadarFilterMenu : MenuBase
{
    public RadarFilterMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        // Each column pairs a row 0 button over a row 1 button, added in that order.
        AddButton(ButtonType.AllLdbsFilter, 0, 0);
        AddButton(ButtonType.SelectBeaconTargetFilter, 1, 0);

        AddButton(ButtonType.PairedLdbsFilter, 0, 1);
        AddButton(ButtonType.PermanentEchoFilter, 1, 1);

        AddButton(ButtonType.UnpairedLdbsFilter, 0, 2);
        AddButton(ButtonType.EcmStrobeLinesFilter, 1, 2);

        AddButton(ButtonType.PrimaryTargetFilter, 0, 3);
        AddButton(ButtonType.HistoryFilter, 1, 3);

        AddButton(ButtonType.NonModeCFilter, 0, 4);
    }
}
