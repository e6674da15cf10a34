/*
 * Scoped event with no data; the private constructor leaves Instance as its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class AltitudeLimitsMenuRequested : IScopedEvent
{
    private AltitudeLimitsMenuRequested()
    {
    }

    public static AltitudeLimitsMenuRequested Instance { get; } = new();
}
