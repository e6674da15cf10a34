/*
 * Global event with no data; the private constructor leaves Instance as its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class NexradDataUpdated : IGlobalEvent
{
    private NexradDataUpdated()
    {
    }

    public static NexradDataUpdated Instance { get; } = new();
}
