using Quamerio.Nas.Crc.Ui.Displays.Stars;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when anything in <see cref="WxTogglesTracks"/> is updated.
/// </summary>
public sealed class StarsWxTogglesChanged : IScopedEvent
{
    /// <summary>
    /// Holds no toggle values, so handlers read the current state themselves when notified.
    /// </summary>
    private StarsWxTogglesChanged() {}
    public static StarsWxTogglesChanged Instance { get; } = new();
}
