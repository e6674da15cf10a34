/*
 * Dialog window for an ERAM display's settings, bound to the view model passed in.
 */
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

public partial class EramDisplaySettingsDialog : DialogWindow
{
    public EramDisplaySettingsDialog(EramDisplaySettingsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
