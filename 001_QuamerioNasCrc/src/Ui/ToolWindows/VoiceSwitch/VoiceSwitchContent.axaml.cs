/*
 * Hosts the voice switch view model and, once loaded, gives it the containing window as owner for
 * its dialogs.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Serilog;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public partial class VoiceSwitchContent : UserControl
{
    public VoiceSwitchContent(VoiceSwitchViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        Loaded += OnLoaded;
    }

    public void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // This runs on Loaded because the control has a top level only once attached; the cast
        // needs that top level to be a Window implementing IDialogOwner.
        var vm = (VoiceSwitchViewModel)DataContext!;
        vm.SetDialogOwner((IDialogOwner)(Window)TopLevel.GetTopLevel(this)!);
    }
}
