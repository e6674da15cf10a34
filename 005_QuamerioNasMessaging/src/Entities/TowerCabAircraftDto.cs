using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// One aircraft on a facility's tower cab topic; altitudes are in feet.
/// </summary>
[MessagePackObject]
public record TowerCabAircraftDto(
    [property: Key(0)] string AircraftId,
    [property: Key(1)] VoiceType VoiceType,
    [property: Key(2)] string TypeCode,
    [property: Key(3)] bool IsHeavy,
    [property: Key(4)] GeoPoint Location,
    [property: Key(5)] double TrueHeading,
    [property: Key(6)] double? TrueGroundTrack,
    [property: Key(7)] double AltitudeTrue,
    [property: Key(8)] double AltitudeAgl
) : IEntity;
