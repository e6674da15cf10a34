/*
 * Sends a broadcast message through the network hub, then publishes a BroadcastMessageSent event
 * that carries the same text.
 */
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Commands;

[ExcludeFromCodeCoverage]
public static class SendBroadcastMessage
{
    public record Command(string Text) : ICommand, IRequireSupervisorPrivileges,IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            this.mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.SendBroadcastMessage(command.Text);
            // Publishing follows the awaited send, so a failed send passes its exception to the
            // caller and the event is never published.
            EventBus.Publish(this, new BroadcastMessageSent(command.Text));
        }
    }
}
