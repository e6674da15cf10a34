/*
 * MessagePack record pairing a facility ID with a position ID.
 */
using MessagePack;

namespace Quamerio.Nas.Messaging.Commands;

[MessagePackObject]
public record SecondaryPositionDto([property: Key(0)] string FacilityId, [property: Key(1)] string PositionId);
