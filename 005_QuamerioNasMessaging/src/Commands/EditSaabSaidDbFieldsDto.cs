using MessagePack;

namespace Quamerio.Nas.Messaging.Commands;

/// <summary>
/// The data block fields of a Saab SAID track as edited by a controller. The beacon code travels as
/// typed text, empty when none.
/// </summary>
[MessagePackObject]
public record EditSaabSaidDbFieldsDto(
    [property: Key(0)] string FacilityId,
    [property: Key(1)] string TrackId,
    [property: Key(2)] string? Callsign,
    [property: Key(3)] string? BeaconCode,
    [property: Key(4)] string? Category,
    [property: Key(5)] string? AircraftType,
    [property: Key(6)] string? Fix,
    [property: Key(7)] string? Scratchpad1,
    [property: Key(8)] string? Scratchpad2);
