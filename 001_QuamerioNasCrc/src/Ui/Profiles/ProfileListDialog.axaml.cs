/*
 * Shows the profile list and disposes its view model when the window closes. It starts a session
 * for a double-tapped profile and focuses the rename box when it appears.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class ProfileListDialog : Window
{
    public ProfileListDialog(ProfileListViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        Closed += (_, _) => viewModel.Dispose();
    }

    private void ProfileList_DoubleTapped(object? sender, TappedEventArgs e)
    {
        var viewModel = (ProfileListViewModel)DataContext!;
        // Double-taps on a profile being renamed are ignored, so editing a name cannot start a
        // session.
        if (viewModel.SelectedProfile != null && !viewModel.SelectedProfile.InRenameMode)
        {
            viewModel.StartClientSessionCommand.Execute(viewModel.SelectedProfile);
        }
    }

    /// <summary>
    /// The name box takes the keyboard as soon as rename mode shows it.
    /// </summary>
    private void RenameBox_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property == IsVisibleProperty && e.NewValue is true && sender is TextBox box)
        {
            // Posted rather than run at once, so focus and selection happen after the visibility
            // change has been handled.
            Dispatcher.UIThread.Post(() =>
            {
                box.Focus();
                box.SelectAll();
            });
        }
    }
}
