/*
 * MessagePack record naming a clicked track ID and its geographic location.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Commands;

[MessagePackObject]
public record StarsClickedItem([property: Key(0)] string TrackId, [property: Key(1)] GeoPoint Location);
