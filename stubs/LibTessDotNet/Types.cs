// Stands in for LibTessDotNet's vertex and option types used by the engine's polygon tessellation.
namespace LibTessDotNet;

public struct Vec3
{
    public float X;
    public float Y;
    public float Z;

    public Vec3(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}

public struct ContourVertex
{
    public Vec3 Position;
}

public enum ContourOrientation
{
    Original,
}

public enum WindingRule
{
    EvenOdd,
}

public enum ElementType
{
    Polygons,
}
