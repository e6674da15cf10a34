/*
 * View model for a private chat tab with one callsign, which turns command-line text into actions.
 * Input is trimmed, then matched case-insensitively against a few exact dot commands that clear,
 * copy, query the version, or request closing the tab. Any other dot command goes to the
 * dot-command processor, and each result it reports is sent to the callsign as a private message.
 * Plain text goes straight to the callsign as a private message.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Controls;
using Quamerio.Nas.Crc.Settings;
using SendPrivateMessage = Quamerio.Nas.Crc.Commands.SendPrivateMessage;
using RequestControllerInfoCommands = Quamerio.Nas.Crc.Commands.RequestControllerInfo;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public class ChatTabViewModel : BaseTabViewModel
{
	public string Callsign { get; }
	private readonly ICommandBus mCommandBus;
	private readonly IDotCommandProcessor mDotCommandProcessor;

	public ChatTabViewModel(
		string callsign,
		GeneralSettings generalSettings,
		ICommandBus commandBus,
		IDotCommandProcessor dotCommandProcessor
	) : base(generalSettings)
	{
		Callsign = callsign;
		mCommandBus = commandBus;
		mDotCommandProcessor = dotCommandProcessor;
		ProcessCommandLineCommand = new AsyncCommand<string>(commandLine => ProcessCommandLine(commandLine));
	}

	public override string HeaderText => Callsign;

	public override bool IsCloseable => true;

	public bool TabKeyClosesMessagesArea => mGeneralSettings.TabKeyClosesMessagesArea;

	public CommandLineViewModel CommandLineViewModel { get; } = new();

	public override IAsyncCommand<string> ProcessCommandLineCommand { get; }

	private async Task ProcessCommandLine(string commandLine)
	{
		commandLine = commandLine.Trim();

		// Matching uses whole strings, so ".CLEAR" clears but ".clear now" falls through to the
		// generic dot-command path.
		switch (commandLine.ToLower())
		{
			case ".clear":
				ClearMessages();
				return;

			case ".copy":
				CopyMessages();
				return;

			case ".ver":
				// The callsign is appended, so ".ver" here always targets this chat partner.
				await mDotCommandProcessor.Process($".ver {Callsign}");
				return;

			case ".close":
			case ".x":
				EventBus.Publish(this, new ChatTabCloseRequested(Callsign));
				return;
		}

		if (commandLine.StartsWith('.'))
		{
			try
			{
				// Errors from these commands appear in the tab as error text. Failures when
				// sending plain text below are not caught here.
				await mDotCommandProcessor.Process(commandLine, (string result) => mCommandBus.Handle(new SendPrivateMessage.Command(Callsign, result)));
			}
			catch (Exception ex)
			{
				AddText(ex.Message, MessageType.Error);
			}

			return;
		}

		await mCommandBus.Handle(new SendPrivateMessage.Command(Callsign, commandLine));
	}

	public void HandleClearKey()
	{
		// Called by the view on Escape and empties only the input, not the message history.
		CommandLine = "";
	}

	/// <summary>
	/// Being async void, callers cannot await the request or observe its exceptions.
	/// </summary>
	public async void RequestControllerInfo()
	{
		await mCommandBus.Handle(new RequestControllerInfoCommands.Command(Callsign));
	}
}
