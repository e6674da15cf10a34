using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// An ERAM pointout of a track from one sector to another. Sectors compare by value, so a sector
/// spec built locally matches the one the server sent.
/// </summary>
[MessagePackObject]
public record EramPointout(
    [property: Key(0)] string Id,
    [property: Key(1)] SectorSpec From,
    [property: Key(2)] SectorSpec To,
    [property: Key(3)] bool IsAcknowledged,
    [property: Key(4)] bool IsRSideCleared)
{
    public bool IsFrom(SectorSpec? sector) => From == sector;

    public bool IsTo(SectorSpec? sector) => To == sector;

    public bool Involves(SectorSpec? sector) => IsFrom(sector) || IsTo(sector);

    /// <summary>
    /// True when either end lies outside the given facility.
    /// </summary>
    public bool IsInterFacilityFor(string facilityId) => From.FacilityId != facilityId || To.FacilityId != facilityId;
}
