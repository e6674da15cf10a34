/*
 * Builds the controller list view from its markup and shows a supplied view model.
 */
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

public partial class ControllerListContent : UserControl
{
    public ControllerListContent(ControllerListViewModel viewModel)
    {
        InitializeComponent();
        // Bindings declared in the markup resolve against this view model.
        DataContext = viewModel;
    }
}
