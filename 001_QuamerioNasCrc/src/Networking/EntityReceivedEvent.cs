/*
 * Carries an entity received on a topic and whether it is a non-critical update.
 */
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
namespace Quamerio.Nas.Crc.Networking
{
    public record EntityReceivedEvent(Topic Topic, IEntity Entity, bool IsNonCriticalUpdate)
      : EntityEvent(Topic)
    {
        /// <summary>
        /// Defaults to a full receive, so the event reaches receive handlers.
        /// </summary>
        public EntityReceivedEvent(Topic topic, IEntity entity)
          : this(topic, entity, false)
        {
        }
    }
}
