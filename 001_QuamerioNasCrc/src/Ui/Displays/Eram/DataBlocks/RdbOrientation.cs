using System.Collections.Generic;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

/// <summary>
/// Works out which compass side of the target the radar data block sits on, from the leader's
/// direction, the leader's length and the block's rotation offset.
/// </summary>
public static class RdbOrientation
{
    /// <summary>
    /// Placement for a leader of length 1, keyed by leader direction and offset. Keys cover only
    /// the eight compass directions and the offsets D45 through D315, so Default and any other
    /// offset have no entry. Many rows match the table for longer leaders, but the two are separate
    /// copies, so a change to a shared row has to be made in both.
    /// </summary>
    private static readonly Dictionary<(LeaderDirection LeaderDirection, RdbOffset RdbPosition), LeaderDirection> sLeaderLength1Positions = new()
    {
        { (LeaderDirection.North, RdbOffset.D45), LeaderDirection.SouthEast },
        { (LeaderDirection.North, RdbOffset.D90), LeaderDirection.SouthEast },
        { (LeaderDirection.North, RdbOffset.D135), LeaderDirection.SouthEast },
        { (LeaderDirection.North, RdbOffset.D180), LeaderDirection.South },
        { (LeaderDirection.North, RdbOffset.D225), LeaderDirection.SouthWest },
        { (LeaderDirection.North, RdbOffset.D270), LeaderDirection.West },
        { (LeaderDirection.North, RdbOffset.D315), LeaderDirection.NorthWest },
        { (LeaderDirection.NorthEast, RdbOffset.D45), LeaderDirection.SouthWest },
        { (LeaderDirection.NorthEast, RdbOffset.D90), LeaderDirection.SouthWest },
        { (LeaderDirection.NorthEast, RdbOffset.D135), LeaderDirection.SouthWest },
        { (LeaderDirection.NorthEast, RdbOffset.D180), LeaderDirection.SouthWest },
        { (LeaderDirection.NorthEast, RdbOffset.D225), LeaderDirection.West },
        { (LeaderDirection.NorthEast, RdbOffset.D270), LeaderDirection.NorthWest },
        { (LeaderDirection.NorthEast, RdbOffset.D315), LeaderDirection.SouthWest },
        { (LeaderDirection.East, RdbOffset.D45), LeaderDirection.SouthWest },
        { (LeaderDirection.East, RdbOffset.D90), LeaderDirection.SouthWest },
        { (LeaderDirection.East, RdbOffset.D135), LeaderDirection.SouthWest },
        { (LeaderDirection.East, RdbOffset.D180), LeaderDirection.West },
        { (LeaderDirection.East, RdbOffset.D225), LeaderDirection.NorthWest },
        { (LeaderDirection.East, RdbOffset.D270), LeaderDirection.NorthWest },
        { (LeaderDirection.East, RdbOffset.D315), LeaderDirection.NorthWest },
        { (LeaderDirection.SouthEast, RdbOffset.D45), LeaderDirection.NorthEast },
        { (LeaderDirection.SouthEast, RdbOffset.D90), LeaderDirection.SouthWest },
        { (LeaderDirection.SouthEast, RdbOffset.D135), LeaderDirection.West },
        { (LeaderDirection.SouthEast, RdbOffset.D180), LeaderDirection.NorthWest },
        { (LeaderDirection.SouthEast, RdbOffset.D225), LeaderDirection.North },
        { (LeaderDirection.SouthEast, RdbOffset.D270), LeaderDirection.NorthEast },
        { (LeaderDirection.SouthEast, RdbOffset.D315), LeaderDirection.NorthEast},
        { (LeaderDirection.South, RdbOffset.D45), LeaderDirection.SouthWest },
        { (LeaderDirection.South, RdbOffset.D90), LeaderDirection.West },
        { (LeaderDirection.South, RdbOffset.D135), LeaderDirection.NorthWest },
        { (LeaderDirection.South, RdbOffset.D180), LeaderDirection.North },
        { (LeaderDirection.South, RdbOffset.D225), LeaderDirection.NorthEast },
        { (LeaderDirection.South, RdbOffset.D270), LeaderDirection.East },
        { (LeaderDirection.South, RdbOffset.D315), LeaderDirection.SouthEast },
        { (LeaderDirection.SouthWest, RdbOffset.D45), LeaderDirection.NorthWest },
        { (LeaderDirection.SouthWest, RdbOffset.D90), LeaderDirection.NorthWest },
        { (LeaderDirection.SouthWest, RdbOffset.D135), LeaderDirection.North },
        { (LeaderDirection.SouthWest, RdbOffset.D180), LeaderDirection.NorthEast },
        { (LeaderDirection.SouthWest, RdbOffset.D225), LeaderDirection.East },
        { (LeaderDirection.SouthWest, RdbOffset.D270), LeaderDirection.SouthEast },
        { (LeaderDirection.SouthWest, RdbOffset.D315), LeaderDirection.South },
        { (LeaderDirection.West, RdbOffset.D45), LeaderDirection.North },
        { (LeaderDirection.West, RdbOffset.D90), LeaderDirection.North },
        { (LeaderDirection.West, RdbOffset.D135), LeaderDirection.NorthEast },
        { (LeaderDirection.West, RdbOffset.D180), LeaderDirection.East },
        { (LeaderDirection.West, RdbOffset.D225), LeaderDirection.SouthEast },
        { (LeaderDirection.West, RdbOffset.D270), LeaderDirection.South },
        { (LeaderDirection.West, RdbOffset.D315), LeaderDirection.South },
        { (LeaderDirection.NorthWest, RdbOffset.D45), LeaderDirection.North },
        { (LeaderDirection.NorthWest, RdbOffset.D90), LeaderDirection.NorthEast },
        { (LeaderDirection.NorthWest, RdbOffset.D135), LeaderDirection.East },
        { (LeaderDirection.NorthWest, RdbOffset.D180), LeaderDirection.SouthEast },
        { (LeaderDirection.NorthWest, RdbOffset.D225), LeaderDirection.South },
        { (LeaderDirection.NorthWest, RdbOffset.D270), LeaderDirection.South },
        { (LeaderDirection.NorthWest, RdbOffset.D315), LeaderDirection.South },
    };

    /// <summary>
    /// Get uses this table for every leader length other than 0 or 1, including negative lengths
    /// and lengths above 3. It differs from the length-1 table in several rows: for example, North
    /// at D45 gives NorthEast here but SouthEast there, and most of the NorthEast row differs.
    /// </summary>
    private static readonly Dictionary<(LeaderDirection LeaderDirection, RdbOffset RdbPosition), LeaderDirection> sLeaderLength23Positions =
        new()
        {
            { (LeaderDirection.North, RdbOffset.D45), LeaderDirection.NorthEast },
            { (LeaderDirection.North, RdbOffset.D90), LeaderDirection.East },
            { (LeaderDirection.North, RdbOffset.D135), LeaderDirection.SouthEast },
            { (LeaderDirection.North, RdbOffset.D180), LeaderDirection.South },
            { (LeaderDirection.North, RdbOffset.D225), LeaderDirection.SouthWest },
            { (LeaderDirection.North, RdbOffset.D270), LeaderDirection.West },
            { (LeaderDirection.North, RdbOffset.D315), LeaderDirection.NorthWest },
            { (LeaderDirection.NorthEast, RdbOffset.D45), LeaderDirection.East },
            { (LeaderDirection.NorthEast, RdbOffset.D90), LeaderDirection.SouthEast },
            { (LeaderDirection.NorthEast, RdbOffset.D135), LeaderDirection.South },
            { (LeaderDirection.NorthEast, RdbOffset.D180), LeaderDirection.SouthWest },
            { (LeaderDirection.NorthEast, RdbOffset.D225), LeaderDirection.West },
            { (LeaderDirection.NorthEast, RdbOffset.D270), LeaderDirection.NorthWest },
            { (LeaderDirection.NorthEast, RdbOffset.D315), LeaderDirection.East},
            { (LeaderDirection.East, RdbOffset.D45), LeaderDirection.South },
            { (LeaderDirection.East, RdbOffset.D90), LeaderDirection.South },
            { (LeaderDirection.East, RdbOffset.D135), LeaderDirection.SouthWest },
            { (LeaderDirection.East, RdbOffset.D180), LeaderDirection.West },
            { (LeaderDirection.East, RdbOffset.D225), LeaderDirection.NorthWest },
            { (LeaderDirection.East, RdbOffset.D270), LeaderDirection.NorthWest },
            { (LeaderDirection.East, RdbOffset.D315), LeaderDirection.NorthWest},
            { (LeaderDirection.SouthEast, RdbOffset.D45), LeaderDirection.NorthEast },
            { (LeaderDirection.SouthEast, RdbOffset.D90), LeaderDirection.SouthWest },
            { (LeaderDirection.SouthEast, RdbOffset.D135), LeaderDirection.West },
            { (LeaderDirection.SouthEast, RdbOffset.D180), LeaderDirection.NorthWest },
            { (LeaderDirection.SouthEast, RdbOffset.D225), LeaderDirection.North },
            { (LeaderDirection.SouthEast, RdbOffset.D270), LeaderDirection.NorthEast },
            { (LeaderDirection.SouthEast, RdbOffset.D315), LeaderDirection.NorthEast},
            { (LeaderDirection.South, RdbOffset.D45), LeaderDirection.South },
            { (LeaderDirection.South, RdbOffset.D90), LeaderDirection.West },
            { (LeaderDirection.South, RdbOffset.D135), LeaderDirection.NorthWest },
            { (LeaderDirection.South, RdbOffset.D180), LeaderDirection.North },
            { (LeaderDirection.South, RdbOffset.D225), LeaderDirection.NorthEast },
            { (LeaderDirection.South, RdbOffset.D270), LeaderDirection.East },
            { (LeaderDirection.South, RdbOffset.D315), LeaderDirection.SouthEast },
            { (LeaderDirection.SouthWest, RdbOffset.D45), LeaderDirection.NorthWest },
            { (LeaderDirection.SouthWest, RdbOffset.D90), LeaderDirection.NorthWest },
            { (LeaderDirection.SouthWest, RdbOffset.D135), LeaderDirection.North },
            { (LeaderDirection.SouthWest, RdbOffset.D180), LeaderDirection.NorthEast },
            { (LeaderDirection.SouthWest, RdbOffset.D225), LeaderDirection.East },
            { (LeaderDirection.SouthWest, RdbOffset.D270), LeaderDirection.SouthEast },
            { (LeaderDirection.SouthWest, RdbOffset.D315), LeaderDirection.South },
            { (LeaderDirection.West, RdbOffset.D45), LeaderDirection.North },
            { (LeaderDirection.West, RdbOffset.D90), LeaderDirection.North },
            { (LeaderDirection.West, RdbOffset.D135), LeaderDirection.NorthEast },
            { (LeaderDirection.West, RdbOffset.D180), LeaderDirection.NorthEast },
            { (LeaderDirection.West, RdbOffset.D225), LeaderDirection.East },
            { (LeaderDirection.West, RdbOffset.D270), LeaderDirection.SouthEast },
            { (LeaderDirection.West, RdbOffset.D315), LeaderDirection.South },
            { (LeaderDirection.NorthWest, RdbOffset.D45), LeaderDirection.North },
            { (LeaderDirection.NorthWest, RdbOffset.D90), LeaderDirection.NorthEast },
            { (LeaderDirection.NorthWest, RdbOffset.D135), LeaderDirection.East },
            { (LeaderDirection.NorthWest, RdbOffset.D180), LeaderDirection.SouthEast },
            { (LeaderDirection.NorthWest, RdbOffset.D225), LeaderDirection.South },
            { (LeaderDirection.NorthWest, RdbOffset.D270), LeaderDirection.South },
            { (LeaderDirection.NorthWest, RdbOffset.D315), LeaderDirection.West},
        };

    /// <summary>
    /// Returns the side the block is placed on. rdbPosition only matters for lengths other than 0.
    /// For example, Get(East, 1, D45) gives SouthWest, while Get(East, 2, D45) gives South.
    /// </summary>
    public static LeaderDirection Get(LeaderDirection leaderDirection, int leaderLength, RdbOffset rdbPosition)
    {
        // Default becomes NorthEast before any lookup. Neither table has a Default key, so without
        // this step every call with a nonzero length would throw.
        if (leaderDirection == LeaderDirection.Default)
        {
            leaderDirection = LeaderDirection.NorthEast;
        }

        // Length 0 ignores the offset and picks only East or West. SouthWest, West and NorthWest
        // give East, and every other direction gives West, so Get(Default, 0, any offset) gives
        // West. For other lengths, the dictionary indexer throws KeyNotFoundException if the
        // direction and offset pair has no entry.
        return leaderLength switch
        {
            0 => leaderDirection switch
            {
                LeaderDirection.SouthWest or LeaderDirection.West or LeaderDirection.NorthWest => LeaderDirection.East,
                _ => LeaderDirection.West
            },
            1 => sLeaderLength1Positions[(leaderDirection, rdbPosition)],
            _ => sLeaderLength23Positions[(leaderDirection, rdbPosition)]
        };
    }
}
