using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a hold bar on a taxiway.
/// </summary>
/// <param name="Id">A unique ID for the hold bar.</param>
/// <param name="Points">The points that make up the hold bar, in order.</param>
/// <param name="Status">The current status of the hold bar.</param>
[MessagePackObject]
public record AsdexHoldBarDto(
	[property: Key(0)] string Id,
	[property: Key(1)] List<GeoPoint> Points,
	[property: Key(2)] AsdexHoldBarStatus Status) : IEntity;
