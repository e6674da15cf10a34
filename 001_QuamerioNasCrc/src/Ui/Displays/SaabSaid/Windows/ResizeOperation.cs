/*
 * The eight corners and sides, listed clockwise from TopLeft.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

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
