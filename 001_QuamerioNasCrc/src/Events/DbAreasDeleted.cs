using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when a <see cref="GeoRegion" /> is deleted by the user.
/// </summary>
/// <param name="Areas">The areas that have been deleted.</param>
public record DbAreasDeleted(GeoRegion[] Areas) : IScopedEvent;
