using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;

/// <summary>
/// Display settings dialog for STARS display instances.
/// </summary>
public partial class StarsDisplaySettingsDialog : DialogWindow
{
    public StarsDisplaySettingsDialog(StarsDisplaySettingsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
