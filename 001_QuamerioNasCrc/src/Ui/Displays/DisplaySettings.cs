namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// The saved settings of one display in a display window; each display type derives its own.
/// </summary>
public abstract class DisplaySettings
{
    /// <summary>
    /// A transient display is dropped when the profile is saved.
    /// </summary>
    public bool IsTransient { get; set; }
}
