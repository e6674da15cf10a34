/*
 * Sends a wallop text through the network hub and, once that call finishes without throwing,
 * publishes a local event carrying the same text.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Commands;

public static class SendWallopMessage
{
    public record Command(string Text) : ICommand, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.SendWallopMessage(command.Text);
            // Nothing here checks the text, so an empty string is sent and published as is.
            EventBus.Publish(this, new WallopMessageSent(command.Text));
        }
    }
}
