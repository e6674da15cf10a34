/*
 * Lifecycle states of a network connection, including the transitional phases.
 */
namespace Quamerio.Nas.Crc.Networking;

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
}
