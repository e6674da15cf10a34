using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     Connection status to the NAS server has changed
/// </summary>
public record ConnectionStateChanged(ConnectionState ConnectionState) : IGlobalEvent;
