/*
 * Sends a private message through the network hub and raises local events for it, with the
 * recipient deciding what happens. A message addressed to the current session's own callsign is
 * not sent over the network but is reported locally as both sent and received.
 */
using System;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Commands;

public static class SendPrivateMessage
{
    public record Command(string To, string Text) : ICommand, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;
        private readonly ISessionManager mSessionManager;

        public Handler(INetworkClient networkClient, ISessionManager sessionManager)
        {
            mNetworkClient = networkClient;
            mSessionManager = sessionManager;
        }

        public async Task HandleAsync(Command command)
        {
            // String equality here is ordinal and case-sensitive, so a callsign that differs only
            // in case counts as another recipient.
            var toSelf = command.To == mSessionManager.CurrentSession.Callsign;
            if (!toSelf)
            {
                await mNetworkClient.Hub.SendPrivateMessage(command.To, command.Text);
            }

            if (!command.To.Equals("fp", StringComparison.InvariantCultureIgnoreCase))
            {
                // Don't publish events for messages to the FP system
                EventBus.Publish(this, new PrivateMessageSent(command.To, command.Text));
            }

            // Runs after the sent event, so listeners see sent before received.
            if (toSelf)
            {
                EventBus.Publish(this, new PrivateMessageReceived(command.To, command.Text));
            }
        }
    }
}
