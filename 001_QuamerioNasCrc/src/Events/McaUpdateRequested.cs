/*
 * Scoped event with no data; the private constructor leaves Instance as its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class McaUpdateRequested : IScopedEvent
{
    private McaUpdateRequested()
    {
    }

    public static McaUpdateRequested Instance { get; } = new();
}
