/*
 * Builds the browser display settings dialog from its markup and binds it to the supplied view
 * model.
 */
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;

public partial class BrowserDisplaySettingsDialog : DialogWindow
{
    public BrowserDisplaySettingsDialog(BrowserDisplaySettingsViewModel viewModel)
    {
        InitializeComponent();
        // Assigned after the markup loads, so the markup's bindings read from this view model.
        DataContext = viewModel;
    }
}
