/*
 * Sends a broadcast text through the network hub and then publishes a local event with the same
 * text.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Commands;

public static class SendVnasBroadcastMessage
{
    public record Command(string Text) : ICommand, IRequireSupervisorPrivileges, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.SendVnasBroadcastMessage(command.Text);
            // Published only after the hub call completes; if that call throws, no event is
            // raised.
            EventBus.Publish(this, new VnasBroadcastMessageSent(command.Text));
        }
    }
}
