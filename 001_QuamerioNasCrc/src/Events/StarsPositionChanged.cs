namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the position of an RWC has changed.
/// </summary>
public sealed class StarsPositionChanged : IScopedEvent
{
    /// <summary>
    /// Private constructor; the event has no fields, so Instance is shared by all publishers.
    /// </summary>
    private StarsPositionChanged()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static StarsPositionChanged Instance { get; } = new();
}
