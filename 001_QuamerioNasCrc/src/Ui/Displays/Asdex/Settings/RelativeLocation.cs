/*
 * Stores an item's position as a margin from the nearer edge on each axis, so GetLocation can
 * place it again at a different display size.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

public class RelativeLocation
{
    public int? LeftMargin { get; init; }
    public int? RightMargin { get; init; }
    public int? TopMargin { get; init; }
    public int? BottomMargin { get; init; }

    public RelativeLocation()
    { }

    /// <summary>
    /// Ties go to the bottom and right. Those margins include the item's size: display height 1000,
    /// item at y 700 with height 100 gives BottomMargin 300, and GetLocation at height 1200 returns
    /// y 900.
    /// </summary>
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

    public Point GetLocation(Size displaySize)
    {
        var location = new Point();

        if (LeftMargin != null)
        {
            location.X = LeftMargin.Value;
        }
        else
        {
            // When neither margin on an axis is set, as after the parameterless constructor, Value
            // throws InvalidOperationException.
            location.X = displaySize.Width - RightMargin!.Value;
        }

        if (TopMargin != null)
        {
            location.Y = TopMargin.Value;
        }
        else
        {
            location.Y = displaySize.Height - BottomMargin!.Value;
        }

        return location;
    }
}
