using MessagePack;

namespace Quamerio.Nas.Messaging.Commands
{
    /// <summary>
    /// Represents the airports for which auto-tracking should be enabled for a position.
    /// </summary>
    /// <param name="PositionId">The ID of the position.</param>
    /// <param name="AirportIds">The airport identifiers to enable auto-tracking for.</param>
    [MessagePackObject]
    public record UpdateAutoTrackAirportsDto(
        [property: Key(0)] string PositionId,
        [property: Key(1)] List<string> AirportIds);
}
