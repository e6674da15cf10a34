/*
 * View model for the notes tab. On construction it shows the notes already stored in the current
 * session profile. Each submitted line is then a built-in command, another dot command sent to the
 * processor, or plain text that becomes a note. The notes list is the profile's own list object,
 * so adding and clearing notes change the profile's settings directly.
 */
using Avalonia.Platform.Storage;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Controls;
using Quamerio.Nas.Crc.Ui.ViewModels;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public class NotesTabViewModel : BaseTabViewModel
{
	private readonly IDotCommandProcessor mDotCommandProcessor;
	private readonly List<string> mNotes;

	public NotesTabViewModel(GeneralSettings generalSettings, IDotCommandProcessor dotCommandProcessor, ISessionManager sessionManager)
		: base(generalSettings)
	{
		mDotCommandProcessor = dotCommandProcessor;
		mNotes = sessionManager.CurrentSession.Profile.MessagesAreaSettings.Notes;
		// Stored notes are only displayed here and are not added to the list again, which avoids
		// duplicates.
		mNotes.ForEach(n => AddText(n, MessageType.Note));

		ProcessCommandLineCommand = new AsyncCommand<string>(ProcessCommandLine);
	}

	public override string HeaderText => "Notes";
	public override bool IsCloseable => true;

	public bool TabKeyClosesMessagesArea => mGeneralSettings.TabKeyClosesMessagesArea;

	public CommandLineViewModel CommandLineViewModel { get; }
		= new CommandLineViewModel();

	public override IAsyncCommand<string> ProcessCommandLineCommand { get; }

	private async Task ProcessCommandLine(string commandLine)
	{
		commandLine = commandLine.Trim();

		// Matching uses the trimmed, lowercased text, so " .X " also closes the tab.
		switch (commandLine.ToLower())
		{
			case ".clear":
				ClearMessages();
				mNotes.Clear();
				return;
			case ".copy":
				CopyMessages();
				return;
			case ".close":
			case ".x":
				EventBus.Publish(this, NotesTabCloseRequested.Instance);
				return;
		}
		
		// Processor output becomes notes. An exception is shown as an error message and is not
		// stored.
		if (commandLine.StartsWith('.'))
		{
			try
			{
				await mDotCommandProcessor.Process(commandLine, result => AddNote(result));
			}
			catch (Exception e)
			{
				AddText(e.Message, MessageType.Error);
			}

			return;
		}

		await AddNote(commandLine);
	}

	public Task AddNote(string text)
	{
		// Escapes typed literally are expanded before storing. For example, a\nb becomes "a",
		// CRLF, "b", and \t becomes four spaces.
		text = text.Replace("\\n", "\r\n");
		text = text.Replace("\\s", " ");
		text = text.Replace("\\t", "    ");

		AddText(text, MessageType.Note);
		mNotes.Add(text);
		return Task.CompletedTask;
	}

	public void HandleClearKey()
	{
		// Only the command-line text is reset; notes stay.
		CommandLine = "";
	}
}
