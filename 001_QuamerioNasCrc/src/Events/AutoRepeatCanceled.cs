/*
 * Global event with no data; the private constructor leaves Instance as its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class AutoRepeatCanceled : IGlobalEvent
{
    private AutoRepeatCanceled()
    {
    }

    public static AutoRepeatCanceled Instance { get; } = new();
}
