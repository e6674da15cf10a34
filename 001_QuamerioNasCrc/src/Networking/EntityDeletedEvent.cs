/*
 * Carries the topic and the id of an entity deleted under it.
 */
using Quamerio.Nas.Messaging.Topics;
namespace Quamerio.Nas.Crc.Networking
{
    public record EntityDeletedEvent(Topic Topic, string Id) : EntityEvent(Topic);
}
