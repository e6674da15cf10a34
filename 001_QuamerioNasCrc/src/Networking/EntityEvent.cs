using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Networking;

/// <summary>
/// Base of the entity events the subscription manager routes by topic.
/// </summary>
public abstract record EntityEvent(Topic Topic);
