/*
 * Settings for a browser display: the starting address, an optional tab label, a zoom factor
 * defaulting to 1.0 and an OpenUrlsHere flag.
 */
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;

public class BrowserDisplaySettings : DisplaySettings
{
    public override DisplayType DisplayType => DisplayType.Browser;

    public string InitialUrl { get; set; } = null!;
    public string? Label { get; set; }
    public double ZoomFactor { get; set; } = 1.0d;
    public bool OpenUrlsHere { get; set; }
}
