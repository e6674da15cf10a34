using Avalonia.Controls;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// Display settings dialog for SAID (Saab) display instances.
/// </summary>
public partial class SaabSaidDisplaySettingsDialog : DialogWindow
{
    /// <summary>
    /// Initializes the SAID display settings dialog.
    /// </summary>
    public SaabSaidDisplaySettingsDialog(SaabSaidDisplaySettingsViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent so the bindings in the XAML, including the font
        // size choices 1 to 6, resolve against this view model.
        DataContext = viewModel;
    }
}
