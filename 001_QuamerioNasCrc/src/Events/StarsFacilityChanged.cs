namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the facility of an RWC has changed.
/// </summary>
public sealed class StarsFacilityChanged : IScopedEvent
{
    /// <summary>
    /// Private constructor; the event has no fields, so Instance is shared by all publishers.
    /// </summary>
    private StarsFacilityChanged()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static StarsFacilityChanged Instance { get; } = new();
}
