using System.Collections.Concurrent;
using Avalonia.Controls.Documents;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Container;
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
using Quamerio.Nas.Tests.Network;
using Serilog;
using Connect = Quamerio.Nas.Crc.Commands.Connect;

namespace Quamerio.Nas.Tests.Messages;

/// <summary>
/// The program as a user runs it: a tower cab profile for QMR opened in a session, connected through
/// the connect command to the stand-in server as QMR_TWR (supervisor), with its errors logged into the
/// messages area as at start-up. A second controller, QMA_10_CTR, is a plain hub connection that
/// records what the hub sends it. One for all tests: the app's event bus is process-wide. Each test
/// connects and disconnects again: the connection's loops resume on the test that started them.
/// </summary>
public sealed class ConnectedClient : IAsyncDisposable
{
    private static NasServerFixture? sServer;
    private static ConnectedClient? sInstance;

    private ConnectedClient(NasServerFixture server, StandardKernel kernel, HubConnection peer)
    {
        Server = server;
        Kernel = kernel;
        Peer = peer;
        Session = kernel.Get<ISessionManager>().CurrentSession;
        Messages = kernel.Get<MessagesAreaViewModel>();
    }

    public NasServerFixture Server { get; }
    public StandardKernel Kernel { get; }
    public ClientSession Session { get; }
    public MessagesAreaViewModel Messages { get; }
    public HubConnection Peer { get; }
    public ConcurrentQueue<(string Method, object?[] Args)> PeerReceived { get; } = new();
    public MainTabViewModel MainTab => (MainTabViewModel)Messages.Tabs[0];

    public static async Task<ConnectedClient> Get()
    {
        if (sInstance == null)
        {
            sServer = new NasServerFixture();
            sInstance = await Create(sServer);
        }

        await sInstance.Connect();
        return sInstance;
    }

    private static async Task<ConnectedClient> Create(NasServerFixture server)
    {
        PathProvider.SetInstallPath(Directory.CreateTempSubdirectory("crc-messages").FullName);
        var kernel = new StandardKernel(new Bindings());
        // The session's own tool window view models, so the tests type where the windows show.
        kernel.Rebind<MessagesAreaViewModel>().ToSelf().InSingletonScope();
        kernel.Rebind<FlightPlanEditorViewModel>().ToSelf().InSingletonScope();
        Log.Logger = new LoggerConfiguration().WriteTo.ErrorToEventSink(kernel.Get<ErrorToEventSink>()).CreateLogger();
        var nasConfiguration = kernel.Get<INasConfigurationProvider>();
        nasConfiguration.OverrideServerUrl(server.Url);
        await nasConfiguration.Initialize();
        Directory.CreateDirectory(PathProvider.ArtccsFolderPath);
        File.WriteAllText(PathProvider.GetArtccDataFilePath("ZQM"), await new HttpClient().GetStringAsync(server.Url + "/api/artccs/ZQM"));

        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        var profile = new Profile { Name = "M", ArtccId = "ZQM", Role = PositionRole.Controller, NetworkRating = NetworkRating.Supervisor };
        profile.DisplayWindowSettings.Add(window);
        kernel.Get<IProfileRepository>().Save(profile);
        await kernel.Get<ISessionManager>().StartSession(profile);

        var peer = new HubConnectionBuilder().WithUrl(server.Url + "/hubs/client").AddMessagePackProtocol().Build();
        var client = new ConnectedClient(server, kernel, peer);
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
        return client;
    }

    public async Task Connect()
    {
        if (Session.IsConnected)
        {
            return;
        }

        var environment = Kernel.Get<INasConfigurationProvider>().GetEnvironments().First();
        var position = Session.PrimaryFacility!.Positions.First(p => p.Callsign == "QMR_TWR");
        await Kernel.Get<ICommandBus>().Handle(new Connect.Command(environment, position, PositionRole.Controller, NetworkRating.Supervisor));
        await WaitUntil(() => Session.IsServerSessionActive);
        await Kernel.Get<IAliasParser>().LoadAliases();
    }

    public async ValueTask DisposeAsync()
    {
        await Kernel.Get<INetworkClient>().Disconnect();
        await WaitUntil(() => !Session.IsConnected);
    }

    public async Task Type(BaseTabViewModel tab, string text)
    {
        await tab.ProcessCommandLineCommand.ExecuteAsync(text);
        await Task.Delay(50);
    }

    public async Task<(string Method, object?[] Args)> PeerReceives(string method, Func<object?[], bool> match)
    {
        (string Method, object?[] Args) found = default;
        await WaitUntil(() => PeerReceived.Any(r => r.Method == method && match(r.Args)), () => found =
            PeerReceived.First(r => r.Method == method && match(r.Args)));
        return found;
    }

    public static List<string> Lines(BaseTabViewModel tab) => tab.Messages.OfType<Run>().Select(r => r.Text ?? "").ToList();

    /// <summary>
    /// Lets the UI thread run what the hub and the error log post to it until the condition holds.
    /// </summary>
    public static async Task WaitUntil(Func<bool> condition, Action? then = null)
    {
        for (var i = 0; !condition(); i++)
        {
            Assert.True(i < 100, "Timed out waiting.");
            await Task.Delay(50);
        }

        then?.Invoke();
    }

    /// <summary>
    /// Stops the server once the collection's tests are done.
    /// </summary>
    public sealed class ServerLifetime : IDisposable
    {
        public void Dispose() => sServer?.Dispose();
    }
}

[CollectionDefinition("Connected", DisableParallelization = true)]
public class ConnectedCollection : ICollectionFixture<ConnectedClient.ServerLifetime>
{
}
