namespace Quamerio.Nas.Common;

public static class Utils
{
    private const double EPSILON = 1e-9;

    /// <summary>
    /// Compares two doubles for equality within a small tolerance.
    /// </summary>
    public static bool DEquals(this double a, double b)
    {
        return Math.Abs(a - b) < EPSILON;
    }
}
