/*
 * Shows a dialog window whose state and outcome live in the view model passed to it. The
 * constructor binds that view model, focuses a starting button chosen by dialog type, and sizes
 * the window to its content. Each button handler stores its result on the view model and then
 * closes, so callers read the answer from the view model.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.Controls;

public partial class CrcMessageBox : Window
{
    private readonly CrcMessageBoxViewModel mViewModel;

    public CrcMessageBox(CrcMessageBoxViewModel viewModel)
    {
        this.InitializeComponent();


        DataContext = viewModel;
        mViewModel = viewModel;

        // For Confirm, DefaultYes picks Yes or No; any other type leaves focus unchanged.
        switch (mViewModel.Type)
        {
            case CrcMessageBoxType.Message:
            case CrcMessageBoxType.Error:
                OkButton.Focus();
                break;
            case CrcMessageBoxType.Confirm:
                (mViewModel.DefaultYes ? YesButton : NoButton).Focus();
                break;
        }

        SizeToContent = SizeToContent.WidthAndHeight;
    }

    /// <summary>
    /// The result is set before Close so it is already stored when the window closes.
    /// </summary>
    private void YesButton_Click(object? sender, RoutedEventArgs e)
    {
        mViewModel.Result = CrcMessageBoxResult.Yes;
        Close();
    }

    private void NoButton_Click(object? sender, RoutedEventArgs e)
    {
        mViewModel.Result = CrcMessageBoxResult.No;
        Close();
    }

    private void OkButton_Click(object? sender, RoutedEventArgs e)
    {
        mViewModel.Result = CrcMessageBoxResult.Ok;
        Close();
    }

    private void CancelButton_Click(object? sender, RoutedEventArgs e)
    {
        mViewModel.Result = CrcMessageBoxResult.Cancel;
        Close();
    }
}
