using MessagePack;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents the line number information for a STARS aircraft.
/// </summary>
[MessagePackObject]
public record StarsLineNumberDto([property: Key(0)] string AircraftId, [property: Key(1)] int Number) : IEntity;
