/*
 * Builds a dialog window from its markup and binds it to the given settings view model.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

public partial class AsdexDisplaySettingsDialog : DialogWindow
{
    public AsdexDisplaySettingsDialog(AsdexDisplaySettingsViewModel viewModel)
    {
        InitializeComponent();
        // Bindings declared in the markup resolve against this view model.
        DataContext = viewModel;
    }
}
