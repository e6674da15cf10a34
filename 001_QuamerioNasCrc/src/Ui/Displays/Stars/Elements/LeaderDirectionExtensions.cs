using System;
using System.Drawing;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Extension methods that give each of the eight LeaderDirection values its fixed constants; any
/// other value throws NotSupportedException.
/// </summary>
public static class LeaderDirectionExtensions
{
    /// <summary>
    /// The four diagonal directions return 10 and the four axis directions return 7, so only
    /// diagonal-or-not matters here.
    /// </summary>
    public static int LeaderStartDistance(this LeaderDirection dir) =>
        dir switch
        {
            LeaderDirection.N => 7,
            LeaderDirection.NE => 10,
            LeaderDirection.E => 7,
            LeaderDirection.SE => 10,
            LeaderDirection.S => 7,
            LeaderDirection.SW => 10,
            LeaderDirection.W => 7,
            LeaderDirection.NW => 10,
            _ => throw new NotSupportedException($"Unsupported leader direction: {dir}")
        };

    /// <summary>
    /// X is 0 for NE, E and SE, -1 for SW, W and NW, and -0.5 for N and S. Y is 1 for N, NE and NW,
    /// 0 for S, SE and SW, and 0.5 for E and W. For example, W gives (-1, 0.5).
    /// </summary>
    public static PointF JRingOffsetFactors(this LeaderDirection dir) =>
        dir switch
        {
            LeaderDirection.N => new PointF(-0.5f, 1.0f),
            LeaderDirection.NE => new PointF(0.0f, 1.0f),
            LeaderDirection.E => new PointF(0.0f, 0.5f),
            LeaderDirection.SE => new PointF(0.0f, 0.0f),
            LeaderDirection.S => new PointF(-0.5f, 0.0f),
            LeaderDirection.SW => new PointF(-1.0f, 0.0f),
            LeaderDirection.W => new PointF(-1.0f, 0.5f),
            LeaderDirection.NW => new PointF(-1.0f, 1.0f),
            _ => throw new NotSupportedException($"Unsupported leader direction: {dir}")
        };

    /// <summary>
    /// E and W shift X by +4 and -4, and N and S shift Y by +2 and -2. The diagonals shift only X,
    /// by +2 for NE and SE or -2 for NW and SW.
    /// </summary>
    public static Point JRingOffsets(this LeaderDirection dir) =>
        dir switch
        {
            LeaderDirection.N => new Point(0, 2),
            LeaderDirection.NE => new Point(2, 0),
            LeaderDirection.E => new Point(4, 0),
            LeaderDirection.SE => new Point(2, 0),
            LeaderDirection.S => new Point(0, -2),
            LeaderDirection.SW => new Point(-2, 0),
            LeaderDirection.W => new Point(-4, 0),
            LeaderDirection.NW => new Point(-2, 0),
            _ => throw new NotSupportedException($"Unsupported leader direction: {dir}")
        };
}
