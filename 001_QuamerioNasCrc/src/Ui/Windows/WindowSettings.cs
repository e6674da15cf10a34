/*
 * Holds a window's display state (scale, visibility, bounds, maximized and title-bar flags) for
 * Newtonsoft.Json serialization.
 */
using Quamerio.Nas.Crc.Ui.Windows.LayoutManager;

namespace Quamerio.Nas.Crc.Ui.Windows;

public class WindowSettings
{
    public double ScaleFactor { get; set; } = 1.0;
    public bool IsVisible { get; set; } = false;

    /// <summary>
    /// Bounds is read and written through RectConverter.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(RectConverter))]
    public Rect Bounds { get; set; }

    public bool IsMaximized { get; set; }
    public bool ShowTitleBar { get; set; }
}
