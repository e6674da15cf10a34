using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// Interaction logic for <see cref="ProfileSettingsDialog"/>.
/// </summary>
public partial class ProfileSettingsDialog : DialogWindow
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileSettingsDialog"/> class.
    /// </summary>
    public ProfileSettingsDialog(ProfileSettingsViewModel viewModel)
    {
        // Loads the compiled XAML layout; it must run before any control is touched.
        InitializeComponent();

        DataContext = viewModel;

        // Subscribed only after DataContext is set, so a close always finds the view model.
        Closed += closed;
    }

    private async void closed(object? sender, EventArgs e)
    {
        if (DataContext == null)
        {
            return;
        }

        // DataContext must still be a ProfileSettingsViewModel here; any other type makes the cast
        // throw.
        await ((ProfileSettingsViewModel)DataContext).OnClosed();
    }
}
