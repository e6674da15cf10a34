namespace Quamerio.Nas.Crc.Ui.Windows.LayoutManager;

/// <summary>
/// A window's position and size in screen pixels.
/// </summary>
public record struct Rect(double X, double Y, double Width, double Height);
