/*
 * Carries no data; the private constructor leaves Instance as the only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class ActiveGeoMapChanged : IScopedEvent
{
    private ActiveGeoMapChanged() { }

    public static ActiveGeoMapChanged Instance { get; } = new();
}
