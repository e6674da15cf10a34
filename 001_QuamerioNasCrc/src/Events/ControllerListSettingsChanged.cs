/*
 * A global event with no data, reached only through its single shared Instance.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class ControllerListSettingsChanged : IGlobalEvent
{
    private ControllerListSettingsChanged() { }

    public static ControllerListSettingsChanged Instance { get; } = new();
}
