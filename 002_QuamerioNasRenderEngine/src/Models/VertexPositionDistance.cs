/*
 * Defines an immutable vertex holding a 2D position and a distance (zero by default), with a
 * static layout describing both attributes.
 */
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Models;

internal readonly struct VertexPositionDistance(Vector2 position, float distance = 0) : IVertex
{
  internal Vector2 Position => position;
  internal float Distance => distance;
  /// <summary>
  /// The distance attribute's third argument is sizeof(float) * 2 because distance comes after the
  /// position's two floats.
  /// </summary>
  internal static VertexInfo VertexInfo { get; } =
    new(typeof(VertexPositionDistance),
      new VertexAttribute(0, 2, 0),
      new VertexAttribute(1, 1, sizeof(float) * 2));
}
