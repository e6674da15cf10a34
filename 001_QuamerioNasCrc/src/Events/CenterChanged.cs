/*
 * Stateless scoped event; one shared instance is sent, carrying no data.
 */
using Geo;

namespace Quamerio.Nas.Crc.Events;

public sealed class CenterChanged : IScopedEvent
{
    /// <summary>
    /// Private constructor keeps Instance the only object of this type.
    /// </summary>
    private CenterChanged() {}
    public static CenterChanged Instance { get; } = new();
}
