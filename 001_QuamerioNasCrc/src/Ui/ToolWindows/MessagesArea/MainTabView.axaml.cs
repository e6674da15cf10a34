/*
 * Code-behind for the messages-area tab. It intercepts keys typed in the command-line box, keeps
 * the message list pinned to the bottom as messages arrive, and fills the command line from bus
 * events. It registers with the event bus on load and unregisters on unload. Clear and
 * aircraft-select actions are passed to the view model taken from DataContext.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public partial class MainTabView : UserControl
{
    /// <summary>
    /// Throws at use if DataContext is not a MainTabViewModel.
    /// </summary>
    private MainTabViewModel ViewModel => (MainTabViewModel)DataContext!;

    public MainTabView()
    {
        InitializeComponent();
        Loaded += MainTabView_Loaded;
        Unloaded += MainTabView_Unloaded;
        // Tunnel routing lets this handler see keys such as Tab and Escape before the TextBox acts
        // on them.
        CommandLine.AddHandler(KeyDownEvent, CommandLine_PreviewKeyDown, RoutingStrategies.Tunnel);
    }

    private void OnFocus(object sender, RoutedEventArgs e)
    {
        CommandLine.Focus();
    }

    public void HandleEvent(SetMessagesAreaCommandLineRequested evt)
    {
        CommandLine.Text = evt.Text;
        // Puts the caret after the inserted text so typing continues from there.
        CommandLine.CaretIndex = CommandLine.Text.Length;
        CommandLine.Focus();
    }

    private void MainTabView_Loaded(object? sender, RoutedEventArgs e)
    {
        EventBus.Register(this);
        ((ObservableCollection<Inline>)MessagesBody.ItemsSource!).CollectionChanged += MessageAdded;

        CommandLine.Focus();
    }

    private void MainTabView_Unloaded(object? sender, RoutedEventArgs e)
    {
        EventBus.Unregister(this);
    }

    private async void CommandLine_PreviewKeyDown(object? sender, KeyEventArgs e)
    {
        // silently handle some keys and prevent the textbox from eating them

        // handle the clear key
        if (e.Key == Key.Escape)
        {
            ViewModel.HandleClearKey();
            e.Handled = true;
            return;
        }

        // handle the aircraft select key
        if (e.PhysicalKey == ViewModel.AircraftSelectKey)
        {
            // When Tab is the select key, only an unmodified Tab triggers it. Shift+Tab then falls
            // through unhandled, since the branch below also requires no modifiers.
            if (ViewModel.AircraftSelectKey != PhysicalKey.Tab || e.KeyModifiers == KeyModifiers.None)
            {
                await ViewModel.HandleAircraftSelectKey();
                e.Handled = true;
                return;
            }
        }

        // silently refocus the display window and optionally hide the messages area
        if (e.Key == Key.Tab && e.KeyModifiers == KeyModifiers.None)
        {
            // Runs only when the select key is not Tab, because an unmodified Tab select key
            // already returned above.
            EventBus.Publish(this, SelectedDisplayWindowFocusRequested.Instance);
            if (ViewModel.TabKeyClosesMessagesArea)
            {
                EventBus.Publish(this, new ToolWindowHideRequested(ToolWindowType.MessagesArea));
            }
            e.Handled = true;
        }
    }

    protected void MessageAdded(object? sender, EventArgs e)
    {
        // Scrolls only when the view is already at the bottom, so a reader who scrolled up keeps
        // their position.
        if (MessagesScroll.Offset == MessagesScroll.ScrollBarMaximum)
        {
            MessagesScroll.ScrollToEnd();
        }
    }
}
