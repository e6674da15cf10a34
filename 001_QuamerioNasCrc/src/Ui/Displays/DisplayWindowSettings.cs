namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// The saved settings of one display window: the displays it holds.
/// </summary>
public class DisplayWindowSettings
{
    public List<DisplaySettings> DisplaySettings { get; } = [];
}
