/*
 * Carries one aircraft target's location, past locations, true heading, optional ground track and
 * ground speed as a MessagePack message.
 */
using MessagePack;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Integer keys fix each field's array slot, so renumbering keys breaks exchange with existing
/// peers.
/// </summary>
[MessagePackObject]
public record SaabSaidTargetDto(
    [property: Key(0)] string AircraftId,
    [property: Key(1)] GeoPoint Location,
    [property: Key(2)] List<GeoPoint> HistoryLocations,
    [property: Key(3)] double TrueHeading,
    [property: Key(4)] double? TrueGroundTrack,
    [property: Key(5)] int GroundSpeed
) : IEntity;
