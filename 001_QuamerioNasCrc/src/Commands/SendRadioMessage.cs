/*
 * Sends a radio transmission text through the network hub, prefixing it with the selected aircraft
 * and refusing it when no frequency is set to transmit.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Voice;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Commands;

public static class SendRadioMessage
{
    public record Command(string Text) : ICommand, IRequireActiveServerSession, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;
        private readonly ISessionManager mSessionManager;
        private readonly IVoiceManager mVoiceManager;

        public Handler(INetworkClient networkClient, ISessionManager sessionManager, IVoiceManager voiceManager)
        {
            mNetworkClient = networkClient;
            mSessionManager = sessionManager;
            mVoiceManager = voiceManager;
        }

        public async Task HandleAsync(Command command)
        {
            var text = command.Text;
            if (!string.IsNullOrEmpty(mSessionManager.CurrentSession.SelectedAircraftId))
            {
                // With a selected aircraft of N123 and text climb, the sent text becomes N123,
                // climb.
                text = mSessionManager.CurrentSession.SelectedAircraftId + ", " + text;
            }

            if (!mVoiceManager.IsAnyFrequencyTransmitEnabled)
            {
                // The check runs before any network call, so a refused message sends nothing and
                // publishes no event.
                throw new CommandValidationException("Not transmitting on any frequencies.");
            }

            await mNetworkClient.Hub.SendRadioMessage(text);
            // The event carries the prefixed text, matching what was sent.
            EventBus.Publish(this, new RadioMessageSent(text));
        }
    }
}
