using MessagePack;

namespace Quamerio.Nas.Common;

/// <summary>
/// Models a reference to a sector within a facility, optionally with a subset ID.
/// </summary>
[MessagePackObject(false)]
public record SectorSpec([property: Key(0)] string FacilityId, [property: Key(1)] int? Subset, [property: Key(2)] string SectorId);
