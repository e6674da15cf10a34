/*
 * Holds tessellated output: 2D vertex positions and the triangle indices into them, three per
 * triangle.
 */
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Renderable;

public sealed class PolygonGeometry
{
    internal Vector2[] Vertices { get; }
    internal int[] Indices { get; }

    internal PolygonGeometry(Vector2[] vertices, int[] indices)
    {
        Vertices = vertices;
        Indices = indices;
    }
}
