/*
 * Sends ATC message text through the network hub and then announces it locally with an
 * AtcMessageSent event carrying the same text.
 */
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Commands;

public static class SendAtcMessage
{
    public record Command(string Text) : ICommand, IRequireNonObserverServerSession,IRequireServerSessionStarted;

    [ExcludeFromCodeCoverage]
    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            this.mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.SendAtcMessage(command.Text);
            // The event is published only after the awaited hub call completes, so if that call
            // throws, no AtcMessageSent is raised.
            EventBus.Publish(this, new AtcMessageSent(command.Text));
        }
    }
}
