/*
 * Connects to a server by URL and exposes a hub plus four flags, one per connection phase.
 */
namespace Quamerio.Nas.Crc.Networking;

using System.Threading.Tasks;
using Quamerio.Nas.Messaging.Clients;

public interface INetworkClient
{
    public bool IsConnecting { get; }
    public bool IsConnected { get; }
    public bool IsDisconnecting { get; }
    public bool IsDisconnected { get; }

    public IClientHub Hub { get; }

    public Task Connect(string serverUrl);
    public Task Disconnect();
}
