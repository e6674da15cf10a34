/*
 * Sends a private message with fixed wording that asks one recipient to call on a given frequency.
 * It then publishes a ContactMeSent event that names only that recipient.
 */
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Commands;

[ExcludeFromCodeCoverage]
public static class SendContactMe
{
    public record Command(string To, string RadioName, string Frequency) : ICommand, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            this.mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            // For RadioName "Tower" and Frequency "118.300", the text starts "Please contact Tower
            // on 118.300." Both values are inserted verbatim.
            await mNetworkClient.Hub.SendPrivateMessage(command.To, $"Please contact {command.RadioName} on {command.Frequency}. Please do not respond via private message - use the frequency instead.");
            EventBus.Publish(this, new ContactMeSent(command.To));
        }
    }
}
