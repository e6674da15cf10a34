namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// An ASDE-X safety logic alert. An alert naming no runways applies to every runway.
/// </summary>
[MessagePackObject]
public record AsdexAlertDto(
    [property: Key(0)] string Id,
    [property: Key(1)] List<string> RunwayIds,
    [property: Key(2)] List<string> AircraftIds,
    [property: Key(3)] List<string> MessageLines,
    [property: Key(4)] List<AsdexAuralAlert> AuralAlerts,
    [property: Key(5)] bool PlayAuralAlert) : IEntity;
