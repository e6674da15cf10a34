/*
 * Checks Polygon.Tessellate on a concave outline and on an outline with a hole. The index list is
 * read three at a time as triangles, which are judged by their total area and by whether any
 * centroid falls in a cut-out region.
 */
using System.Numerics;
using Quamerio.Nas.Render.Engine.Renderable;

namespace Quamerio.Nas.Tests.Engine;

public class PolygonTessellationTests
{
    private static List<(Vector2 A, Vector2 B, Vector2 C)> Triangles(PolygonGeometry geometry)
        => geometry.Indices.Chunk(3).Select(t => (geometry.Vertices[t[0]], geometry.Vertices[t[1]], geometry.Vertices[t[2]])).ToList();

    /// <summary>
    /// Half the absolute cross product of two edge vectors.
    /// </summary>
    private static float Area((Vector2 A, Vector2 B, Vector2 C) t)
        => Math.Abs(((t.B.X - t.A.X) * (t.C.Y - t.A.Y)) - ((t.C.X - t.A.X) * (t.B.Y - t.A.Y))) / 2;

    private static Vector2 Centroid((Vector2 A, Vector2 B, Vector2 C) t) => (t.A + t.B + t.C) / 3;

    [Fact]
    public void ConcavePolygonBecomesTrianglesInsideItsOutline()
    {
        // A U: 3 x 3 with a 1 x 2 notch cut from the top.
        List<Vector2> u = [new(0, 0), new(3, 0), new(3, 3), new(2, 3), new(2, 1), new(1, 1), new(1, 3), new(0, 3)];

        var triangles = Triangles(Polygon.Tessellate([[u]]));

        // A simple polygon with n vertices triangulates into n - 2 triangles, so 8 vertices give
        // 6. The 3 x 3 area minus the 1 x 2 notch leaves 7.
        Assert.Equal(u.Count - 2, triangles.Count);
        Assert.Equal(7f, triangles.Sum(Area), 4);
        Assert.DoesNotContain(triangles, t => Centroid(t) is { X: > 1 and < 2, Y: > 1 });
    }

    [Fact]
    public void InnerContourIsLeftAsAHole()
    {
        List<Vector2> outer = [new(0, 0), new(4, 0), new(4, 4), new(0, 4), new(0, 0)];
        List<Vector2> hole = [new(1, 1), new(3, 1), new(3, 3), new(1, 3), new(1, 1)];

        var triangles = Triangles(Polygon.Tessellate([[outer, hole]]));

        // Each contour repeats its first point to close. The 16 square units of the outer square
        // minus the 4 of the hole leave 12.
        Assert.Equal(12f, triangles.Sum(Area), 4);
        Assert.DoesNotContain(triangles, t => Centroid(t) is { X: > 1 and < 3, Y: > 1 and < 3 });
    }
}
