/*
 * Scoped event with no data; the private constructor leaves Instance as its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class StylesCalculationRequested : IScopedEvent
{
    private StylesCalculationRequested()
    {
    }

    public static StylesCalculationRequested Instance { get; } = new();
}
