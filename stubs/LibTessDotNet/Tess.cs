// Stands in for LibTessDotNet's Tess: triangulates the added contours by ear clipping. With the even-odd
// rule a contour nested inside an odd number of others is a hole; holes are bridged into their outer
// contour before clipping. Elements holds three vertex indices per triangle.
namespace LibTessDotNet;

public class Tess
{
    private readonly List<List<ContourVertex>> mContours = [];

    public ContourVertex[] Vertices { get; private set; } = [];

    public int VertexCount => Vertices.Length;

    public int[] Elements { get; private set; } = [];

    public void AddContour(ContourVertex[] vertices, ContourOrientation orientation)
    {
        var contour = new List<ContourVertex>();
        foreach (var v in vertices)
        {
            if (contour.Count == 0 || !SamePosition(contour[^1], v))
                contour.Add(v);
        }

        // A closed ring repeats its first vertex at the end.
        if (contour.Count > 1 && SamePosition(contour[0], contour[^1]))
            contour.RemoveAt(contour.Count - 1);

        mContours.Add(contour);
    }

    public void Tessellate(WindingRule windingRule, ElementType elementType, int polySize)
    {
        var vertices = new List<ContourVertex>();
        var rings = new List<Node>();
        foreach (var contour in mContours)
        {
            rings.Add(contour.Count < 3 ? null : Link(contour, vertices.Count));
            vertices.AddRange(contour);
        }

        var depths = rings.Select((r, i) => r == null ? -1 : rings.Where((o, j) => j != i && o != null && Contains(o, r.X, r.Y)).Count()).ToList();
        var triangles = new List<int>();

        for (var i = 0; i < rings.Count; i++)
        {
            if (rings[i] == null || depths[i] % 2 != 0)
                continue;

            var outer = Orient(rings[i], true);
            var holes = new List<Node>();
            for (var j = 0; j < rings.Count; j++)
            {
                if (rings[j] != null && depths[j] == depths[i] + 1 && Contains(rings[i], rings[j].X, rings[j].Y))
                    holes.Add(Orient(rings[j], false));
            }

            foreach (var hole in holes.Select(Leftmost).OrderBy(h => h.X).ThenBy(h => h.Y))
                outer = EliminateHole(hole, outer);

            ClipEars(outer, triangles);
        }

        Vertices = [.. vertices];
        Elements = [.. triangles];
    }

    private sealed class Node
    {
        public int Index;
        public double X;
        public double Y;
        public Node Prev;
        public Node Next;
    }

    private static bool SamePosition(ContourVertex a, ContourVertex b)
        => a.Position.X == b.Position.X && a.Position.Y == b.Position.Y;

    private static Node Link(List<ContourVertex> contour, int firstIndex)
    {
        Node first = null, last = null;
        for (var i = 0; i < contour.Count; i++)
        {
            var node = new Node { Index = firstIndex + i, X = contour[i].Position.X, Y = contour[i].Position.Y };
            if (last == null)
            {
                first = node;
            }
            else
            {
                last.Next = node;
                node.Prev = last;
            }
            last = node;
        }

        last.Next = first;
        first.Prev = last;
        return first;
    }

    private static IEnumerable<Node> Ring(Node start)
    {
        var p = start;
        do
        {
            yield return p;
            p = p.Next;
        } while (p != start);
    }

    /// <summary>
    /// Twice the signed area: positive for a counter-clockwise ring.
    /// </summary>
    private static double SignedArea(Node start) => Ring(start).Sum(p => (p.X * p.Next.Y) - (p.Next.X * p.Y));

    private static Node Orient(Node start, bool counterClockwise)
    {
        if ((SignedArea(start) > 0) != counterClockwise)
        {
            foreach (var p in Ring(start).ToList())
                (p.Prev, p.Next) = (p.Next, p.Prev);
        }
        return start;
    }

    private static Node Leftmost(Node start) => Ring(start).OrderBy(p => p.X).ThenBy(p => p.Y).First();

    private static bool Contains(Node ring, double x, double y)
    {
        var inside = false;
        foreach (var p in Ring(ring))
        {
            var q = p.Next;
            if ((p.Y > y) != (q.Y > y) && x < ((q.X - p.X) * (y - p.Y) / (q.Y - p.Y)) + p.X)
                inside = !inside;
        }
        return inside;
    }

    /// <summary>
    /// Cross product of (b - a) and (c - b): positive when a, b, c turn left.
    /// </summary>
    private static double Cross(Node a, Node b, Node c) => ((b.X - a.X) * (c.Y - b.Y)) - ((b.Y - a.Y) * (c.X - b.X));

    private static bool PointInTriangle(double ax, double ay, double bx, double by, double cx, double cy, double px, double py)
    {
        var d1 = ((bx - ax) * (py - ay)) - ((by - ay) * (px - ax));
        var d2 = ((cx - bx) * (py - by)) - ((cy - by) * (px - bx));
        var d3 = ((ax - cx) * (py - cy)) - ((ay - cy) * (px - cx));
        return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
    }

    /// <summary>
    /// Whether the diagonal from a to b starts inside the polygon at a.
    /// </summary>
    private static bool LocallyInside(Node a, Node b)
        => Cross(a.Prev, a, a.Next) >= 0
            ? Cross(a, b, a.Next) <= 0 && Cross(a.Prev, a, b) >= 0
            : Cross(a, b, a.Prev) > 0 || Cross(a.Next, a, b) < 0;

    /// <summary>
    /// Joins a hole to the outer ring by a two-way cut from the hole's leftmost vertex to a visible
    /// outer vertex, so the pair forms one ring.
    /// </summary>
    private static Node EliminateHole(Node hole, Node outer)
    {
        var bridge = FindBridge(hole, outer);
        if (bridge == null)
            return outer;

        var a2 = new Node { Index = bridge.Index, X = bridge.X, Y = bridge.Y };
        var b2 = new Node { Index = hole.Index, X = hole.X, Y = hole.Y };
        var an = bridge.Next;
        var bp = hole.Prev;

        bridge.Next = hole;
        hole.Prev = bridge;
        a2.Next = an;
        an.Prev = a2;
        b2.Next = a2;
        a2.Prev = b2;
        bp.Next = b2;
        b2.Prev = bp;
        return outer;
    }

    private static Node FindBridge(Node hole, Node outer)
    {
        double hx = hole.X, hy = hole.Y, qx = double.NegativeInfinity;
        Node m = null;

        // The nearest outer edge crossed by a ray from the hole's leftmost vertex going left.
        foreach (var p in Ring(outer))
        {
            var q = p.Next;
            if (p.Y == q.Y || hy < Math.Min(p.Y, q.Y) || hy > Math.Max(p.Y, q.Y))
                continue;

            var x = p.X + ((hy - p.Y) * (q.X - p.X) / (q.Y - p.Y));
            if (x <= hx && x > qx)
            {
                qx = x;
                m = p.X < q.X ? p : q;
                if (x == hx)
                    return m;
            }
        }

        if (m == null)
            return null;

        // A reflex vertex inside the triangle hole vertex, crossing point, m can block the view of m;
        // the one at the smallest angle from the ray is taken instead.
        double mx = m.X, my = m.Y, tanMin = double.PositiveInfinity;
        var best = m;
        foreach (var p in Ring(m))
        {
            if (hx >= p.X && p.X >= mx && hx != p.X && PointInTriangle(hx, hy, qx, hy, mx, my, p.X, p.Y))
            {
                var tan = Math.Abs(hy - p.Y) / (hx - p.X);
                if (LocallyInside(p, hole) && (tan < tanMin || (tan == tanMin && p.X > best.X)))
                {
                    best = p;
                    tanMin = tan;
                }
            }
        }
        return best;
    }

    private static bool IsEar(Node ear)
    {
        Node a = ear.Prev, b = ear, c = ear.Next;
        if (Cross(a, b, c) <= 0)
            return false;

        for (var p = c.Next; p != a; p = p.Next)
        {
            var atCorner = (p.X == a.X && p.Y == a.Y) || (p.X == b.X && p.Y == b.Y) || (p.X == c.X && p.Y == c.Y);
            if (!atCorner && PointInTriangle(a.X, a.Y, b.X, b.Y, c.X, c.Y, p.X, p.Y) && Cross(p.Prev, p, p.Next) <= 0)
                return false;
        }
        return true;
    }

    private static void Remove(Node p)
    {
        p.Next.Prev = p.Prev;
        p.Prev.Next = p.Next;
    }

    private static void ClipEars(Node ear, List<int> triangles)
    {
        var count = Ring(ear).Count();
        var misses = 0;
        while (count > 3)
        {
            // A vertex on a straight run adds no area and is dropped.
            var straight = Cross(ear.Prev, ear, ear.Next) == 0;
            if (straight || IsEar(ear))
            {
                if (!straight)
                {
                    triangles.Add(ear.Prev.Index);
                    triangles.Add(ear.Index);
                    triangles.Add(ear.Next.Index);
                }
                Remove(ear);
                ear = ear.Next;
                count--;
                misses = 0;
            }
            else
            {
                ear = ear.Next;
                if (++misses > count)
                    return;
            }
        }

        if (Cross(ear.Prev, ear, ear.Next) > 0)
        {
            triangles.Add(ear.Prev.Index);
            triangles.Add(ear.Index);
            triangles.Add(ear.Next.Index);
        }
    }
}
