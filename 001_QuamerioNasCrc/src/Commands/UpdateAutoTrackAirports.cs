/*
 * Sends a position's auto-track airport list to the network hub, which returns the resulting list,
 * and turns that result into a notification text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Commands;

public static class UpdateAutoTrackAirports
{
    public record Command(string PositionId, List<string> AirportIds)
        : ICommand, IRequireNonObserverServerSession, IRequireServerSessionStarted;

    public class Handler : ICommandHandler<Command>
    {
        private readonly INetworkClient mNetworkClient;

        public Handler(INetworkClient networkClient)
        {
            mNetworkClient = networkClient;
        }

        public async Task HandleAsync(Command command)
        {
            var updatedList =
                await mNetworkClient.Hub.UpdateAutoTrackAirports(
                    new UpdateAutoTrackAirportsDto(command.PositionId, command.AirportIds));

            string msg;
            // An empty request list gives wording without now, so the message reads as a report of
            // the current list rather than a change.
            if (command.AirportIds.Count > 0)
            {
                // The returned list, not the requested one, is sorted with the default string
                // comparer and joined, so a result of KSEA and KPDX reads KPDX, KSEA.
                msg = updatedList.Count > 0
                    ? $"The auto-track airport list now contains: {string.Join(", ", updatedList.OrderBy(id => id))}"
                    : $"The auto-track airport list is now empty.";
            }
            else
            {
                msg = updatedList.Count > 0
                    ? $"The auto-track airport list contains: {string.Join(", ", updatedList.OrderBy(id => id))}"
                    : $"The auto-track airport list is empty.";
            }

            EventBus.Notify(msg);
        }
    }
}
