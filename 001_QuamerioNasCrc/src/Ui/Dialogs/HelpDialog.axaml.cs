namespace Quamerio.Nas.Crc.Ui.Dialogs;

/// <summary>
/// Interaction logic for <see cref="HelpDialog"/>.
/// </summary>
public partial class HelpDialog : DialogWindow
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HelpDialog"/> class.
    /// </summary>
    public HelpDialog()
    {
        // Loads the shortcut layout from markup; entries live only there.
        InitializeComponent();
    }
}
