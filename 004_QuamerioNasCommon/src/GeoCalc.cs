/*
 * Converts distances between nautical miles, feet, statute miles and degrees, and measures
 * distances and line crossings between latitude/longitude points. Most helpers treat degrees as a
 * flat plane, where one degree is sixty nautical miles. CartesianDistance takes a scale factor,
 * such as LongitudeScalingFactor of a nearby point, to shrink longitude differences away from the
 * equator. GreatCircleDistance is the one spherical measure, and FindIntersection works on raw
 * degrees.
 */
namespace Quamerio.Nas.Common;

/// <summary>
/// Conversions and geometry on coordinate degrees (one degree of latitude is sixty nautical miles).
/// </summary>
public static class GeoCalc
{
    public const double FEET_PER_NAUTICAL_MILE = 6076.115;
    public const double FEET_PER_STATUTE_MILE = 5280.0;
    public const double NAUTICAL_MILES_PER_DEGREE = 60.0;
    /// <summary>
    /// Used only by GreatCircleDistance; because the radius is in nautical miles, so is its result.
    /// </summary>
    private const double EARTH_RADIUS_NM = 3440.065;

    public static double DegreesToRadians(this double degrees) => degrees * Math.PI / 180.0;

    public static double RadiansToDegrees(double radians) => radians * 180.0 / Math.PI;

    public static double NauticalMilesToDegrees(double nm) => nm / NAUTICAL_MILES_PER_DEGREE;

    public static double DegreesToNauticalMiles(double degrees) => degrees * NAUTICAL_MILES_PER_DEGREE;

    /// <summary>
    /// Example: 6076.115 feet is 1 nautical mile, which is 1/60 ≈ 0.0167 degrees.
    /// </summary>
    public static double FeetToDegrees(double feet) => NauticalMilesToDegrees(feet / FEET_PER_NAUTICAL_MILE);

    public static double DegreesToFeet(double degrees) => DegreesToNauticalMiles(degrees) * FEET_PER_NAUTICAL_MILE;

    public static double StatuteMilesToFeet(double sm) => sm * FEET_PER_STATUTE_MILE;

    /// <summary>
    /// Any unit other than statute miles or feet, including nautical miles, is taken as nautical
    /// miles.
    /// </summary>
    public static double ConvertDistanceToDegrees(double distance, DistanceUnits units) => units switch
    {
        DistanceUnits.StatuteMile => FeetToDegrees(StatuteMilesToFeet(distance)),
        DistanceUnits.Feet => FeetToDegrees(distance),
        _ => NauticalMilesToDegrees(distance)
    };

    /// <summary>
    /// The factor that turns a longitude difference at this point into the same scale as latitude.
    /// </summary>
    public static double LongitudeScalingFactor(this GeoPoint point) => Math.Cos(DegreesToRadians(point.Lat));

    public static double CartesianDistance(GeoPoint a, GeoPoint b) => CartesianDistance(a, b, 1.0);

    public static double CartesianDistance(GeoPoint a, GeoPoint b, double scaleFactor)
    {
        // Example: at latitude 60 the cosine factor is 0.5, so one degree of longitude counts as
        // half a degree of latitude.
        var dx = (b.Lon - a.Lon) * scaleFactor;
        var dy = b.Lat - a.Lat;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Great-circle distance in nautical miles (haversine).
    /// </summary>
    public static double GreatCircleDistance(GeoPoint a, GeoPoint b)
    {
        var lat1 = DegreesToRadians(a.Lat);
        var lat2 = DegreesToRadians(b.Lat);
        var dLat = lat2 - lat1;
        var dLon = DegreesToRadians(b.Lon - a.Lon);
        var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        // Rounding can push sqrt(h) slightly above 1, where Asin would return NaN; the cap
        // prevents that.
        return 2 * EARTH_RADIUS_NM * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
    }

    /// <summary>
    /// Finds where the lines p1-p2 and p3-p4 meet (longitude as x, latitude as y), whether the two
    /// segments cross, and the points on each segment closest to the other.
    /// </summary>
    public static void FindIntersection(GeoPoint p1, GeoPoint p2, GeoPoint p3, GeoPoint p4, out bool linesIntersect,
        out bool segmentsIntersect, out GeoPoint intersection, out GeoPoint closeP1, out GeoPoint closeP2)
    {
        var dx12 = p2.Lon - p1.Lon;
        var dy12 = p2.Lat - p1.Lat;
        var dx34 = p4.Lon - p3.Lon;
        var dy34 = p4.Lat - p3.Lat;
        // Zero when the lines are parallel or a segment has zero length; t1 then becomes infinite
        // or NaN and is caught below.
        var denominator = dy12 * dx34 - dx12 * dy34;
        var t1 = ((p1.Lon - p3.Lon) * dy34 + (p3.Lat - p1.Lat) * dx34) / denominator;

        if (double.IsInfinity(t1) || double.IsNaN(t1))
        {
            linesIntersect = false;
            segmentsIntersect = false;
            intersection = new GeoPoint(double.NaN, double.NaN);
            closeP1 = new GeoPoint(double.NaN, double.NaN);
            closeP2 = new GeoPoint(double.NaN, double.NaN);
            return;
        }

        linesIntersect = true;
        // t1 and t2 are fractions along p1-p2 and p3-p4, where 0 is the first point and 1 the
        // second.
        var t2 = ((p3.Lon - p1.Lon) * dy12 + (p1.Lat - p3.Lat) * dx12) / -denominator;
        // GeoPoint takes latitude first, then longitude.
        intersection = new GeoPoint(p1.Lat + dy12 * t1, p1.Lon + dx12 * t1);
        segmentsIntersect = t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1;

        // Clamping moves each fraction to the nearer segment end when the crossing lies beyond
        // that segment.
        t1 = Math.Clamp(t1, 0, 1);
        t2 = Math.Clamp(t2, 0, 1);
        closeP1 = new GeoPoint(p1.Lat + dy12 * t1, p1.Lon + dx12 * t1);
        closeP2 = new GeoPoint(p3.Lat + dy34 * t2, p3.Lon + dx34 * t2);
    }
}
