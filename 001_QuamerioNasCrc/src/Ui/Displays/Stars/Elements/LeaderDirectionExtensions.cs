using System;
using System.Drawing;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Per-direction geometry for a data block's leader line and its marker ring; every method throws
/// NotSupportedException for any value outside the eight compass directions.
/// </summary>
public static class LeaderDirectionExtensions
{
    /// <summary>
    /// Diagonal directions start farther out (10 versus 7), so the same count of units is used at
    /// an angle.
    /// </summary>
    public static int LeaderStartDistance(this LeaderDirection dir) =>
        dir switch
        {
            LeaderDirection.North => 7,
            LeaderDirection.NorthEast => 10,
            LeaderDirection.East => 7,
            LeaderDirection.SouthEast => 10,
            LeaderDirection.South => 7,
            LeaderDirection.SouthWest => 10,
            LeaderDirection.West => 7,
            LeaderDirection.NorthWest => 10,
            _ => throw new NotSupportedException($"Unsupported leader direction: {dir}")
        };

    /// <summary>
    /// Factors scale the ring's size into a placement, e.g. North gives (-0.5, 1.0), which for a
    /// 20-unit ring shifts x by -10 and y by 20.
    /// </summary>
    public static PointF JRingOffsetFactors(this LeaderDirection dir) =>
        dir switch
        {
            LeaderDirection.North => new PointF(-0.5f, 1.0f),
            LeaderDirection.NorthEast => new PointF(0.0f, 1.0f),
            LeaderDirection.East => new PointF(0.0f, 0.5f),
            LeaderDirection.SouthEast => new PointF(0.0f, 0.0f),
            LeaderDirection.South => new PointF(-0.5f, 0.0f),
            LeaderDirection.SouthWest => new PointF(-1.0f, 0.0f),
            LeaderDirection.West => new PointF(-1.0f, 0.5f),
            LeaderDirection.NorthWest => new PointF(-1.0f, 1.0f),
            _ => throw new NotSupportedException($"Unsupported leader direction: {dir}")
        };

    /// <summary>
    /// Fixed pixel nudges added after the factors; east and west move 4, other horizontal cases 2,
    /// north and south 2 vertically.
    /// </summary>
    public static Point JRingOffsets(this LeaderDirection dir) =>
        dir switch
        {
            LeaderDirection.North => new Point(0, 2),
            LeaderDirection.NorthEast => new Point(2, 0),
            LeaderDirection.East => new Point(4, 0),
            LeaderDirection.SouthEast => new Point(2, 0),
            LeaderDirection.South => new Point(0, -2),
            LeaderDirection.SouthWest => new Point(-2, 0),
            LeaderDirection.West => new Point(-4, 0),
            LeaderDirection.NorthWest => new Point(-2, 0),
            _ => throw new NotSupportedException($"Unsupported leader direction: {dir}")
        };
}
