/*
 * Forwards a controller-info request for one callsign to the network hub. The handler keeps the
 * injected client, awaits the hub call with the callsign unchanged, and adds no validation and no
 * event.
 */
using System.Diagnostics.CodeAnalysis;
using Quamerio.Nas.Crc.Networking;

namespace Quamerio.Nas.Crc.Commands;

[ExcludeFromCodeCoverage]
public static class RequestControllerInfo
{
    public record Command(string Callsign) : ICommand, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            this.mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            await mNetworkClient.Hub.RequestControllerInfo(command.Callsign);
        }
    }
}
