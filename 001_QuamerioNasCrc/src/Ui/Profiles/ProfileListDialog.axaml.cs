using Avalonia.Controls;
using Avalonia.Input;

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
        if (viewModel.SelectedProfile != null && !viewModel.SelectedProfile.InRenameMode)
        {
            viewModel.StartClientSessionCommand.Execute(viewModel.SelectedProfile);
        }
    }
}
