using Avalonia.Controls;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class SaveProfileAsDialog : DialogWindow
{
    public SaveProfileAsDialog(SaveProfileAsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;

        // When the dialog is loaded, move the cursor to the end of the text box.
        Loaded += SaveProfileAsDialog_Loaded;
    }

    public void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void SaveProfileAsDialog_Loaded(object? sender, RoutedEventArgs e)
    {
        // Runs on Loaded, after the binding has filled in the current profile name, so typing
        // appends to it. A null text puts the caret at 0.
        ProfileNameTextBox.CaretIndex = ProfileNameTextBox.Text?.Length ?? 0;
    }
}
