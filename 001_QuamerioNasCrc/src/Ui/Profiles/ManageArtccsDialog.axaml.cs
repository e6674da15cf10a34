/*
 * Builds its view model through the given factory, passing one callback that enables or disables
 * the whole window and one that closes it.
 */
using System;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class ManageArtccsDialog : DialogWindow
{
    public ManageArtccsDialog(Func<ViewSetter, ViewCloser, ManageArtccsViewModel> createViewModel)
    {
        InitializeComponent();
        DataContext = createViewModel(isEnabled => IsEnabled = isEnabled, Close);
    }
}
