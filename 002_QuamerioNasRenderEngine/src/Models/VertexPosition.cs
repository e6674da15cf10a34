/*
 * A vertex holding only a 2D position, laid out as one two-float attribute at location 0 and
 * offset 0, with an 8-byte stride.
 */
using System.Numerics;

using Quamerio.Nas.Render.Engine.Models.Shaders;

namespace Quamerio.Nas.Render.Engine.Models;

internal readonly struct VertexPosition : IVertex
{
    internal Vector2 Position { get; }

    internal VertexPosition(Vector2 position)
    {
        this.Position = position;
    }

    internal static VertexInfo VertexInfo { get; } = new(
        typeof(VertexPosition),
        new VertexAttribute(0, 2, 0));
}
