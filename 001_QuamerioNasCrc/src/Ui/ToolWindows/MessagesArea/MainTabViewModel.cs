/*
 * Handles the main tab's command line. The .clear and .copy commands act on the tab itself, other
 * dot commands go to the processor with failures shown as error lines, and the rest is sent
 * through the command bus. The tab registers on the event bus when it is built, which keeps the
 * prompt in step with the session's selected aircraft, and unregisters on Dispose.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Controls;
using SendRadioMessage = Quamerio.Nas.Crc.Commands.SendRadioMessage;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

/// <summary>
/// The main tab: dot commands go to the dot command processor and other text goes out as a radio
/// message to the selected aircraft, whose id the prompt shows.
/// </summary>
public class MainTabViewModel : BaseTabViewModel, IDisposable
{
    private readonly IDotCommandProcessor mDotCommandProcessor;
    private readonly ICommandBus mCommandBus;
    private readonly ISessionManager mSessionManager;

    public MainTabViewModel(GeneralSettings generalSettings, IDotCommandProcessor dotCommandProcessor, ICommandBus commandBus,
        ISessionManager sessionManager) : base(generalSettings)
    {
        mDotCommandProcessor = dotCommandProcessor;
        mCommandBus = commandBus;
        mSessionManager = sessionManager;
        ProcessCommandLineCommand = new AsyncCommand<string>(ProcessCommandLine);
        EventBus.Register(this);
    }

    public override string HeaderText => "Main";
    public override IAsyncCommand<string> ProcessCommandLineCommand { get; }
    public IAsyncCommand<string> SubmitCommand => ProcessCommandLineCommand;
    public CommandLineViewModel CommandLineViewModel { get; } = new();
    public PhysicalKey AircraftSelectKey => mGeneralSettings.AircraftSelectKey;
    public bool TabKeyClosesMessagesArea => mGeneralSettings.TabKeyClosesMessagesArea;
    /// <summary>
    /// Empty when no session is started or no aircraft is selected.
    /// </summary>
    public string Prompt => mSessionManager.IsSessionStarted ? mSessionManager.CurrentSession.SelectedAircraftId ?? "" : "";

    public string CommandLineText
    {
        get => CommandLine;
        set
        {
            // CommandLine already notifies under its own name. This adds a notification under
            // CommandLineText so bindings to either name update, even when the value is unchanged.
            CommandLine = value;
            OnPropertyChanged();
        }
    }

    public void HandleEvent(SelectedAircraftIdChanged _) => OnPropertyChanged(nameof(Prompt));

    public void HandleClearKey() => CommandLineText = "";

    /// <summary>
    /// Selects the aircraft typed on the command line, or clears the selection when it is empty.
    /// </summary>
    public Task HandleAircraftSelectKey()
    {
        // Example: ' abc12 ' selects ABC12, while blank input clears the selection. The command
        // line is emptied either way.
        var aircraftId = CommandLineText.Trim().ToUpperInvariant();
        mSessionManager.CurrentSession.SelectedAircraftId = aircraftId == "" ? null : aircraftId;
        CommandLineText = "";
        return Task.CompletedTask;
    }

    private async Task ProcessCommandLine(string commandLine)
    {
        commandLine = commandLine.Trim();
        // Matching ignores case, so '.CLEAR' also clears. The trimmed text keeps its case for the
        // processor or the radio message.
        switch (commandLine.ToLowerInvariant())
        {
            case "":
                return;
            case ".clear":
                ClearMessages();
                return;
            case ".copy":
                // Not awaited, since CopyMessages returns void.
                CopyMessages();
                return;
        }

        if (commandLine.StartsWith('.'))
        {
            try
            {
                await mDotCommandProcessor.Process(commandLine);
            }
            catch (Exception ex)
            {
                // Processor exceptions become a red line in this tab instead of escaping the
                // command.
                AddText(ex.Message, MessageType.Error);
            }

            return;
        }

        // Unlike dot commands, failures here are not caught.
        await mCommandBus.Handle(new SendRadioMessage.Command(commandLine));
    }

    public void Dispose()
    {
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
