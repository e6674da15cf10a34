/*
 * Dialog bound to the given view model that focuses its position list on open and closes from a
 * click handler.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Ui.Controls;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public partial class ChangeActivePositionDialog : DialogWindow
{
    public ChangeActivePositionDialog(ChangeActivePositionViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;

        // PositionList is only created by InitializeComponent, so focusing it must come after.
        PositionList.Focus();
    }

    public void Cancel_Click(object sender, RoutedEventArgs e) => Close();
}
