using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Data;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class DisplayWindow : Window, IDialogOwner
{
    public DisplayWindow()
    {
        // Loads the XAML layout; named controls stay unset until this runs.
        InitializeComponent();
    }
}
