namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the local operating initials are updated.
/// </summary>
public sealed class AsdexOperatingInitialsUpdated : IScopedEvent
{
    /// <summary>
    /// Private so no other instance exists; subscribers get the same stateless Instance every time.
    /// </summary>
    private AsdexOperatingInitialsUpdated()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static AsdexOperatingInitialsUpdated Instance { get; } = new();
}
