/*
 * Forwards an aircraft's voice type to the network hub; nothing is validated or published locally,
 * so the handler's only effect is the hub call, and any exception it raises passes straight to the
 * caller.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Commands;

public static class SetVoiceType
{
    public record Command(string AircraftId, VoiceType VoiceType) : ICommand, IRequireActiveServerSession, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.SetVoiceType(command.AircraftId, command.VoiceType);
        }
    }
}
