using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser;

public partial class BrowserDisplay : UserControl
{
}
