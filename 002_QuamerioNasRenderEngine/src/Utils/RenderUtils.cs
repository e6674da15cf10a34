using LibTessDotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Render.Engine.Utils
{
  /// <summary>
  /// Utilities for rendering.
  /// </summary>
  public static class RenderUtils
  {
    /// <summary>
    /// Applies a brightness adjustment to a color.
    /// </summary>
    /// <param name="color">The color to adjust.</param>
    /// <param name="brightness">The brightness to apply, from 0 to 100.</param>
    /// <param name="minBrightness">The minimum returned brightness, from 0 to 100.</param>
    /// <returns>A brightness-adjusted Color struct.</returns>
    public static Color ApplyColorBrightness(Color color, int brightness, int minBrightness = 0)
    {
      // Maps brightness 0..100 onto minBrightness..100 and then into a 0..1 factor; e.g.
      // brightness 50 with minBrightness 20 gives (50*80/100 + 20)/100 = 0.6. Alpha is kept
      // unchanged.
      var f = (((brightness * (100 - minBrightness)) / 100f) + minBrightness) / 100f;
      // The byte casts truncate, so a factor above 1 (brightness over 100) wraps the channel
      // values instead of saturating.
      return Color.FromArgb(color.A, (byte)(color.R * f), (byte)(color.G * f), (byte)(color.B * f));
    }

    /// <summary>
    /// Generates points in world space to draw a regular polygon.
    /// </summary>
    /// <param name="sideCount">The number of sides.</param>
    /// <param name="radius">The radius of the circumscribed circle in world space.</param>
    /// <returns>List with points describing the regular polygon in world space.</returns>
    public static List<PointF> GenerateRegularPolygonPoints(int sideCount, double radius)
    {
      List<PointF> points = [];

      // A sideCount of zero makes this increment infinite and leaves the list empty, so closing
      // the polygon would then throw.
      double angleIncrement = 2 * Math.PI / sideCount;
      for (int i = 0; i < sideCount; i++)
      {
        float x = (float)(radius * Math.Cos(angleIncrement * i));
        float y = (float)(radius * Math.Sin(angleIncrement * i));
        points.Add(new(x, y));
      }
      // The first point is repeated at the end so a line strip draws the closing edge; the list
      // holds sideCount + 1 points.
      points.Add(points[0]); // Close the polygon
      return points;
    }

    /// <summary>
    /// Generates points in geo space to draw a regular polygon.
    /// </summary>
    /// <param name="sideCount">The number of sides.</param>
    /// <param name="radiusInNm">The radius of the circumscribed circle in nautical miles.</param>
    /// <returns>List with points describing the regular polygon using latitudes and longitudes.</returns>
    public static List<GeoPoint> GenerateRegularPolygonGeoPoints(int sideCount, double radiusInNm)
    {
      // The radius is converted to degrees, so the polygon is centred on latitude 0, longitude 0
      // and is not corrected for longitude convergence.
      var radiusInDegrees = GeoCalc.ConvertDistanceToDegrees(radiusInNm, DistanceUnits.NauticalMile);
      var listPoints = GenerateRegularPolygonPoints(sideCount, radiusInDegrees);
      // X becomes longitude and Y becomes latitude, because GeoPoint takes latitude first.
      return [.. listPoints.Select(p => new GeoPoint(p.Y, p.X))];
    }

    /// <summary>
    /// Generates points in geo space to draw an arc.
    /// </summary>
    /// <param name="startAngle">The starting angle of the arc.</param>
    /// <param name="endAngle">The ending angle of the arc.</param>
    /// <param name="pointCount">The number of segments intersecting the arc.</param>
    /// <param name="radiusInNm">The radius of the circle.</param>
    /// <returns>A list with points describing the arc using latitudes and longitude.</returns>
    public static List<GeoPoint> GenerateArcGeoPoints(double startAngle, double endAngle, int pointCount, double radiusInNm)
    {
      var points = new List<GeoPoint>();

      // With startAngle equal to endAngle this step is zero, the loop below is skipped and only
      // the end point is returned. pointCount must be positive.
      double angleIncrement = (endAngle - startAngle) / pointCount;
      double radiusInDegrees = GeoCalc.ConvertDistanceToDegrees(radiusInNm, DistanceUnits.NauticalMile);

      // Floating-point accumulation can stop one step early or late, which is why the exact end
      // point is appended separately afterwards.
      for (double angle = startAngle; angle < endAngle; angle += angleIncrement)
      {
        double angleRadians = GeoCalc.DegreesToRadians(angle);
        double x = radiusInDegrees * Math.Cos(angleRadians);
        double y = radiusInDegrees * Math.Sin(angleRadians);
        // Cosine goes to longitude and sine to latitude, so angle 0 points east and angles
        // increase counterclockwise.
        points.Add(new(y, x));
      }

      double endAngleRadians = GeoCalc.DegreesToRadians(endAngle);
      var endPointX = radiusInDegrees * Math.Cos(endAngleRadians);
      var endPointY = radiusInDegrees * Math.Sin(endAngleRadians);
      points.Add(new(endPointY, endPointX));

      return points;
    }

    internal static Vector2 PointToVector(this PointF point)
    {
      return new(point.X, point.Y);
    }

    internal static Vector2 GeoPointToVector(this GeoPoint geoPoint)
    {
      // Longitude is used as X and latitude as Y, matching the vertex layout that LineStrip
      // converts back with new(pt.Y, pt.X).
      return new((float)geoPoint.Lon, (float)geoPoint.Lat);
    }

    internal static bool IsCenteredAtOrigin(List<GeoPoint> geoPoints)
    {
      // Averaging throws on an empty list. The mean here is only a rough centroid.
      var avgLat = geoPoints.Average(p => p.Lat);
      var avgLon = geoPoints.Average(p => p.Lon);
      var center = new GeoPoint(avgLat, avgLon);
      var distanceFromMap = center.GreatCircleDistanceTo(GeoPoint.Zero);
      // The shape counts as centred at the origin when its mean point lies within 100 units of
      // great-circle distance from GeoPoint.Zero.
      return distanceFromMap < 100;
    }
  }
}
