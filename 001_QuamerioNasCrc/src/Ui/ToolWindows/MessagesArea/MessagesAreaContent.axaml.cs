/*
 * Builds the messages area control from its XAML and shows the given view model through its
 * bindings.
 */
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public partial class MessagesAreaContent : UserControl
{
    public MessagesAreaContent(MessagesAreaViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
