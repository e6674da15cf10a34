using System;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>Helper methods for rendering display elements that can be click-and-dragged.</summary>
public static class AnchoredDisplayElementHelper
{
    #region Point -> actual render location (top-left)
    /// <summary>Determines the actual render location for the element based on anchored location.</summary>
    public static Point GetRenderLocation(Point anchoredLocation, Size size, StarsDisplayContext displayContext)
    {
        // Negative X counts from the right edge, then is clamped to keep a 10-pixel margin; e.g.
        // width 1000, X -100, element 200 wide gives 900, clamped to 790.
        int x = Math.Max(Math.Min(anchoredLocation.X < 0 ? displayContext.Size.Width + anchoredLocation.X : anchoredLocation.X, displayContext.Size.Width - size.Width - 10), 10);
        int y = anchoredLocation.Y < 0 ? displayContext.Size.Height + anchoredLocation.Y : anchoredLocation.Y;
        // The lower clamp runs last, so an element taller than the display sticks to the top
        // margin at 10.
        y = Math.Min(y, displayContext.Size.Height - size.Height - 10);
        y = Math.Max(y, 10);
        return new Point(x, y);
    }
    #endregion

    #region Actual render point -> anchored
    /// <summary>Converts an actual render point into an anchored point.</summary>
    public static Point ConvertToAnchoredPoint(Point point, StarsDisplayContext displayContext)
    {
        // Points past the middle are stored as negative offsets from the far edge, so elements
        // stay anchored to the nearest edge when the display is resized.
        int halfWidth = displayContext.Size.Width / 2;
        int halfHeight = displayContext.Size.Height / 2;

        int anchoredX = point.X;
        int anchoredY = point.Y;

        if (point.X > halfWidth)
        {
            anchoredX = point.X - displayContext.Size.Width;
        }

        if (point.Y > halfHeight)
        {
            anchoredY = point.Y - displayContext.Size.Height;
        }

        return new Point(anchoredX, anchoredY);
    }
    #endregion
}
