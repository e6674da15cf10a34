using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// The part of a STARS track's state kept per TCP and shared by every scope signed into that TCP.
/// A null field means the value was never set, so the receiver keeps its own; IsQueriedUntil is
/// copied as is, a null ending the query.
/// </summary>
[MessagePackObject]
public record StarsTrackSharedState(
    [property: Key(0)] bool? ForceFdb,
    [property: Key(1)] bool? IsHighlighted,
    [property: Key(2)] LeaderDirection? LeaderDirection,
    [property: Key(3)] DateTime? IsQueriedUntil,
    [property: Key(4)] bool? WasPreviouslyOwned,
    [property: Key(5)] StarsTpaType? TpaType,
    [property: Key(6)] double? TpaSize,
    [property: Key(7)] bool? IsRecentlyAcceptedIncomingPointout);
