// Stands in for the network's UDP endpoint beside the hub, on the HTTP server's port: it acknowledges
// each client's connection registration and takes its keep-alives. Minor entity updates would go out
// here, but nothing is simulated, so none are sent.
using System.Net;
using System.Net.Sockets;
using MessagePack;
using Quamerio.Nas.Messaging.Udp;

namespace NasServer.Hubs;

public static class UdpEndpoint
{
    public static void Start(IEnumerable<string> urls, CancellationToken token)
    {
        foreach (var port in urls.Select(u => new Uri(u).Port).Distinct())
        {
            _ = Listen(new UdpClient(new IPEndPoint(IPAddress.Any, port)), token);
        }
    }

    private static async Task Listen(UdpClient client, CancellationToken token)
    {
        using (client)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var result = await client.ReceiveAsync(token);
                    if (MessagePackSerializer.Deserialize<IUdpMessage>(result.Buffer) is RegisterConnection)
                    {
                        var reply = MessagePackSerializer.Serialize<IUdpMessage>(new AcknowledgeConnectionRegistration());
                        await client.SendAsync(reply, result.RemoteEndPoint, token);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (MessagePackSerializationException)
                {
                }
            }
        }
    }
}
