using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

/// <summary>
/// A section heading in the help dialog.
/// </summary>
public class HelpHeader : TextBlock
{
    public HelpHeader()
    {
        FontWeight = FontWeight.Bold;
        Margin = new Thickness(0, 15, 0, 5);
    }
}
