using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a runway.
/// </summary>
/// <param name="Id">The runway's ID.</param>
/// <param name="Area">The area of the runway.</param>
/// <param name="IsClosed">Whether the runway is closed.</param>
[MessagePackObject]
public record AsdexRunwayDto(
	[property: Key(0)] string Id,
	[property: Key(1)] GeoRegion Area,
	[property: Key(2)] bool IsClosed);
