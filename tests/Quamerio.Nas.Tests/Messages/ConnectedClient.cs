using System.Collections.Concurrent;
using Avalonia.Controls.Documents;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Logging;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;
using Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Tests.App;
using Quamerio.Nas.Tests.Network;
using Serilog;
using Connect = Quamerio.Nas.Crc.Commands.Connect;

namespace Quamerio.Nas.Tests.Messages;

/// <summary>
/// The program as a user runs it, on the app tests' shared kernel: a tower cab profile for QMR opened in
/// a session, connected through the connect command to the stand-in server as QMR_TWR (supervisor),
/// with its errors logged into the messages area as at start-up. A second controller, QMA_10_CTR, is a
/// plain hub connection that records what the hub sends it. Each test starts and ends its own: the
/// connection's loops resume on the test that started them.
/// </summary>
public sealed class ConnectedClient : IAsyncDisposable
{
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    private static readonly ISessionManager sSessions = AppKernel.Sessions;

    static ConnectedClient()
    {
        // One messages area and one flight plan editor per session, the ones its tool windows show.
        sKernel.Rebind<MessagesAreaViewModel>().ToSelf().InScope(_ => sSessions.IsSessionStarted ? sSessions.CurrentSession : null);
        sKernel.Rebind<FlightPlanEditorViewModel>().ToSelf().InScope(_ => sSessions.IsSessionStarted ? sSessions.CurrentSession : null);
    }

    private ConnectedClient(HubConnection peer)
    {
        Peer = peer;
        Session = sSessions.CurrentSession;
        Messages = sKernel.Get<MessagesAreaViewModel>();
    }

    public StandardKernel Kernel => sKernel;
    public ClientSession Session { get; }
    public MessagesAreaViewModel Messages { get; }
    public HubConnection Peer { get; }
    public ConcurrentQueue<(string Method, object?[] Args)> PeerReceived { get; } = new();
    public MainTabViewModel MainTab => (MainTabViewModel)Messages.Tabs[0];

    public static async Task<ConnectedClient> Start(Server classServer)
    {
        var server = classServer.Fixture;
        PathProvider.SetInstallPath(AppKernel.Folder);
        Log.Logger = new LoggerConfiguration().WriteTo.ErrorToEventSink(sKernel.Get<ErrorToEventSink>()).CreateLogger();
        var nasConfiguration = sKernel.Get<INasConfigurationProvider>();
        nasConfiguration.OverrideServerUrl(server.Url);
        await nasConfiguration.Initialize();

        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        var profile = new Profile { Name = "M", ArtccId = "ZQM", Role = PositionRole.Controller, NetworkRating = NetworkRating.Supervisor };
        profile.DisplayWindowSettings.Add(window);
        sKernel.Get<IProfileRepository>().Save(profile);
        await sSessions.StartSession(profile);

        var peer = new HubConnectionBuilder().WithUrl(server.Url + "/hubs/client").AddMessagePackProtocol().Build();
        var client = new ConnectedClient(peer);
        foreach (var method in (string[])["ReceiveAtcMessage", "ReceivePrivateMessage", "ReceiveBroadcastMessage"])
        {
            peer.On(method, [typeof(string), typeof(string)], args =>
            {
                client.PeerReceived.Enqueue((method, args));
                return Task.CompletedTask;
            });
        }

        peer.On("ReceiveEntities", [typeof(Topic), typeof(List<IEntity>)], args =>
        {
            client.PeerReceived.Enqueue(("ReceiveEntities", args));
            return Task.CompletedTask;
        });
        await peer.StartAsync();
        await peer.InvokeAsync("StartSession", new StartSessionDto("ZQM", "ZQM", "zqm-10", PositionRole.Controller,
            NetworkRating.Controller1, "peer", "1", "Peer Controller", "Center info", "peer", null, false));
        await peer.InvokeAsync("Subscribe", new Topic(TopicCategory.FlightPlans, "ZQM"));

        var environment = nasConfiguration.GetEnvironments().First();
        var position = client.Session.PrimaryFacility!.Positions.First(p => p.Callsign == "QMR_TWR");
        await sKernel.Get<ICommandBus>().Handle(new Connect.Command(environment, position, PositionRole.Controller, NetworkRating.Supervisor));
        await WaitUntil(() => client.Session.IsServerSessionActive);
        await sKernel.Get<IAliasParser>().LoadAliases();
        return client;
    }

    public async ValueTask DisposeAsync()
    {
        await sKernel.Get<INetworkClient>().Disconnect();
        await WaitUntil(() => !Session.IsConnected);
        await sSessions.EndSession(false);
        await Peer.DisposeAsync();
        await Log.CloseAndFlushAsync();
    }

    public async Task Type(BaseTabViewModel tab, string text)
    {
        await tab.ProcessCommandLineCommand.ExecuteAsync(text);
        await Task.Delay(50);
    }

    public async Task<object?[]> PeerReceives(string method, Func<object?[], bool> match)
    {
        await WaitUntil(() => PeerReceived.Any(r => r.Method == method && match(r.Args)));
        return PeerReceived.First(r => r.Method == method && match(r.Args)).Args;
    }

    public static List<string> Lines(BaseTabViewModel tab) => tab.Messages.OfType<Run>().Select(r => r.Text ?? "").ToList();

    /// <summary>
    /// Lets the UI thread run what the hub and the error log post to it until the condition holds.
    /// </summary>
    public static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; !condition(); i++)
        {
            Assert.True(i < 100, "Timed out waiting.");
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// The stand-in server for one test class, stopped after it.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public NasServerFixture Fixture { get; } = new();

        public void Dispose() => Fixture.Dispose();
    }
}
