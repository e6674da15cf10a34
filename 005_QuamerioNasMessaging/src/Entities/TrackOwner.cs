using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// The controller position that owns a track (or is its handoff peer). ERAM owners have no subset;
/// STARS owners carry the subset and sector of their TCP.
/// </summary>
[MessagePackObject]
public record TrackOwner(
    [property: Key(0)] string Callsign,
    [property: Key(1)] string? FacilityId,
    [property: Key(2)] int? Subset,
    [property: Key(3)] string? SectorId,
    [property: Key(4)] TrackOwnerType Type)
{
    /// <summary>
    /// ERAM and STARS positions are NAS positions; owners from other systems are not.
    /// </summary>
    [IgnoreMember]
    public bool IsNasPosition => Type is TrackOwnerType.Eram or TrackOwnerType.Stars;

    public bool Matches(SectorSpec? sector) =>
        sector != null && FacilityId == sector.FacilityId && Subset == sector.Subset && SectorId == sector.SectorId;

    public bool Matches(string facilityId, Tcp tcp) =>
        FacilityId == facilityId && Subset == tcp.Subset && SectorId == tcp.SectorId;

    /// <summary>
    /// True for our own sector or any TCP consolidated to it.
    /// </summary>
    public bool Matches(SectorSpec? sector, IEnumerable<Tcp> tcps) =>
        sector != null && (Matches(sector) || tcps.Any(tcp => Matches(sector.FacilityId, tcp)));
}
