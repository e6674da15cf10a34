using MessagePack;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A transport entity representing a potential conflict between two aircraft in ERAM.
/// </summary>
[MessagePackObject]
public record EramShortTermConflictDto(
    [property: Key(0)] string Id,
    [property: Key(1)] string AircraftIdA,
    [property: Key(2)] string AircraftIdB) : IEntity
{
    /// <summary>
    /// Checks if the given aircraft ID is involved in this potential conflict.
    /// </summary>
    public bool Involves(string aircraftId)
    {
        // String == compares ordinal values, so IDs must match case exactly; a null argument
        // matches only a null ID.
        return AircraftIdA == aircraftId || AircraftIdB == aircraftId;
    }

    /// <summary>
    ///     Checks if this potential conflict is between the two specified aircraft IDs,
    ///     in either order.
    /// </summary>
    public bool IsBetween(string aircraftIdA, string aircraftIdB)
    {
        // Checking both orders makes IsBetween(x, y) equal IsBetween(y, x).
        return (AircraftIdA == aircraftIdA && AircraftIdB == aircraftIdB) ||
               (AircraftIdA == aircraftIdB && AircraftIdB == aircraftIdA);
    }
};
