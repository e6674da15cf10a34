using Avalonia.Headless.XUnit;
using Microsoft.AspNetCore.SignalR.Client;
using Ninject;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Commands;
using Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;
using static Quamerio.Nas.Tests.Messages.ConnectedClient;

namespace Quamerio.Nas.Tests.Messages;

/// <summary>
/// Lines typed in the messages area go through the dot command processor and the command bus to the
/// stand-in hub; what the other controller sends comes back into the right tab.
/// </summary>
[Collection("Connected")]
public class MessagesAreaTests
{
    private record UnhandledCommand : ICommand;

    [AvaloniaFact]
    public async Task AtcMessage_ReachesOtherControllerAndBothShowIt()
    {
        await using var app = await Get();
        await app.Type(app.MainTab, ".atc runway 27 in use");

        var (_, args) = await app.PeerReceives("ReceiveAtcMessage", a => (string)a[1]! == "runway 27 in use");
        Assert.Equal("QMR_TWR", args[0]);
        Assert.Contains("[ATC] QMR Quamerio Tower: runway 27 in use", Lines(app.MainTab));

        await app.Peer.InvokeAsync("SendAtcMessage", "copy");
        await WaitUntil(() => Lines(app.MainTab).Contains("[ATC] ZQM Quamerio Center 10: copy"));
    }

    [AvaloniaFact]
    public async Task PrivateMessage_OpensChatTabAndRepliesFromIt()
    {
        await using var app = await Get();
        await app.Peer.InvokeAsync("SendPrivateMessage", "QMR_TWR", "are you open?");
        await WaitUntil(() => app.Messages.Tabs.OfType<ChatTabViewModel>().Any(t => t.Callsign == "QMA_10_CTR"));
        var chat = app.Messages.Tabs.OfType<ChatTabViewModel>().First(t => t.Callsign == "QMA_10_CTR");
        await WaitUntil(() => Lines(chat).Contains("QMA_10_CTR: are you open?"));

        await app.Type(chat, "yes, go ahead");
        await app.PeerReceives("ReceivePrivateMessage", a => (string)a[0]! == "QMR_TWR" && (string)a[1]! == "yes, go ahead");
        Assert.Contains("QMR_TWR: yes, go ahead", Lines(chat));
    }

    [AvaloniaFact]
    public async Task Broadcast_FromSupervisorReachesOthers()
    {
        await using var app = await Get();
        await app.Type(app.MainTab, ".broadcast field closes at 2200");

        await app.PeerReceives("ReceiveBroadcastMessage", a => (string)a[1]! == "field closes at 2200");
        Assert.Contains("[BROADCAST] QMR_TWR: field closes at 2200", Lines(app.MainTab));
    }

    [AvaloniaFact]
    public async Task ControllerInfo_ComesBackInTheControllersChatTab()
    {
        await using var app = await Get();
        await app.Type(app.MainTab, ".chat QMA_10_CTR");

        var chat = app.Messages.Tabs.OfType<ChatTabViewModel>().First(t => t.Callsign == "QMA_10_CTR");
        await WaitUntil(() => Lines(chat).Contains("QMA_10_CTR: Center info"));
        Assert.Contains("Name: Peer Controller", Lines(chat));
    }

    [AvaloniaFact]
    public async Task Alias_ExpandsArgumentsAndVariables_AndAnExpandedDotCommandRuns()
    {
        await using var app = await Get();
        var aliases = app.Kernel.Get<IAliasParser>();
        Assert.Equal("Contact QMA_10_CTR on 127.85, QMR_TWR.", await aliases.Parse(".ctc QMA_10_CTR 127.85"));
        Assert.Equal(".gdx", await aliases.Parse(".gdx"));

        await app.Type(app.MainTab, ".ask QMA_10_CTR");
        await app.PeerReceives("ReceivePrivateMessage", a => (string)a[1]! == "Say intentions.");
    }

    [AvaloniaFact]
    public async Task Alias_TextInChatTabGoesToThatController()
    {
        await using var app = await Get();
        await app.Type(app.MainTab, ".chat QMA_10_CTR");
        var chat = app.Messages.Tabs.OfType<ChatTabViewModel>().First(t => t.Callsign == "QMA_10_CTR");

        await app.Type(chat, ".gd");
        await app.PeerReceives("ReceivePrivateMessage", a => (string)a[1]! == "Good day.");
    }

    [AvaloniaFact]
    public async Task ProcessorErrors_ShowInTheTab()
    {
        await using var app = await Get();
        await app.Type(app.MainTab, ".atcx hello");
        await app.Type(app.MainTab, ".msg");
        await app.Type(app.MainTab, ".voice QMA123 X");

        var lines = Lines(app.MainTab);
        Assert.Contains("Unknown command: .atcx", lines);
        Assert.Contains("Missing argument. Usage: .msg CALLSIGN [TEXT]", lines);
        Assert.Contains("Voice type must be V, R or T.", lines);
    }

    [AvaloniaFact]
    public async Task BusErrors_NotConnectedAndUnhandledCommand_ShowInMainTab()
    {
        await using var app = await Get();
        await app.DisposeAsync();

        await app.Type(app.MainTab, ".atc anyone there");
        await WaitUntil(() => Lines(app.MainTab).Contains("Session has not been started."));

        await app.Kernel.Get<ICommandBus>().Handle(new UnhandledCommand());
        // The exception middleware logs what it did not expect under one line; the log's error sink shows it.
        await WaitUntil(() => Lines(app.MainTab).Contains("Command handling exception"));
    }

    [AvaloniaFact]
    public async Task Notes_AreKeptInTheProfileAndShownAgain()
    {
        await using var app = await Get();
        await app.Type(app.MainTab, ".note taxiway B closed");

        var notes = app.Messages.Tabs.OfType<NotesTabViewModel>().Single();
        await app.Type(notes, "ILS 27 out of service");
        Assert.Equal(["taxiway B closed", "ILS 27 out of service"], app.Session.Profile.MessagesAreaSettings.Notes);

        var reopened = app.Kernel.Get<ITabViewModelFactory>().CreateNotesTabViewModel();
        Assert.Equal(["taxiway B closed", "ILS 27 out of service"], Lines(reopened));
        await app.Type(notes, ".clear");
        Assert.Empty(app.Session.Profile.MessagesAreaSettings.Notes);
    }
}
