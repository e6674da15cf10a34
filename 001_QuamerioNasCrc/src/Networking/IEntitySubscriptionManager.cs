/*
 * Subscribes callbacks to entities published on a topic and raises entity received and deleted
 * events. The subscription comes back asynchronously and is passed back to
 * CancelEntitySubscription to end it.
 */
namespace Quamerio.Nas.Crc.Networking;

using System;
using System.Threading.Tasks;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

public interface IEntitySubscriptionManager
{
    /// <summary>
    /// Only receiveAction is required; the other callbacks and replaceOrReuse default to null.
    /// </summary>
    public Task<EntitySubscription> SubscribeToEntities<TEntity>(
        Topic topic,
        Action<TEntity> receiveAction,
        Action<TEntity>? nonCriticalUpdateAction = null,
        Action<string>? deleteAction = null,
        EntitySubscription? replaceOrReuse = null)
        where TEntity : IEntity;
    public Task CancelEntitySubscription(EntitySubscription subscription);

    public void PublishEntityReceivedEvent(EntityReceivedEvent evt);
    public void PublishEntityDeletedEvent(EntityDeletedEvent evt);
}
