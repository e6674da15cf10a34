/*
 * Lays out nineteen view buttons in two rows over columns 0 to 9, using the default sub level 1.
 * Column 9 has only CrrView, in row 0.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;

public class ViewsMenu : MenuBase
{
    public ViewsMenu(EramDisplayContext displayContext, IButtonFactory buttonFactory)
        : base(displayContext, buttonFactory)
    {
        // Buttons are added column by column, top row first, so the Buttons list and Populate
        // calls follow this order.
        AddButton(ButtonType.AsView, 0, 0);
        AddButton(ButtonType.DepartureView, 1, 0);

        AddButton(ButtonType.AhiView, 0, 1);
        AddButton(ButtonType.FlightEventView, 1, 1);

        AddButton(ButtonType.CfrView, 0, 2);
        AddButton(ButtonType.GroupSupView, 1, 2);

        AddButton(ButtonType.CodeView, 0, 3);
        AddButton(ButtonType.HoldViewView, 1, 3);

        AddButton(ButtonType.CaView, 0, 4);
        AddButton(ButtonType.InboundView, 1, 4);

        AddButton(ButtonType.SavedAdvisoriesView, 0, 5);
        AddButton(ButtonType.MrpView, 1, 5);

        AddButton(ButtonType.MessageHistoryView, 0, 6);
        AddButton(ButtonType.SaaFilterView, 1, 6);

        AddButton(ButtonType.MessageOutView, 0, 7);
        AddButton(ButtonType.DcrdView, 1, 7);

        AddButton(ButtonType.TocSettingsView, 0, 8);
        AddButton(ButtonType.WxView, 1, 8);

        AddButton(ButtonType.CrrView, 0, 9);
    }
}
