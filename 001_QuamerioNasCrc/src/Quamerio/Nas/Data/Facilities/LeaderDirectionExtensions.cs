/*
 * Extension methods on LeaderDirection that flip a direction north to south, classify it as
 * left-side under two different rules (ERAM and STARS), and map it to a compass heading in
 * degrees. Each method is a pure switch or comparison on the enum value, with no shared state.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

public static class LeaderDirectionExtensions
{
    public static LeaderDirection Invert(this LeaderDirection dir)
    {
        // Only the six diagonal and vertical directions swap; W, E and any other value come back
        // unchanged.
        return dir switch
        {
            LeaderDirection.SW => LeaderDirection.NW, // 1 -> 7
            LeaderDirection.S => LeaderDirection.N,   // 2 -> 8
            LeaderDirection.SE => LeaderDirection.NE, // 3 -> 9
            LeaderDirection.NW => LeaderDirection.SW, // 7 -> 1
            LeaderDirection.N => LeaderDirection.S,   // 8 -> 2
            LeaderDirection.NE => LeaderDirection.SE, // 9 -> 3
            _ => dir
        };
    }

    public static bool IsLeftSideEram(this LeaderDirection dir) => dir == LeaderDirection.SW || dir == LeaderDirection.W || dir == LeaderDirection.NW;

    /// <summary>
    /// Unlike the ERAM rule above, S also counts as left-side here, so S returns true only for
    /// STARS.
    /// </summary>
    public static bool IsLeftSideStars(this LeaderDirection dir) => dir == LeaderDirection.SW || dir == LeaderDirection.S || dir == LeaderDirection.W || dir == LeaderDirection.NW;

    public static int GetHeading(this LeaderDirection dir)
    {
        // N and any value not listed fall through to 360 rather than 0, so the result ranges from
        // 45 to 360.
        return dir switch
        {
            LeaderDirection.NE => 45,
            LeaderDirection.E => 90,
            LeaderDirection.SE => 135,
            LeaderDirection.S => 180,
            LeaderDirection.SW => 225,
            LeaderDirection.W => 270,
            LeaderDirection.NW => 315,
            _ => 360,
        };
    }
}
