/*
 * Euclidean distance between integer points: (0,0) to (3,4) gives 5.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Utils;

public static class PointExtensions {
    public static double DistanceTo(this Point pointA, Point pointB) {
        return Math.Sqrt(Math.Pow(Math.Abs(pointA.X - pointB.X), 2) + Math.Pow(Math.Abs(pointA.Y - pointB.Y), 2));
    }
}
