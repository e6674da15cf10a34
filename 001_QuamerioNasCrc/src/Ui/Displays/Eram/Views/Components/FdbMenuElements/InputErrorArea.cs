/*
 * Builds a bordered menu row showing a centered INVALID message in the input error style; it
 * starts collapsed, so its Visibility must be changed elsewhere for it to appear.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.FdbMenuElements;

public class InputErrorArea : Row
{
    private const int BORDER_WIDTH = 1;

    public InputErrorArea(IStyleManager styles)
    {
        Visibility = Visibility.Collapsed;
        WidthGrow = 1;
        Margin = new Margin(-1, 0, 0, 0);
        Border = new Border(BORDER_WIDTH, styles.FdbMenuOutlines);

        var text = new Text("INVALID", styles.FdbMenuInputError)
        {
            WidthGrow = 1, HorizontalAlignment = HorizontalAlignment.Center
        };
        Children.Add(text);
    }
}
