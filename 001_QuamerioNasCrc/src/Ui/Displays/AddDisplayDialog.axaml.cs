/*
 * Shows a dialog bound to the given view model, and its cancel button simply closes the window.
 */
using Avalonia.Interactivity;
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class AddDisplayDialog : DialogWindow
{
    public AddDisplayDialog(AddDisplayViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        // Hands the window's Close method to the view model so it can dismiss the dialog itself.
        viewModel.CloseView = Close;
    }

    public void Cancel_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
