namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the area of an RWC has changed.
/// </summary>
public sealed class StarsAreaChanged : IScopedEvent
{
    /// <summary>
    /// Private constructor; the event has no fields, so Instance is shared by all publishers.
    /// </summary>
    private StarsAreaChanged()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static StarsAreaChanged Instance { get; } = new();
}
