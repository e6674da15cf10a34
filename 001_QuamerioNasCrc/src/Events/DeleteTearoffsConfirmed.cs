/*
 * Scoped event with no data; the private constructor leaves Instance as its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class DeleteTearoffsConfirmed : IScopedEvent
{
    private DeleteTearoffsConfirmed()
    {
    }

    public static DeleteTearoffsConfirmed Instance { get; } = new();
}
