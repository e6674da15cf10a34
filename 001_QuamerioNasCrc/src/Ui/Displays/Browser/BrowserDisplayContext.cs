/*
 * Pairs a browser display's settings with the URL of its last successful navigation, which the
 * view updates.
 */
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Browser;

public class BrowserDisplayContext
{
  public BrowserDisplaySettings Settings { get; }

  public string? CurrentUrl { get; set; }

  public BrowserDisplayContext(BrowserDisplaySettings displaySettings)
  {
    Settings = displaySettings;
  }
}
