/*
 * Holds a ground target's identity, type, position, heading, optional track, beacon codes and
 * destination as an immutable record for MessagePack transport.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// The integer keys fix each field's position in the serialized array, so renumbering a key breaks
/// reading data that was already serialized.
/// </summary>
[MessagePackObject]
public record GroundTargetDto(
    [property: Key(0)] string AircraftId,
    [property: Key(1)] VoiceType VoiceType,
    [property: Key(2)] string TypeCode,
    [property: Key(3)] bool IsHeavy,
    [property: Key(4)] GeoPoint Location,
    [property: Key(5)] double TrueHeading,
    [property: Key(6)] double? TrueGroundTrack,
    [property: Key(7)] int? ReportedBeaconCode,
    [property: Key(8)] int? AssignedBeaconCode,
    [property: Key(9)] string? Destination
) : IEntity;
