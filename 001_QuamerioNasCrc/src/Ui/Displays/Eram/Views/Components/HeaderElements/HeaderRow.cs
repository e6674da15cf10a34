/*
 * A row pulled back by one border width on one side and raised slightly in z order.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;

public class HeaderRow : Row
{
    private const int BORDER_WIDTH = 1;

    public HeaderRow()
    {
        Margin = new Margin(0, 0, -BORDER_WIDTH, 0);
        ZIndex = .0001;
    }
}
