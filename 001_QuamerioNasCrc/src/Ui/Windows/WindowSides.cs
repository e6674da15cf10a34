/*
 * Combinable side flags; no member has the value zero.
 */
namespace Quamerio.Nas.Crc.Ui.Windows;

[Flags]
public enum WindowSides
{
    Left = 1 << 0,
    Top = 1 << 1,
    Right = 1 << 2,
    Bottom = 1 << 3,
    TopLeft = Top | Left,
    TopRight = Top | Right,
    BottomLeft = Bottom | Left,
    BottomRight = Bottom | Right,
    /// <summary>
    /// All is 1|2|4|8 = 15, and TopLeft is 2|1 = 3.
    /// </summary>
    All = Top | Right | Bottom | Left,
}
