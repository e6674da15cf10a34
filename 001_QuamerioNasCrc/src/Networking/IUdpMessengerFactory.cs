/*
 * Builds a UdpMessenger from a server address, port and connection id.
 */
namespace Quamerio.Nas.Crc.Networking;

public interface IUdpMessengerFactory
{
    public UdpMessenger CreateUdpMessenger(string serverAddress, int serverPort, string connectionId);
}
