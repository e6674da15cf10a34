using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.WebView.WebViewCore;
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Enums;
using Quamerio.Nas.Crc.Ui.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser;

public partial class BrowserDisplay : UserControl
{
}
