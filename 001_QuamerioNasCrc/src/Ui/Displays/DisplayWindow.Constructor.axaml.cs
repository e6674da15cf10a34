/*
 * Builds the display window around a view model, setting it as data context and registering the
 * window as the view model's dialog owner.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class DisplayWindow : Window, IDialogOwner
{
    public DisplayWindow(DisplayWindowViewModel viewModel)
    {
        // Builds the window's controls; named controls stay unset until this runs.
        InitializeComponent();
        DataContext = viewModel;
        viewModel.DialogOwner = this;
    }

    /// <summary>
    /// Reads DataContext on each access, so a later replacement of another type makes this cast
    /// throw.
    /// </summary>
    public DisplayWindowViewModel ViewModel => (DisplayWindowViewModel)DataContext!;
}
