using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Facilities nest through ChildFacilities to form a tree. Each per-system configuration is null
/// when the facility does not use that system. The four list members are required despite their
/// empty defaults, so every object initializer must assign them. Whatever it assigns replaces the
/// default list, and all members are init-only. An instance therefore keeps the list references it
/// was built with, though those lists can still be modified.
/// </summary>
public class Facility
{
    /// <summary>
    /// Identifier for the facility
    /// </summary>
    /// <example>ZLC, ZLC_17_CTR, or ZKC15</example>
    public required string Id { get; init; }

    /// <summary>
    /// Type of facility
    /// </summary>
    /// <example>Center</example>
    public required FacilityType Type { get; init; }

    /// <summary>
    /// Name of the facility
    /// </summary>
    /// <example>Salt Lake Center</example>
    public required string Name { get; init; }

    /// <summary>
    /// ERAM configuration for the facility. Null if facility does not use ERAM.
    /// </summary>
    public EramConfiguration? EramConfiguration { get; init; }

    /// <summary>
    /// EDST configuration for the facility
    /// </summary>
    public EdstConfiguration? EdstConfiguration { get; init; }

    /// <summary>
    /// STARS configuration for the facility. Null if facility does not use STARS.
    /// </summary>
    public StarsConfiguration? StarsConfiguration { get; init; }

    /// <summary>
    /// TowerCab configuration for the facility. Null if facility does not use TowerCab.
    /// </summary>
    public TowerCabConfiguration? TowerCabConfiguration { get; init; }

    /// <summary>
    /// SAID configuration for the facility. Null if facility does not use SAID.
    /// </summary>
    public Said.SaidConfiguration? SaidConfiguration { get; init; }

    /// <summary>
    /// ASDEX configuration for the facility. Null if facility does not use ASDEX.
    /// </summary>
    public AsdexConfiguration? AsdexConfiguration { get; init; }

    /// <summary>
    /// TDLS configuration for the facility. Null if facility does not use TDLS.
    /// </summary>
    public TdlsConfiguration? TdlsConfiguration { get; init; }

    /// <summary>
    /// Flight strips configuration for the facility. Null if facility does not use flight strips.
    /// </summary>
    public FlightStripsConfiguration? FlightStripsConfiguration { get; init; }

    /// <summary>
    /// List of IDs of facilities that are considered neighbors (e.g., those to our east and west for ARTCCs)
    /// </summary>
    public required List<string> NeighboringFacilityIds { get; init; } = [];

    /// <summary>
    /// List of IDs of controlling facilities that are not controlled by the vNAS
    /// </summary>
    public required List<string> NonNasFacilityIds { get; init; } = [];

    /// <summary>
    /// List of child facilities
    /// </summary>
    public required List<Facility> ChildFacilities { get; init; } = [];

    /// <summary>
    /// List of controlling positions at the facility
    /// </summary>
    public required List<Position> Positions { get; init; } = [];
}
