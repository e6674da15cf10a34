using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.Profiles;

public partial class ProfileListDialog : Window
{
    public ProfileListDialog()
    {
        InitializeComponent();
    }
}
