namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the available set of video maps is updated.
/// </summary>
public sealed class VisibleVideoMapListsChanged : IScopedEvent
{
    /// <summary>
    /// The private constructor leaves Instance as the single shared object, with no payload.
    /// </summary>
    private VisibleVideoMapListsChanged() {}
    public static VisibleVideoMapListsChanged Instance { get; } = new();
}
