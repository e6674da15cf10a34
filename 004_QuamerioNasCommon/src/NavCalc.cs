namespace Quamerio.Nas.Common;

/// <summary>
/// Heading and bearing arithmetic in degrees.
/// </summary>
public static class NavCalc
{
    /// <summary>
    /// Brings a heading into [0, 360).
    /// </summary>
    public static double NormalizeHeading(double heading)
    {
        heading %= 360.0;
        return heading < 0 ? heading + 360.0 : heading;
    }

    public static int NormalizeHeading(int heading)
    {
        heading %= 360;
        return heading < 0 ? heading + 360 : heading;
    }

    public static double ReciprocalHeading(double heading) => NormalizeHeading(heading + 180.0);

    /// <summary>
    /// The smallest angle between two headings, from 0 to 180.
    /// </summary>
    public static double HeadingDelta(double a, double b)
    {
        var delta = Math.Abs(NormalizeHeading(a) - NormalizeHeading(b));
        return delta > 180.0 ? 360.0 - delta : delta;
    }

    /// <summary>
    /// Splits a distance along a heading into its east (x) and north (y) parts.
    /// </summary>
    public static void GetDeltas(double distance, double heading, out double dx, out double dy)
    {
        var radians = GeoCalc.DegreesToRadians(heading);
        dx = distance * Math.Sin(radians);
        dy = distance * Math.Cos(radians);
    }

    public static double BearingBetween(GeoPoint from, GeoPoint to) => BearingBetween(from, to, 1.0, 0.0);

    public static double BearingBetween(GeoPoint from, GeoPoint to, double scaleFactor) => BearingBetween(from, to, scaleFactor, 0.0);

    /// <summary>
    /// Bearing on the flat chart, the inverse of <see cref="GeoPoint.AddVector(double, double, double, double)"/>:
    /// the magnetic variation is added back.
    /// </summary>
    public static double BearingBetween(GeoPoint from, GeoPoint to, double scaleFactor, double magVar)
    {
        var dx = (to.Lon - from.Lon) * scaleFactor;
        var dy = to.Lat - from.Lat;
        var bearing = GeoCalc.RadiansToDegrees(Math.Atan2(dx, dy));
        return NormalizeHeading(bearing + magVar);
    }
}
