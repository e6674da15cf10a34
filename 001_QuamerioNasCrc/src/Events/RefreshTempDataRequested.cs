namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the temporary data of an RWC needs to be refreshed, like for a runway addition/removal.
/// </summary>
public sealed class RefreshTempDataRequested : IScopedEvent
{
    /// <summary>
    /// Private so that Instance stays the only object; the event carries no data, so one shared
    /// instance serves every publish.
    /// </summary>
    private RefreshTempDataRequested()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static RefreshTempDataRequested Instance { get; } = new();
}
