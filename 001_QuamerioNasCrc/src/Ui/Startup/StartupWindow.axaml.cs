/*
 * Startup window that takes its view model as DataContext and disposes that view model when it
 * closes, provided the DataContext is still a StartupWindowViewModel.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Threading;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.Ui.Startup;

public partial class StartupWindow : Window
{
    public StartupWindow(StartupWindowViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
    }

    protected override void OnClosed(EventArgs e)
    {
        if (DataContext is StartupWindowViewModel viewModel)
        {
            viewModel.Dispose();
        }

        base.OnClosed(e);
    }
}
