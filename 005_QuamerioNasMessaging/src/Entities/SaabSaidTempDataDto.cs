/*
 * Carries one item of the given type with a location, optional preset, two optional text lines and
 * optional area, in MessagePack.
 */
using MessagePack;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Keys 0 to 6 fix array slots; nullable fields may travel as nil.
/// </summary>
[MessagePackObject]
public record SaabSaidTempDataDto(
    [property: Key(0)] string Id,
    [property: Key(1)] int? PresetId,
    [property: Key(2)] SaabSaidTempDataType Type,
    [property: Key(3)] GeoPoint Location,
    [property: Key(4)] string? Line1,
    [property: Key(5)] string? Line2,
    [property: Key(6)] GeoRegion? Area
) : IEntity;
