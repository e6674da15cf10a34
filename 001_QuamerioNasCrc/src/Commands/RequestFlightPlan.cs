/*
 * Resolves a typed flight ID to an aircraft ID and publishes a FlightPlanRequested event for it.
 * The handler tests the input in a fixed order: CID, beacon code, known aircraft ID, then
 * aircraft-ID shape. The first test that matches decides the outcome, and a failed lookup or an
 * input that matches nothing throws a CommandValidationException instead.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.FlightPlans;

namespace Quamerio.Nas.Crc.Commands;

[ExcludeFromCodeCoverage]
public static partial class RequestFlightPlan
{
    public record Command(string FlightId) : ICommand, IRequireServerSessionStarted;

    public partial class Handler : ICommandHandler<Command>
    {
        private readonly IFlightPlanRepository mFlightPlanRepository;

        public Handler(IFlightPlanRepository flightPlanRepository)
        {
            this.mFlightPlanRepository = flightPlanRepository;
        }

        [GeneratedRegex(@"^\d\d[0-9A-Z]$")]
        private static partial Regex CidRegex();

        [GeneratedRegex(@"^\d\d\d\d$")]
        private static partial Regex BeaconCodeRegex();

        [GeneratedRegex(@"^[A-Z\d\-]{2,10}$")]
        private static partial Regex AircraftIdRegex();

        /// <summary>
        /// This method is not async, so each validation exception reaches the caller directly
        /// instead of coming back in a faulted task.
        /// </summary>
        public Task HandleAsync(Command command)
        {
            // Any three-character input such as "12A" or "123" takes this branch, so it never
            // reaches the aircraft-ID branches, even when the CID lookup fails.
            if (CidRegex().IsMatch(command.FlightId))
            {
                var flightPlan = mFlightPlanRepository.FindByCid(command.FlightId);
                if (flightPlan is not null)
                {
                    EventBus.Publish(this, new FlightPlanRequested(flightPlan.AircraftId));
                }
                else
                {
                    throw new CommandProcessing.CommandValidationException("Flight plan not found.");
                }
            }
            else if (BeaconCodeRegex().IsMatch(command.FlightId))
            {
                // The input is exactly four digits and is parsed to an int, so "0123" is looked up
                // as 123.
                var flightPlan = mFlightPlanRepository.FindByBeaconCode(int.Parse(command.FlightId));
                if (flightPlan is not null)
                {
                    EventBus.Publish(this, new FlightPlanRequested(flightPlan.AircraftId));
                }
                else
                {
                    throw new CommandProcessing.CommandValidationException("Flight plan not found.");
                }
            }
            else if (mFlightPlanRepository.Exists(command.FlightId))
            {
                EventBus.Publish(this, new FlightPlanRequested(command.FlightId));
            }
            else if (AircraftIdRegex().IsMatch(command.FlightId))
            {
                EventBus.Publish(this, new FlightPlanRequested(command.FlightId));
            }
            else
            {
                throw new CommandProcessing.CommandValidationException("Invalid flight ID.");
            }

            return Task.CompletedTask;
        }
    }
}
