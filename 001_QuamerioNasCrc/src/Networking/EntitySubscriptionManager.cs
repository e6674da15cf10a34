/*
 * Fans entity events from the network layer out to typed handlers per topic, and keeps the hub's
 * topic subscriptions in step with the local ones. Each subscription filters two Reactive subjects
 * by topic and is recorded in a per-topic list. Events enter through the two Publish methods and
 * reach every handler whose filter matches. The hub is subscribed when a subscription is added
 * during a started server session, all held topics are re-subscribed on ServerSessionStarted, and
 * the hub is unsubscribed only when a topic's last local subscription is cancelled.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
namespace Quamerio.Nas.Crc.Networking
{
  public class EntitySubscriptionManager : IEntitySubscriptionManager, IDisposable
  {
    private readonly Subject<EntityReceivedEvent> mEntityReceivedSubject = new Subject<EntityReceivedEvent>();
    private readonly Subject<EntityDeletedEvent> mEntityDeletedSubject = new Subject<EntityDeletedEvent>();
    /// <summary>
    /// Its keys are the topics the hub should be subscribed to; a key is removed once its list
    /// empties.
    /// </summary>
    private readonly Dictionary<Topic, List<EntitySubscription>> mEntitySubscriptions = new Dictionary<Topic, List<EntitySubscription>>();
    private readonly INetworkClient mNetworkClient;
    private readonly ISessionManager mSessionManager;
    private bool mIsDisposed;

    public EntitySubscriptionManager(INetworkClient networkClient, ISessionManager sessionManager)
    {
      mNetworkClient = networkClient;
      mSessionManager = sessionManager;
      // Global registration lets HandleEvent receive ServerSessionStarted; Dispose unregisters.
      EventBus.Register(this, EventBus.GLOBAL_SCOPE);
    }

    /// <summary>
    /// Re-subscribes the hub to every locally held topic, so subscriptions made before the session
    /// started take effect.
    /// </summary>
    public async void HandleEvent(ServerSessionStarted evt)
    {
      // Copies the keys because code run during an await can change the dictionary while the loop
      // is enumerating it.
      foreach (Topic topic in mEntitySubscriptions.Keys.ToList())
      {
        // A failure on one topic is logged and the loop goes on with the next.
        try
        {
          if (mNetworkClient.IsConnected)
            await mNetworkClient.Hub.Subscribe(topic);
        }
        catch (Exception ex)
        {
          Log.Warning(ex, "Error trying to subscribe to topic {Topic}", topic);
        }
      }
    }

    public async Task<EntitySubscription> SubscribeToEntities<TEntity>(
      Topic topic,
      Action<TEntity> receiveAction,
      Action<TEntity> nonCriticalUpdateAction = null,
      Action<string> deleteAction = null,
      EntitySubscription replaceOrReuse = null) where TEntity : IEntity
    {
      if (replaceOrReuse != null)
      {
        // On the same topic the existing subscription is returned unchanged and the new handlers
        // are not attached.
        if (replaceOrReuse.Topic == topic)
          return replaceOrReuse;
        await CancelEntitySubscription(replaceOrReuse);
      }
      // Receives are split on IsNonCriticalUpdate: full receives go only to receiveAction, and
      // non-critical updates go only to nonCriticalUpdateAction, so they are dropped here when
      // that action is null. OfType skips entities that are not TEntity.
      EntitySubscription subscription = new EntitySubscription(topic, mEntityReceivedSubject.Where(e => !e.IsNonCriticalUpdate && e.Topic == topic).Select(e => e.Entity).OfType<TEntity>().AsObservable().Subscribe(receiveAction), nonCriticalUpdateAction == null ? null : mEntityReceivedSubject.Where(e => e.IsNonCriticalUpdate && e.Topic == topic).Select(e => e.Entity).OfType<TEntity>().AsObservable().Subscribe(nonCriticalUpdateAction), deleteAction == null ? null : mEntityDeletedSubject.Where(e => e.Topic == topic).Select(e => e.Id).AsObservable().Subscribe(deleteAction));
      List<EntitySubscription> entitySubscriptionList;
      if (!mEntitySubscriptions.TryGetValue(topic, out entitySubscriptionList))
      {
        entitySubscriptionList = new List<EntitySubscription>();
        mEntitySubscriptions[topic] = entitySubscriptionList;
      }
      entitySubscriptionList.Add(subscription);
      // Outside a started server session the hub call waits for HandleEvent; otherwise the topic
      // is subscribed again even if it already had subscribers.
      if (mSessionManager.CurrentSession.IsServerSessionStarted)
        await mNetworkClient.Hub.Subscribe(topic);
      return subscription;
    }

    public async Task CancelEntitySubscription(EntitySubscription subscription)
    {
      List<EntitySubscription> subs;
      // With no list for the topic it returns before disposing anything.
      if (!this.mEntitySubscriptions.TryGetValue(subscription.Topic, out subs))
        return;
      subs.Remove(subscription);
      // With two subscriptions on a topic, cancelling one keeps the hub subscription, and
      // cancelling the second removes it.
      if (subs.Count == 0)
      {
        this.mEntitySubscriptions.Remove(subscription.Topic);
        if (this.mNetworkClient.IsConnected && this.mSessionManager.CurrentSession.IsServerSessionStarted)
          await this.mNetworkClient.Hub.Unsubscribe(subscription.Topic);
      }
      // Disposing ends the Reactive pipelines so the handlers stop running; the optional handles
      // may be null.
      subscription.ReceiveSubscription.Dispose();
      subscription.NonCriticalUpdateSubscription?.Dispose();
      subscription.DeleteSubscription?.Dispose();
    }

    /// <summary>
    /// Subject.OnNext runs matching handlers synchronously on the caller's thread.
    /// </summary>
    public void PublishEntityReceivedEvent(EntityReceivedEvent evt) => mEntityReceivedSubject.OnNext(evt);

    public void PublishEntityDeletedEvent(EntityDeletedEvent evt) => mEntityDeletedSubject.OnNext(evt);

    protected virtual void Dispose(bool disposing)
    {
      // Calls after the first do nothing.
      if (mIsDisposed)
        return;
      if (disposing)
        EventBus.Unregister(this);
      mIsDisposed = true;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
