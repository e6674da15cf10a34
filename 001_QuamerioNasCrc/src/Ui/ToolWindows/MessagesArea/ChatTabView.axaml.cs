/*
 * Code-behind for one chat tab that keeps keyboard focus on the command line and keeps the message
 * list scrolled to the newest entry. Focus goes to the command line on load, on every data context
 * change, and when a focus request arrives for this tab's callsign. While loaded, the view is
 * registered with the EventBus. Escape clears input through the view model, and plain Tab hands
 * focus elsewhere through the EventBus.
 */
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Controls;
using EventBus = Quamerio.Nas.Crc.Events.EventBus;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public partial class ChatTabView : UserControl
{
	/// <summary>
	/// A direct cast, so the key handlers assume the DataContext is a ChatTabViewModel, unlike
	/// HandleEvent, which checks.
	/// </summary>
	private ChatTabViewModel ViewModel => (ChatTabViewModel)DataContext;

	public ChatTabView()
	{
		InitializeComponent();
		Loaded += ChatTabView_Loaded;
		Unloaded += ChatTabView_Unloaded;
		DataContextChanged += ChatTabView_DataContextChanged;
	}

	public void HandleEvent(ChatTabFocusRequested evt)
	{
		if (DataContext is not ChatTabViewModel vm)
			return;

		// Only the tab whose callsign matches takes focus.
		if (evt.Callsign != vm.Callsign)
			return;

		CommandLine.Focus();
	}

	private void ChatTabView_Loaded(object? sender, RoutedEventArgs e)
	{
		((ObservableCollection<Inline>)MessagesBody.ItemsSource).CollectionChanged += MessageAdded;
		EventBus.Register(this);
		CommandLine.Focus();
	}

	private void ChatTabView_Unloaded(object? sender, RoutedEventArgs e)
	{
		EventBus.Unregister(this);
	}

	private void ChatTabView_DataContextChanged(object? sender, EventArgs e)
	{
		CommandLine.Focus();
	}

	private void CommandLine_KeyDown(object? sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			ViewModel.HandleClearKey();
			e.Handled = true;
		}
		else if (e.Key == Key.Tab && e.KeyModifiers == KeyModifiers.None)
		{
			EventBus.Publish(this, SelectedDisplayWindowFocusRequested.Instance);

			if (ViewModel.TabKeyClosesMessagesArea)
				EventBus.Publish(this, new ToolWindowHideRequested(ToolWindowType.MessagesArea));

			// Marking the Tab key handled stops Avalonia's default focus traversal from running
			// after the publishes.
			e.Handled = true;
		}
	}

	protected void MessageAdded(object? sender, EventArgs e)
	{
		// Follows new messages only when the view was already at the bottom, so scrolling back to
		// read older lines is not interrupted.
		if (MessagesScroll.Offset == MessagesScroll.ScrollBarMaximum)
			MessagesScroll.ScrollToEnd();
	}
}
