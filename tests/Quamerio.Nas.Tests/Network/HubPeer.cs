/*
 * Opens its own hub connection, records the entities pushed for its subscribed topics, and exposes
 * the program's typed hub proxy for calls. Handlers are registered before the connection starts
 * and subscriptions are sent afterwards, so later pushes land in Entities.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Clients;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Tests.Network;

/// <summary>
/// A plain connection to the stand-in hub, calling it through the program's hub proxy and keeping the
/// latest entity the hub sends under each (topic, id); idOf names an entity's id.
/// </summary>
public sealed class HubPeer : IAsyncDisposable
{
    private readonly HubConnection mConnection;

    private HubPeer(HubConnection connection)
    {
        mConnection = connection;
        Hub = ClientHubProxy.Create(connection);
    }

    public IClientHub Hub { get; }
    public ConcurrentDictionary<(Topic Topic, string Id), IEntity> Entities { get; } = new();

    public static async Task<HubPeer> Connect(NasServerFixture server, Func<IEntity, string> idOf, params Topic[] topics)
    {
        var connection = new HubConnectionBuilder().WithUrl(server.Url + "/hubs/client").AddMessagePackProtocol().Build();
        var peer = new HubPeer(connection);
        // A later push with the same topic and id replaces the stored entity; idOf decides which
        // entities count as the same.
        connection.On<Topic, List<IEntity>>("ReceiveEntities", (topic, entities) => entities.ForEach(e => peer.Entities[(topic, idOf(e))] = e));
        // Deletes drop their keys, and ids that were never stored are ignored.
        connection.On<Topic, List<string>>("DeleteEntities", (topic, ids) => ids.ForEach(id => peer.Entities.TryRemove((topic, id), out _)));
        await connection.StartAsync();
        foreach (var topic in topics)
        {
            await peer.Hub.Subscribe(topic);
        }

        return peer;
    }

    public List<T> All<T>() => Entities.Values.OfType<T>().ToList();

    public static async Task WaitUntil(Func<bool> condition)
    {
        // Polls every 50 ms and fails the test after 100 tries, about five seconds.
        for (var i = 0; !condition(); i++)
        {
            Assert.True(i < 100, "Timed out waiting.");
            await Task.Delay(50);
        }
    }

    public ValueTask DisposeAsync() => mConnection.DisposeAsync();
}
