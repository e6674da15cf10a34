namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when one or more preference sets for ASDE-X are updated on the server that may
///     require the local state to be updated.
/// </summary>
public sealed class AsdexPrefSetsUpdated : IScopedEvent
{
    /// <summary>
    /// Private constructor keeps Instance the sole object; the event holds no state, so reusing it
    /// is enough.
    /// </summary>
    private AsdexPrefSetsUpdated()
    {
    }

    /// <summary>
    ///     The event instance.
    /// </summary>
    public static AsdexPrefSetsUpdated Instance { get; } = new();
}
