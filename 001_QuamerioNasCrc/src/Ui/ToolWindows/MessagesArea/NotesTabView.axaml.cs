/*
 * Code-behind for the notes tab. It puts focus on the command line whenever the data context
 * changes. In the command line, Escape is passed to the view model to clear the input, and a bare
 * Tab publishes focus and hide requests on the event bus.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public partial class NotesTabView : UserControl
{
	/// <summary>
	/// The cast throws if the DataContext is anything other than a NotesTabViewModel.
	/// </summary>
	private NotesTabViewModel ViewModel => (NotesTabViewModel)DataContext!;

	public NotesTabView()
	{
		InitializeComponent();

		DataContextChanged += NotesTabView_DataContextChanged;
	}

	private void NotesTabView_DataContextChanged(object? sender, EventArgs e)
	{
		CommandLine.Focus();
	}

	private void CommandLine_KeyDown(object? sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			ViewModel.HandleClearKey();
			e.Handled = true;
			return;
		}

		// Only a Tab with no modifiers is handled, so Shift+Tab and other combinations are left
		// unhandled.
		if (e.Key == Key.Tab && e.KeyModifiers == KeyModifiers.None)
		{
			EventBus.Publish(this, SelectedDisplayWindowFocusRequested.Instance);

			// The Messages Area is hidden only when the general setting asks for it. Focus is
			// handed to the display window in both cases.
			if (ViewModel.TabKeyClosesMessagesArea)
				EventBus.Publish(this, new ToolWindowHideRequested(ToolWindowType.MessagesArea));

			e.Handled = true;
		}
	}
}
