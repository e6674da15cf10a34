/*
 * Turns a GeoJSON position into a float vector of longitude and latitude, each taken relative to
 * an offset.
 */
using System.Numerics;
using GeoJSON.Text.Geometry;

namespace Quamerio.Nas.Render.Engine.Utils;

internal static class IPositionExtensions
{
  internal static Vector2 Offset(this IPosition position, Vector2 offset)
  {
    return new Vector2((float)(position.Longitude - offset.X), (float)(position.Latitude - offset.Y));
  }
}
