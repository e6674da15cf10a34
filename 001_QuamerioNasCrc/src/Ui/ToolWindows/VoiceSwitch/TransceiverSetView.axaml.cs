/*
 * Builds one transceiver set row from its XAML.
 */
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public partial class TransceiverSetView : UserControl
{
    public TransceiverSetView()
    {
        InitializeComponent();
    }
}
