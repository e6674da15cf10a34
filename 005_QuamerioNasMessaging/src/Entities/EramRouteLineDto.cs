using System.Collections.Generic;
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
///     A transport entity representing an ERAM route line.
/// </summary>
[MessagePackObject]
public record EramRouteLineDto(
    [property: Key(0)] string AircraftId,
    [property: Key(1)] List<GeoPoint> Points,
    [property: Key(2)] bool IsToTermination) : IEntity;
