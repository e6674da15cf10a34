using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Models;

/// <summary>
///     A readonly structure that declares vertex attributes for a vertex that includes position, texture coordinates, and
///     colors.
/// </summary>
internal readonly struct VertexPositionTextureColorColor(Vector2 position, Vector2 texture, Vector4 color, Vector4 backgroundColor) : IVertex
{
  internal Vector2 Position => position;
  internal Vector2 Texture => texture;
  internal Vector4 Color => color;
  internal Vector4 BackgroundColor => backgroundColor;
  /// <summary>
  /// The third argument is a byte offset: position at 0, texture at 8, color at 16 and background
  /// color at 32, for 48 bytes per vertex. Each offset equals the total size of the earlier
  /// attributes.
  /// </summary>
  internal static VertexInfo VertexInfo { get; } = new(typeof(VertexPositionTextureColorColor),
    new VertexAttribute(0, 2, 0),
    new VertexAttribute(1, 2, sizeof(float) * 2),
    new VertexAttribute(2, 4, sizeof(float) * 4),
    new VertexAttribute(3, 4, sizeof(float) * 8));
}
