using Quamerio.Nas.Crc.Ui.Displays.Stars;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when anything in <see cref="SettingsTracks"/> is updated. Used to save the settings.
/// </summary>
public sealed class LeaderSettingsChanged : IScopedEvent
{
    /// <summary>
    /// Holds no changed values, so handlers must read the current settings themselves.
    /// </summary>
    private LeaderSettingsChanged() {}
    public static LeaderSettingsChanged Instance { get; } = new();
}
