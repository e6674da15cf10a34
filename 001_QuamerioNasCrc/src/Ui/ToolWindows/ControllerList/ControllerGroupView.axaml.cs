/*
 * Code-behind for the controller group view; it only loads the markup.
 */
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

public partial class ControllerGroupView : UserControl
{
    public ControllerGroupView()
    {
        InitializeComponent();
    }
}
