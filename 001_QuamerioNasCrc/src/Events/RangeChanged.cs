namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the range is changed by a non-scroll gesture.
/// </summary>
public sealed class RangeChanged : IScopedEvent
{
    /// <summary>
    /// Carries no payload, so Instance is the only instance ever created.
    /// </summary>
    private RangeChanged() {}
    public static RangeChanged Instance { get; } = new();
}
