namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the range rings of an RWC have changed.
/// </summary>
public sealed class RangeRingsChanged : IScopedEvent
{
    /// <summary>
    /// Private constructor; the event has no fields, so Instance is shared by all publishers.
    /// </summary>
    private RangeRingsChanged()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static RangeRingsChanged Instance { get; } = new();
}
