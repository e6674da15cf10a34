/*
 * A vertex with a 2D position and a texture coordinate. Position sits at location 0, offset 0, and
 * the texture coordinate at location 1, offset 8 bytes, giving a 16-byte stride.
 */
using System.Numerics;

using Quamerio.Nas.Render.Engine.Models.Shaders;

namespace Quamerio.Nas.Render.Engine.Models;

internal readonly struct VertexPositionTexture : IVertex
{
    internal Vector2 Position { get; }
    internal Vector2 Texture { get; }

    internal VertexPositionTexture(Vector2 position, Vector2 texture)
    {
        this.Position = position;
        this.Texture = texture;
    }

    internal static VertexInfo VertexInfo { get; } = new(
        typeof(VertexPositionTexture),
        new VertexAttribute(0, 2, 0),
        new VertexAttribute(1, 2, 2 * sizeof(float)));
}
