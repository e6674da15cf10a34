/*
 * A scoped event with no data, published through its one shared Instance.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class ClearKeyPressed : IScopedEvent
{
    private ClearKeyPressed() { }

    public static ClearKeyPressed Instance { get; } = new();
}
