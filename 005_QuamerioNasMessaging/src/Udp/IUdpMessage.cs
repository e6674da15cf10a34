using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Messaging.Udp;

/// <summary>
/// A datagram on the UDP link beside the hub connection; the union keys let each message travel as
/// IUdpMessage and come back as its own type.
/// </summary>
[Union(0, typeof(KeepAlive))]
[Union(1, typeof(EntityUpdate))]
[Union(2, typeof(RegisterConnection))]
[Union(3, typeof(AcknowledgeConnectionRegistration))]
public interface IUdpMessage
{
}

[MessagePackObject]
public record KeepAlive : IUdpMessage;

/// <summary>
/// A minor update to one entity on a topic, sent over UDP instead of the hub.
/// </summary>
[MessagePackObject]
public record EntityUpdate([property: Key(0)] Topic Topic, [property: Key(1)] IEntity Entity) : IUdpMessage;

/// <summary>
/// Ties the sender's UDP endpoint to its hub connection id.
/// </summary>
[MessagePackObject]
public record RegisterConnection([property: Key(0)] string ConnectionId) : IUdpMessage;

[MessagePackObject]
public record AcknowledgeConnectionRegistration : IUdpMessage;
