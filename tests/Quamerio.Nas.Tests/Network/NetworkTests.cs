/*
 * Tests the program's network client and client session against a newly launched server. xUnit
 * builds a new instance per test, so each test gets its own server, stopped in Dispose, while the
 * kernel is the shared app one. Each test starts an ERAM session for ZQM, connects through the
 * session or the connect dialog, and checks session flags, the controller list or the saved
 * profile. It then ends through End. Dispatcher jobs are run by hand so that work posted to the UI
 * thread completes before the assertions.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Tests.App;

namespace Quamerio.Nas.Tests.Network;

/// <summary>
/// The program's network client and session against the stand-in hub, in the app tests' kernel.
/// </summary>
[Collection("App")]
public class NetworkTests : IDisposable
{
    private readonly NasServerFixture mServer = new();
    private readonly StandardKernel mKernel = AppKernel.Kernel;
    private readonly ISessionManager mSessions;
    private readonly INetworkClient mClient;

    public NetworkTests()
    {
        PathProvider.SetInstallPath(AppKernel.Folder);
        mSessions = mKernel.Get<ISessionManager>();
        mClient = mKernel.Get<INetworkClient>();
    }

    public void Dispose() => mServer.Dispose();

    /// <summary>
    /// Built anew on each read, pointing the client hub and the API at this test's server.
    /// </summary>
    private NasEnvironment Environment => new("Live", mServer.Url + "/hubs/client", mServer.Url + "/api", false, false);

    private async Task<ClientSession> StartEramSession()
    {
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new EramDisplaySettings { FacilityId = "ZQM" });
        // LastUsedPositionId makes zqm-20 the primary position. That is why the dialog preselects
        // it and the controller list shows QMA_20_CTR.
        var profile = new Profile { Name = "N", ArtccId = "ZQM", LastUsedPositionId = "zqm-20" };
        profile.DisplayWindowSettings.Add(window);
        await mSessions.StartSession(profile);
        // Runs the work that starting the session posted to the UI thread, before the session is
        // returned.
        Dispatcher.UIThread.RunJobs();
        return mSessions.CurrentSession;
    }

    private async Task End(ClientSession session)
    {
        // The client reports disconnected only after the call settles, so End waits for it before
        // ending the session.
        await session.Disconnect();
        await WaitFor(() => mClient.IsDisconnected);
        session.Profile.HasUnsavedChanges = false;
        await mSessions.EndSession(false);
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        // Unlike the WaitUntil helpers, this pumps the dispatcher each round and asserts once,
        // after up to 100 rounds of 50 ms (about five seconds).
        for (var i = 0; i < 100 && !condition(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(50);
        }

        Dispatcher.UIThread.RunJobs();
        Assert.True(condition());
    }

    [AvaloniaFact]
    public async Task ConnectAndDisconnect_SessionFollowsTheConnection()
    {
        var session = await StartEramSession();
        var position = session.Artcc.FindFacility("ZQM")!.Positions.Single(p => p.Id == "zqm-10");

        // Position zqm-10 yields callsign QMA_10_CTR. The session takes that callsign on connect
        // and clears it on disconnect.
        await session.Connect(mClient, Environment, position, PositionRole.Controller, NetworkRating.Controller1, "Test Name");
        Dispatcher.UIThread.RunJobs();

        Assert.True(mClient.IsConnected);
        Assert.True(session.IsConnected);
        Assert.True(session.IsServerSessionStarted);
        Assert.True(session.IsServerSessionActive);
        Assert.Equal("QMA_10_CTR", session.Callsign);
        Assert.Equal("zqm-10", session.PrimaryPosition?.Id);

        await session.Disconnect();
        await WaitFor(() => mClient.IsDisconnected);
        Assert.False(session.IsConnected);
        Assert.False(session.IsServerSessionStarted);
        Assert.Equal("", session.Callsign);
        await End(session);
    }

    [AvaloniaFact]
    public async Task SecondConnectionsOpenPosition_ReachesControllerList_AndLeavesWithIt()
    {
        var session = await StartEramSession();
        var list = mKernel.Get<ControllerListViewModel>();
        await session.Connect(mClient, Environment, session.PrimaryPosition!, PositionRole.Controller, NetworkRating.Controller1, "A");

        // A second raw connection opens qmr-twr, whose callsign QMR_TWR should join this session's
        // QMA_20_CTR in the list.
        var other = new HubConnectionBuilder().WithUrl(mServer.Url + "/hubs/client").AddMessagePackProtocol().Build();
        await other.StartAsync();
        await ClientHubProxy.Create(other).StartSession(new StartSessionDto("ZQM", "QMR", "qmr-twr", PositionRole.Controller,
            NetworkRating.Controller1, "test", "1", "B", "", "test", null, false));

        IEnumerable<string> Callsigns() => list.Groups.SelectMany(g => g.Controllers).Select(c => c.Callsign);
        await WaitFor(() => Callsigns().Contains("QMR_TWR") && Callsigns().Contains("QMA_20_CTR"));
        // The tower's group is listed under its facility id and name.
        Assert.Contains(list.SortedGroups, g => g.InternalName == "QMR - Quamerio Regional ATCT");

        // Dropping the second connection removes its controller from the list.
        await other.DisposeAsync();
        await WaitFor(() => !Callsigns().Contains("QMR_TWR"));
        list.Dispose();
        await End(session);
    }

    [AvaloniaFact]
    public async Task ConnectDialog_ListsFacilitySectors_ObserverRatingConnectsAsControllerRole()
    {
        // The configuration must point at this server and be initialized before the dialog is
        // built, since the dialog lists its environments.
        var provider = mKernel.Get<INasConfigurationProvider>();
        provider.OverrideServerUrl(mServer.Url);
        await provider.Initialize();
        var session = await StartEramSession();

        var vm = mKernel.Get<ConnectViewModel>();
        Assert.Equal(["zqm-10", "zqm-20"], vm.Positions.Select(p => p.Position.Id).Order());
        Assert.Equal("zqm-20", vm.SelectedPosition?.Position.Id);
        Assert.Equal(["Live", "Sweatbox"], vm.Environments.Select(e => e.Name));

        // The observer rating is chosen with the observer role. After connecting, the dialog's
        // role reads Controller, and the session is started but observing and not active.
        vm.NetworkRating = NetworkRating.Observer;
        vm.Role = PositionRole.Observer;
        await vm.ConnectCommand.ExecuteAsync(null!);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(PositionRole.Controller, vm.Role);
        Assert.True(session.IsServerSessionStarted);
        Assert.True(session.IsObserver);
        Assert.False(session.IsServerSessionActive);
        await End(session);
    }

    [AvaloniaFact]
    public async Task Connect_StoresRoleAndRatingInProfileFile_NextConnectDialogOffersThem()
    {
        var provider = mKernel.Get<INasConfigurationProvider>();
        provider.OverrideServerUrl(mServer.Url);
        await provider.Initialize();
        var session = await StartEramSession();
        var profiles = mKernel.Get<IProfileRepository>();
        // The profile is saved first so that LoadAll can find the copy that Connect then updates.
        profiles.Save(session.Profile);

        await session.Connect(mClient, Environment, session.PrimaryPosition!, PositionRole.Controller, NetworkRating.Controller2, "A");

        // Reloading from the repository shows that the role and rating were written, and a new
        // dialog preselects them.
        var saved = (await profiles.LoadAll()).Single(p => p.Id == session.Profile.Id);
        Assert.Equal((PositionRole.Controller, NetworkRating.Controller2), (saved.Role, saved.NetworkRating));
        var vm = mKernel.Get<ConnectViewModel>();
        Assert.Equal((PositionRole.Controller, NetworkRating.Controller2), (vm.Role, vm.NetworkRating));
        await End(session);
    }

    [AvaloniaFact]
    public async Task ConnectFailures_HubRejectionDisconnects_UnreachableServerThrows()
    {
        var session = await StartEramSession();
        var unknown = new Position { Id = "nowhere", Callsign = "X_CTR" };

        // The hub rejects the unknown position with a HubException. Afterwards the client is
        // disconnected and no server session is started.
        var error = await Assert.ThrowsAsync<HubException>(() =>
            session.Connect(mClient, Environment, unknown, PositionRole.Controller, NetworkRating.Controller1, "A"));
        Assert.Contains("Unknown position nowhere", error.Message);
        await WaitFor(() => mClient.IsDisconnected);
        Assert.False(session.IsServerSessionStarted);

        // A hub URL where the connect attempt fails with HttpRequestException; the client stays
        // disconnected.
        var dead = Environment with { ClientHubUrl = "http://127.0.0.1:9/hubs/client" };
        await Assert.ThrowsAsync<HttpRequestException>(() =>
            session.Connect(mClient, dead, session.PrimaryPosition!, PositionRole.Controller, NetworkRating.Controller1, "A"));
        Assert.True(mClient.IsDisconnected);
        await End(session);
    }
}
