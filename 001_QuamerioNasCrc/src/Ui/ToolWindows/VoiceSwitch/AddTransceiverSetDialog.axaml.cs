/*
 * Hosts the add-transceiver-set picker; the Cancel button closes it with nothing added.
 */
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public partial class AddTransceiverSetDialog : DialogWindow
{
    public AddTransceiverSetDialog(AddTransceiverSetViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    /// <summary>
    /// Wired to the Cancel button in XAML; closing here skips the view model's Add.
    /// </summary>
    public void Cancel_Click(object sender, RoutedEventArgs e) => Close();
}
