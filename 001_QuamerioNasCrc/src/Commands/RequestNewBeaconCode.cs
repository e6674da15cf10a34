/*
 * Asks the network hub for a new beacon code for one aircraft ID. The handler only awaits the hub
 * call: it returns no result, publishes no event and does not validate the ID.
 */
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Commands;

[ExcludeFromCodeCoverage]
public static class RequestNewBeaconCode
{
    public record Command(string AircraftId) : ICommand, IRequireActiveServerSession,IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            this.mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.RequestNewBeaconCode(command.AircraftId);
        }
    }
}
