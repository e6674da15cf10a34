/*
 * Shifts a GeoPoint back by a vector whose X is longitude and whose Y is latitude.
 */
using System.Numerics;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Render.Engine.Utils;

internal static class GeoPointExtensions
{
  internal static GeoPoint Offset(this GeoPoint geoPoint, Vector2 offset)
  {
    return new GeoPoint(geoPoint.Lat - offset.Y, geoPoint.Lon - offset.X);
  }
}
