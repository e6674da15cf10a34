using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
///     A transport entity for a CRR group in ERAM.
/// </summary>
[MessagePackObject]
public record EramCrrGroupDto(
    [property: Key(0)] string Label,
    [property: Key(1)] CrrColor Color,
    [property: Key(2)] GeoPoint Location) : IEntity;
