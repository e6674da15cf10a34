/*
 * Extension methods on WindowSides that map an integer wParam code to a side, give an edge's
 * opposite and give an edge's two perpendicular neighbours; any other input throws
 * ArgumentOutOfRangeException.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Windows;

public static class WindowSidesExtensions
{
    /// <summary>
    /// The receiver is ignored and the result depends only on wParam: for example, 6 gives Bottom,
    /// 4 gives TopLeft, and 0 or 10 throws.
    /// </summary>
    public static WindowSides FromWParam(this WindowSides side, int wParam) =>
        wParam switch
        {
            1 => WindowSides.Left,
            2 => WindowSides.Right,
            3 => WindowSides.Top,
            6 => WindowSides.Bottom,
            4 => WindowSides.TopLeft,
            5 => WindowSides.TopRight,
            7 => WindowSides.BottomLeft,
            8 => WindowSides.BottomRight,
            9 => WindowSides.All,
            _ => throw new ArgumentOutOfRangeException(nameof(wParam)),
        };

    /// <summary>
    /// Works only for the four edges, so corners and All throw.
    /// </summary>
    public static WindowSides OppositeSide(this WindowSides side) =>
        side switch
        {
            WindowSides.Left => WindowSides.Right,
            WindowSides.Right => WindowSides.Left,
            WindowSides.Top => WindowSides.Bottom,
            WindowSides.Bottom => WindowSides.Top,
            _ => throw new ArgumentOutOfRangeException(nameof(side)),
        };

    /// <summary>
    /// Left and Right give (Top, Bottom), and Top and Bottom give (Left, Right); corners and All
    /// throw.
    /// </summary>
    public static (WindowSides one, WindowSides two) AdjacentSides(this WindowSides side) =>
        side switch
        {
            WindowSides.Left => (WindowSides.Top, WindowSides.Bottom),
            WindowSides.Right => (WindowSides.Top, WindowSides.Bottom),
            WindowSides.Top => (WindowSides.Left, WindowSides.Right),
            WindowSides.Bottom => (WindowSides.Left, WindowSides.Right),
            _ => throw new ArgumentOutOfRangeException(nameof(side)),
        };
}
