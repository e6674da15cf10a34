using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Commands;

/// <summary>
/// Contains data that can be used to update the shared portions of a track's state.
/// </summary>
[MessagePackObject]
public record UpdateStarsSharedTrackStateDto(
    [property: Key(0)] string FacilityId,
    [property: Key(1)] string TcpId,
    [property: Key(2)] string TrackId,
    [property: Key(3)] string AircraftId,
    [property: Key(4)] bool ForceFdb,
    [property: Key(5)] bool IsHighlighted,
    [property: Key(6)] LeaderDirection LeaderDirection,
    [property: Key(7)] DateTime? IsQueriedUntil,
    [property: Key(8)] bool WasPreviouslyOwned,
    [property: Key(9)] StarsTpaType TpaType,
    [property: Key(10)] double TpaSize,
    [property: Key(11)] bool IsRecentlyAcceptedIncomingPointout);
