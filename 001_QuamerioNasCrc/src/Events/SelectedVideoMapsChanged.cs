namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the selected set of video maps is updated.
/// </summary>
public sealed class SelectedVideoMapsChanged : IScopedEvent
{
    /// <summary>
    /// The private constructor makes Instance the only object; the event carries no data.
    /// </summary>
    private SelectedVideoMapsChanged() {}
    public static SelectedVideoMapsChanged Instance { get; } = new();
}
