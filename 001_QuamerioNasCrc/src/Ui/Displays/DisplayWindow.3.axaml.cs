using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class DisplayWindow : Window, IDialogOwner
{
}
