/*
 * Holds the weather station report list settings, extending the shared list-menu settings with
 * tearoff visibility, line count, font size and brightness, each starting from a default.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class WeatherStationReportViewSettings : ViewListMenuSettingsBase
{
    public bool ShowTearoffs { get; set; } = true;

    public int Lines { get; set; } = 5;

    /// <summary>
    /// Font Size
    /// </summary>
    public int FontSize { get; set; } = 2;

    /// <summary>
    /// Brightness/Intensity
    /// </summary>
    public int Brightness { get; set; } = 80;
}
