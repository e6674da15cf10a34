/*
 * Receives the hub's calls to the client and turns them into local events. Entity batches are
 * split into one EntityReceivedEvent or EntityDeletedEvent per item for the entity subscription
 * manager. Each kind of message becomes its own global event, published with this object as
 * sender. The session-active flag is passed on only once a session has started.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Networking;

/// <summary>
/// The calls the hub makes on the client. Each public method is registered under its own name,
/// and runs on the UI thread.
/// </summary>
public class ClientSpoke
{
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly ISessionManager mSessionManager;

    public ClientSpoke(IEntitySubscriptionManager entitySubscriptionManager, ISessionManager sessionManager)
    {
        mEntitySubscriptionManager = entitySubscriptionManager;
        mSessionManager = sessionManager;
    }

    public void ReceiveEntities(Topic topic, List<IEntity> entities)
    {
        // An empty list publishes nothing, and entities are published in their batch order.
        foreach (var entity in entities)
        {
            mEntitySubscriptionManager.PublishEntityReceivedEvent(new EntityReceivedEvent(topic, entity));
        }
    }

    public void DeleteEntities(Topic topic, List<string> ids)
    {
        foreach (var id in ids)
        {
            mEntitySubscriptionManager.PublishEntityDeletedEvent(new EntityDeletedEvent(topic, id));
        }
    }

    /// <summary>
    /// Each message event carries the sender and text exactly as the hub gave them.
    /// </summary>
    public void ReceiveServerMessage(string text) => EventBus.Publish(this, new ServerMessageReceived(text));

    public void ReceiveRadioMessage(string from, List<int> frequencies, string text) =>
        EventBus.Publish(this, new RadioMessageReceived(from, frequencies, text));

    public void ReceiveAtcMessage(string from, string text) => EventBus.Publish(this, new AtcMessageReceived(from, text));

    public void ReceivePrivateMessage(string from, string text) => EventBus.Publish(this, new PrivateMessageReceived(from, text));

    public void ReceiveBroadcastMessage(string from, string text) => EventBus.Publish(this, new BroadcastMessageReceived(from, text));

    public void ReceiveVnasBroadcastMessage(string from, string text) =>
        EventBus.Publish(this, new VnasBroadcastMessageReceived(from, text));

    public void ReceiveWallopMessage(string from, string text) => EventBus.Publish(this, new WallopMessageReceived(from, text));

    /// <summary>
    /// A call that arrives before a session starts is dropped, because CurrentSession is read only
    /// after IsSessionStarted is true.
    /// </summary>
    public void SetSessionActive(bool isActive)
    {
        if (mSessionManager.IsSessionStarted)
        {
            mSessionManager.CurrentSession.SetServerSessionActive(isActive);
        }
    }
}
