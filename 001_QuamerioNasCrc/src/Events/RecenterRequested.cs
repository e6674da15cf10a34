using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Scoped: only handlers registered under the publishing scope receive it.
/// </summary>
public record RecenterRequested(GeoPoint Center) : IScopedEvent;
