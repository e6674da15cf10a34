/*
 * Shows a dialog bound to a ConnectViewModel and gives the view model the window's Close method,
 * so either the view model or the cancel button can dismiss it.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public partial class ConnectDialog : DialogWindow
{
    public ConnectDialog(ConnectViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        // Any later call to CloseView from the view model closes this window.
        viewModel.CloseView = Close;
        PositionList.Focus(NavigationMethod.Unspecified);
    }

    public void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
