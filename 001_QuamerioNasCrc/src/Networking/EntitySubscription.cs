/*
 * Holds a topic and the disposable handles of the handlers attached for it, so they can be
 * detached together when the subscription is cancelled.
 */
using System;
using Quamerio.Nas.Messaging.Topics;
namespace Quamerio.Nas.Crc.Networking
{
    public class EntitySubscription
    {
        public Topic Topic { get; }

        public IDisposable ReceiveSubscription { get; }

        /// <summary>
        /// Null when no non-critical update handler was given, so callers dispose it with a null
        /// check.
        /// </summary>
        public IDisposable NonCriticalUpdateSubscription { get; }

        /// <summary>
        /// Null when no delete handler was given.
        /// </summary>
        public IDisposable DeleteSubscription { get; }

        public EntitySubscription(
          Topic topic,
          IDisposable receiveSubscription,
          IDisposable nonCriticalUpdateSubscription,
          IDisposable deleteSubscription)
        {
            Topic = topic;
            ReceiveSubscription = receiveSubscription;
            NonCriticalUpdateSubscription = nonCriticalUpdateSubscription;
            DeleteSubscription = deleteSubscription;
        }
    }
}
