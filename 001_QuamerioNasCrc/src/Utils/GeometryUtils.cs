using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

namespace Quamerio.Nas.Crc.Utils;

public static class GeometryUtils {
    /// <summary>
    /// Calculates the intersection point of a line and a rectangle.
    /// </summary>
    /// <param name="p1">The start point of the line.</param>
    /// <param name="p2">The end point of the line.</param>
    /// <param name="r">The rectangle.</param>
    public static PointF? GetLineRectangleIntersectionPoint(Point p1, Point p2, Rectangle r) {
        // Define the corner points of the rectangle
        Point a = r.Location;
        Point b = new(r.Right, r.Top);
        Point c = new(r.Right, r.Bottom);
        Point d = new(r.Left, r.Bottom);

        // Check intersection with each rectangle edge (AB, BC, CD, DA)
        return FindIntersection(p1, p2, a, b) ??
               FindIntersection(p1, p2, b, c) ??
               FindIntersection(p1, p2, c, d) ??
               FindIntersection(p1, p2, d, a);
    }

    /// <summary>
    /// Segment-segment test for p1-p2 against p3-p4, returning the crossing point only when it lies
    /// within both segments.
    /// </summary>
    public static PointF? FindIntersection(Point p1, Point p2, Point p3, Point p4) {
        float s1X = p2.X - p1.X;
        float s1Y = p2.Y - p1.Y;
        float s2X = p4.X - p3.X;
        float s2Y = p4.Y - p3.Y;

        // E = s1.y * s2.x - s1.x * s2.y
        float e = s1Y * s2X - s1X * s2Y;

        float s, t;
        // Float division by zero never throws, so this catch does not run for parallel segments; e
        // of zero yields infinity or NaN, and the range checks below then fail.
        try {
            s = (s2Y * (p1.X - p3.X) - s2X * (p1.Y - p3.Y)) / e;
        }
        catch {
            return null;
        }

        // t is the position along p3-p4, where 0 is p3 and 1 is p4.
        t = (s1Y * (p3.X - p1.X) + s1X * (p1.Y - p3.Y)) / -e;

        var retVal = new PointF(p1.X + s1X * s, p1.Y + s1Y * s);
        // For example, (0,0)-(10,0) against (5,-5)-(5,5) gives s=0.5 and t=0.5, which returns
        // (5,0).
        return s is >= 0 and <= 1 && t is >= 0 and <= 1
            ? retVal
            : null;
    }

    public static double DistanceBetween(PointF point1, PointF point2) {
        return Math.Sqrt(Math.Pow(point2.X - point1.X, 2) + Math.Pow(point2.Y - point1.Y, 2));
    }

    // Kind of bastardizing the beauty of code, but may increase performance anyways by avoiding redundant memory allocations and span-related method calls
    public static List<Point> GetCornerPoints(Rectangle rectangle) {
        const int CORNERS = 4;
        var points = new List<Point>(CORNERS);
        // SetCount makes the list report four elements so the span below can write them directly.
        CollectionsMarshal.SetCount(points, CORNERS); // Ensure the list has 4 elements
        var span = CollectionsMarshal.AsSpan(points); // Convert to span for fast access

        span[0] = rectangle.Location; // Top-left
        span[1] = new Point(rectangle.Right, rectangle.Top); // Top-right
        span[2] = new Point(rectangle.Right, rectangle.Bottom); // Bottom-right
        span[3] = new Point(rectangle.Left, rectangle.Bottom); // Bottom-left

        return points;
    }

    /// <summary>Get the center point of a rectangle</summary>
    /// <param name="rectangle">Rectangle to obtain the center from</param>
    /// <returns>Point that comprises the center of the given rectangle</returns>
    public static Point GetCenter(this Rectangle rectangle) {
        // Integer division rounds down, so a 5-pixel-wide rectangle at x=0 gives a center x of 2.
        return new Point(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2);
    }
}
