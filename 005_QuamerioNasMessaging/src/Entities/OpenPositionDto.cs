using MessagePack;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A dto for individual open positions.
/// </summary>
/// <param name="Id">The ID of the position.</param>
/// <param name="Callsign">The callsign of the position.</param>
/// <param name="Frequency">The position's radio frequency.</param>
/// <param name="IsActive">Whether the position is active.</param>
/// <param name="IsPrimary">Whether the position is primary controller.</param>
/// <param name="FacilityId">The ID of the position's facility.</param>
/// <param name="RadarFacilityId">The ID of position's radar facility.</param>
/// <param name="CaatsAccId">The ID of position's associated CAATS ARTCC.</param>
/// <param name="FacilityName">The name of the position's facility.</param>
/// <param name="Type">The position type.</param>
/// <param name="Role">The position role.</param>
/// <param name="Name">The position name.</param>
/// <param name="Subset">The position subset.</param>
/// <param name="SectorId">The position sector ID.</param>
/// <param name="PrimaryHandoffString">The position's primary handoff string.</param>
/// <param name="ValidHandoffStrings">The position's valid handoff strings.</param>
[MessagePackObject]
public record OpenPositionDto(
    [property: Key(0)] string Id,
    [property: Key(1)] string Callsign,
    [property: Key(2)] int? Frequency,
    [property: Key(3)] bool IsActive,
    [property: Key(4)] bool IsPrimary,
    [property: Key(5)] string FacilityId,
    [property: Key(6)] string? RadarFacilityId,
    [property: Key(7)] string CaatsAccId,
    [property: Key(8)] string? FacilityName,
    [property: Key(9)] PositionType Type,
    [property: Key(10)] PositionRole Role,
    [property: Key(11)] string Name,
    [property: Key(12)] int? Subset,
    [property: Key(13)] string SectorId,
    [property: Key(14)] string? RadioName,
    [property: Key(15)] string? RealName,
    [property: Key(16)] string PrimaryHandoffString,
    [property: Key(17)] List<string> ValidHandoffStrings,
    [property: Key(18)] string PositionId
) : IEntity;
