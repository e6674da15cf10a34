using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a temporary data element that is currently displayed on ASDE-X.
/// </summary>
/// <param name="Type">The type of temp data element.</param>
/// <param name="Location">The location of the product.</param>
/// <param name="Line1">The first line of text to display.</param>
/// <param name="Line2">The second line of text to display.</param>
[MessagePackObject]
public record AsdexTempDataDto(
	[property: Key(0)] string Id,
	[property: Key(1)] int? PresetId,
	[property: Key(2)] TempDataType Type,
	[property: Key(3)] GeoPoint Location,
	[property: Key(4)] string Line1,
	[property: Key(5)] string Line2,
	[property: Key(6)] GeoRegion Area) : IEntity;
