/*
 * Keeps at most one hub connection open and tracks it with a four-value state. Connect builds a
 * MessagePack SignalR connection and binds every public method declared on ClientSpoke as a hub
 * handler. It then starts the connection, wraps it in the hub proxy, and starts a UDP messenger
 * keyed by the connection id. Every state change is published on the event bus, and entering
 * Connected also publishes Connected. A teardown comes either from Disconnect or from the
 * connection's Closed event: it stops the UDP messenger, disposes the connection, and on the UI
 * thread sets Disconnected and publishes Disconnected.
 */
using System.Reflection;
using Avalonia.Threading;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Messaging.Clients;

namespace Quamerio.Nas.Crc.Networking;

/// <summary>
/// The hub connection over SignalR with the MessagePack protocol. The spoke's methods are the
/// client methods the hub calls; the UDP link to the hub's host and port carries minor updates.
/// </summary>
public class NetworkClient : INetworkClient
{
    private readonly IClientSpokeFactory mClientSpokeFactory;
    private readonly IUdpMessengerFactory mUdpMessengerFactory;
    private HubConnection? mConnection;
    private UdpMessenger? mUdpMessenger;
    /// <summary>
    /// Starts at Disconnected so the first Connect passes its guard; SetState is the only writer.
    /// </summary>
    private ConnectionState mState = ConnectionState.Disconnected;

    public NetworkClient(IClientSpokeFactory clientSpokeFactory, IUdpMessengerFactory udpMessengerFactory)
    {
        mClientSpokeFactory = clientSpokeFactory;
        mUdpMessengerFactory = udpMessengerFactory;
    }

    public bool IsConnecting => mState == ConnectionState.Connecting;
    public bool IsConnected => mState == ConnectionState.Connected;
    public bool IsDisconnecting => mState == ConnectionState.Disconnecting;
    public bool IsDisconnected => mState == ConnectionState.Disconnected;

    public IClientHub Hub { get; private set; } = null!;

    public async Task Connect(string serverUrl)
    {
        // Connecting and Disconnecting are rejected as well, not only Connected.
        if (!IsDisconnected)
        {
            throw new InvalidOperationException("Already connected.");
        }

        SetState(ConnectionState.Connecting);
        var connection = new HubConnectionBuilder()
            .WithUrl(serverUrl)
            .AddMessagePackProtocol()
            .Build();
        // Handlers are bound before StartAsync, so they are already in place when the hub makes
        // its first call.
        RegisterSpoke(connection, mClientSpokeFactory.CreateClientSpoke());
        connection.Closed += OnConnectionClosed;

        try
        {
            await connection.StartAsync();
        }
        catch
        {
            // A failed start disposes the connection and goes back to Disconnected before
            // rethrowing, so Connect can be called again.
            await connection.DisposeAsync();
            SetState(ConnectionState.Disconnected);
            throw;
        }

        // mConnection is set only after the start succeeds, so a Disconnect made while connecting
        // returns early.
        mConnection = connection;
        Hub = ClientHubProxy.Create(connection);
        SetState(ConnectionState.Connected);

        // The UDP link takes the hub URL's host and port; a URL with no explicit port gets its
        // scheme's default, 80 for http and 443 for https.
        var uri = new Uri(serverUrl);
        mUdpMessenger = mUdpMessengerFactory.CreateUdpMessenger(uri.Host, uri.Port, connection.ConnectionId!);
        await mUdpMessenger.Start();
    }

    public async Task Disconnect()
    {
        // Returns at once when there is no live connection or a disconnect is already running.
        if (mConnection == null || IsDisconnecting)
        {
            return;
        }

        SetState(ConnectionState.Disconnecting);
        var connection = mConnection;
        // The Closed handler is removed first, so the close caused by disposing does not start a
        // second teardown through OnConnectionClosed.
        connection.Closed -= OnConnectionClosed;
        await TearDown(connection);
    }

    private async Task OnConnectionClosed(Exception? exception)
    {
        // A null exception means the connection closed without an error, so only a lost connection
        // is logged.
        if (exception != null)
        {
            Log.Error(exception, "Connection to the server was lost");
        }

        // Runs when the connection closes without Disconnect, and tears down the same way
        // Disconnect does.
        await TearDown(mConnection!);
    }

    private async Task TearDown(HubConnection connection)
    {
        // The messenger is null if the connection closed before the UDP link was created.
        if (mUdpMessenger != null)
        {
            await mUdpMessenger.Stop();
            mUdpMessenger = null;
        }

        mConnection = null;
        await connection.DisposeAsync();
        // The Closed event can fire off the UI thread, so the final state change and the
        // Disconnected event are marshalled there for subscribers that touch the UI.
        await OnUiThread(() =>
        {
            SetState(ConnectionState.Disconnected);
            EventBus.Publish(this, Disconnected.Instance);
        });
    }

    private void SetState(ConnectionState state)
    {
        mState = state;
        EventBus.Publish(this, new ConnectionStateChanged(state));
        // Connected follows ConnectionStateChanged, so subscribers to both see the state already
        // set.
        if (state == ConnectionState.Connected)
        {
            EventBus.Publish(this, Connected.Instance);
        }
    }

    private static void RegisterSpoke(HubConnection connection, ClientSpoke spoke)
    {
        // DeclaredOnly keeps inherited methods such as ToString from being bound; each method is
        // registered under its own name with its parameter types.
        foreach (var method in typeof(ClientSpoke).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var parameterTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();
            // Every hub call is run on the UI thread through OnUiThread.
            connection.On(method.Name, parameterTypes, args => OnUiThread(() => method.Invoke(spoke, args)));
        }
    }

    private static Task OnUiThread(Action action)
    {
        // On the UI thread the action runs inline instead of being queued, which keeps calls in
        // order.
        if (Dispatcher.UIThread.CheckAccess())
        {
            action();
            return Task.CompletedTask;
        }

        return Dispatcher.UIThread.InvokeAsync(action).GetTask();
    }
}
