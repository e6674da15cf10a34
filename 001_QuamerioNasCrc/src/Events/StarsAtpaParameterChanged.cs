namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when an ATPA parameter of a STARS display changes.
/// </summary>
public sealed class StarsAtpaParameterChanged : IScopedEvent
{
    private StarsAtpaParameterChanged() { }

    public static StarsAtpaParameterChanged Instance { get; } = new();
}
