/*
 * Names the eight edges and corners clockwise, starting at top-left.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

public enum ResizeOperation
{
    TopLeft,
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left
}
