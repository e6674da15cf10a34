/*
 * Stores an item's position inside a display as distances from whichever display edges it sits
 * nearer to, so that GetLocation can rebuild a point for a display of a different size. The
 * constructor picks the anchors, and GetLocation reverses them.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// An X,Y location in a window relative to the window bounds; allows preserving Y-position when resizing window
/// </summary>
public class RelativeLocation
{
    public RelativeLocation()
    {

    }

    public RelativeLocation(Point topLeftPoint, Size itemSize, Size displaySize)
    {
        var topMargin = topLeftPoint.Y;
        var bottomMargin = displaySize.Height - topLeftPoint.Y - itemSize.Height;
        var leftMargin = topLeftPoint.X;
        var rightMargin = displaySize.Width - topLeftPoint.X - itemSize.Width;

        if (topMargin < bottomMargin)
        {
            TopMargin = topMargin;
        }
        else
        {
            // A tie goes to the bottom or right edge. Bottom and right values measure to the
            // item's top-left corner: Y=500 with height 100 in an 800-high display stores 300, and
            // a 1000-high display then gives Y=700.
            BottomMargin = bottomMargin + itemSize.Height;
        }

        if (leftMargin < rightMargin)
        {
            LeftMargin = leftMargin;
        }
        else
        {
            RightMargin = rightMargin + itemSize.Width;
        }
    }

    public int? LeftMargin { get; init; } = null;
    public int? RightMargin { get; init; } = null;
    public int? TopMargin { get; init; } = null;
    public int? BottomMargin { get; init; } = null;

    /// <summary>
    /// Expects one margin per axis to be set, as the point-based constructor guarantees.
    /// </summary>
    public Point GetLocation(Size displaySize)
    {
        var location = new Point();

        if (LeftMargin.HasValue)
        {
            location.X = LeftMargin.Value;
        }
        else
        {
            location.X = displaySize.Width - RightMargin.Value;
        }

        if (TopMargin.HasValue)
        {
            location.Y = TopMargin.Value;
        }
        else
        {
            location.Y = displaySize.Height - BottomMargin.Value;
        }
        return location;
    }
}
