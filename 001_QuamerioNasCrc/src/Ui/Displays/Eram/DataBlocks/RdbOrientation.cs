/*
 * Chooses a new LeaderDirection from a current leader direction, a leader length and an RdbOffset,
 * using no state beyond two fixed lookup tables. Get first turns Default into NE, then picks a
 * branch by length: zero ignores the offset and returns E or W, one reads the first table, and
 * every other length reads the second. Both tables are built once during static initialization and
 * are only read afterward, so calls need no order. Any direction or offset pair absent from the
 * chosen table makes the indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

/// <summary>
/// Holds no state apart from the two tables, so Get needs no instance and gives the same answer for
/// the same arguments.
/// </summary>
public static class RdbOrientation
{
    /// <summary>
    /// Length-one table with 56 keys, one for each of the eight compass directions paired with each
    /// of the seven offsets D45 through D315; no other offset is keyed here. Tuple element names
    /// play no part in equality, so Get's unnamed tuple still finds these entries. A repeated key
    /// would make the initializer's Add throw while the type initializes, and every later use of
    /// the class would then fail. Example: (N, D90) gives SE.
    /// </summary>
    private static readonly Dictionary<(LeaderDirection LeaderDirection, RdbOffset RdbPosition), LeaderDirection> sLeaderLength1Positions = new()
    {
        { (LeaderDirection.N, RdbOffset.D45), LeaderDirection.SE },
        { (LeaderDirection.N, RdbOffset.D90), LeaderDirection.SE },
        { (LeaderDirection.N, RdbOffset.D135), LeaderDirection.SE },
        { (LeaderDirection.N, RdbOffset.D180), LeaderDirection.S },
        { (LeaderDirection.N, RdbOffset.D225), LeaderDirection.SW },
        { (LeaderDirection.N, RdbOffset.D270), LeaderDirection.W },
        { (LeaderDirection.N, RdbOffset.D315), LeaderDirection.NW },
        { (LeaderDirection.NE, RdbOffset.D45), LeaderDirection.SW },
        { (LeaderDirection.NE, RdbOffset.D90), LeaderDirection.SW },
        { (LeaderDirection.NE, RdbOffset.D135), LeaderDirection.SW },
        { (LeaderDirection.NE, RdbOffset.D180), LeaderDirection.SW },
        { (LeaderDirection.NE, RdbOffset.D225), LeaderDirection.W },
        { (LeaderDirection.NE, RdbOffset.D270), LeaderDirection.NW },
        { (LeaderDirection.NE, RdbOffset.D315), LeaderDirection.SW },
        { (LeaderDirection.E, RdbOffset.D45), LeaderDirection.SW },
        { (LeaderDirection.E, RdbOffset.D90), LeaderDirection.SW },
        { (LeaderDirection.E, RdbOffset.D135), LeaderDirection.SW },
        { (LeaderDirection.E, RdbOffset.D180), LeaderDirection.W },
        { (LeaderDirection.E, RdbOffset.D225), LeaderDirection.NW },
        { (LeaderDirection.E, RdbOffset.D270), LeaderDirection.NW },
        { (LeaderDirection.E, RdbOffset.D315), LeaderDirection.NW },
        { (LeaderDirection.SE, RdbOffset.D45), LeaderDirection.NE },
        { (LeaderDirection.SE, RdbOffset.D90), LeaderDirection.SW },
        { (LeaderDirection.SE, RdbOffset.D135), LeaderDirection.W },
        { (LeaderDirection.SE, RdbOffset.D180), LeaderDirection.NW },
        { (LeaderDirection.SE, RdbOffset.D225), LeaderDirection.N },
        { (LeaderDirection.SE, RdbOffset.D270), LeaderDirection.NE },
        { (LeaderDirection.SE, RdbOffset.D315), LeaderDirection.NE},
        { (LeaderDirection.S, RdbOffset.D45), LeaderDirection.SW },
        { (LeaderDirection.S, RdbOffset.D90), LeaderDirection.W },
        { (LeaderDirection.S, RdbOffset.D135), LeaderDirection.NW },
        { (LeaderDirection.S, RdbOffset.D180), LeaderDirection.N },
        { (LeaderDirection.S, RdbOffset.D225), LeaderDirection.NE },
        { (LeaderDirection.S, RdbOffset.D270), LeaderDirection.E },
        { (LeaderDirection.S, RdbOffset.D315), LeaderDirection.SE },
        { (LeaderDirection.SW, RdbOffset.D45), LeaderDirection.NW },
        { (LeaderDirection.SW, RdbOffset.D90), LeaderDirection.NW },
        { (LeaderDirection.SW, RdbOffset.D135), LeaderDirection.N },
        { (LeaderDirection.SW, RdbOffset.D180), LeaderDirection.NE },
        { (LeaderDirection.SW, RdbOffset.D225), LeaderDirection.E },
        { (LeaderDirection.SW, RdbOffset.D270), LeaderDirection.SE },
        { (LeaderDirection.SW, RdbOffset.D315), LeaderDirection.S },
        { (LeaderDirection.W, RdbOffset.D45), LeaderDirection.N },
        { (LeaderDirection.W, RdbOffset.D90), LeaderDirection.N },
        { (LeaderDirection.W, RdbOffset.D135), LeaderDirection.NE },
        { (LeaderDirection.W, RdbOffset.D180), LeaderDirection.E },
        { (LeaderDirection.W, RdbOffset.D225), LeaderDirection.SE },
        { (LeaderDirection.W, RdbOffset.D270), LeaderDirection.S },
        { (LeaderDirection.W, RdbOffset.D315), LeaderDirection.S },
        { (LeaderDirection.NW, RdbOffset.D45), LeaderDirection.N },
        { (LeaderDirection.NW, RdbOffset.D90), LeaderDirection.NE },
        { (LeaderDirection.NW, RdbOffset.D135), LeaderDirection.E },
        { (LeaderDirection.NW, RdbOffset.D180), LeaderDirection.SE },
        { (LeaderDirection.NW, RdbOffset.D225), LeaderDirection.S },
        { (LeaderDirection.NW, RdbOffset.D270), LeaderDirection.S },
        { (LeaderDirection.NW, RdbOffset.D315), LeaderDirection.S },
    };

    /// <summary>
    /// Used for every length other than zero and one, with the same 56 keys as the length-one
    /// table. Many rows match that table, such as all of SE and SW, but some differ: (N, D45) gives
    /// NE here against SE there, and (NW, D315) gives W here against S. Edit the two tables side by
    /// side, so that a change meant for both lengths is not made in only one.
    /// </summary>
    private static readonly Dictionary<(LeaderDirection LeaderDirection, RdbOffset RdbPosition), LeaderDirection> sLeaderLength23Positions =
        new()
        {
            { (LeaderDirection.N, RdbOffset.D45), LeaderDirection.NE },
            { (LeaderDirection.N, RdbOffset.D90), LeaderDirection.E },
            { (LeaderDirection.N, RdbOffset.D135), LeaderDirection.SE },
            { (LeaderDirection.N, RdbOffset.D180), LeaderDirection.S },
            { (LeaderDirection.N, RdbOffset.D225), LeaderDirection.SW },
            { (LeaderDirection.N, RdbOffset.D270), LeaderDirection.W },
            { (LeaderDirection.N, RdbOffset.D315), LeaderDirection.NW },
            { (LeaderDirection.NE, RdbOffset.D45), LeaderDirection.E },
            { (LeaderDirection.NE, RdbOffset.D90), LeaderDirection.SE },
            { (LeaderDirection.NE, RdbOffset.D135), LeaderDirection.S },
            { (LeaderDirection.NE, RdbOffset.D180), LeaderDirection.SW },
            { (LeaderDirection.NE, RdbOffset.D225), LeaderDirection.W },
            { (LeaderDirection.NE, RdbOffset.D270), LeaderDirection.NW },
            { (LeaderDirection.NE, RdbOffset.D315), LeaderDirection.E},
            { (LeaderDirection.E, RdbOffset.D45), LeaderDirection.S },
            { (LeaderDirection.E, RdbOffset.D90), LeaderDirection.S },
            { (LeaderDirection.E, RdbOffset.D135), LeaderDirection.SW },
            { (LeaderDirection.E, RdbOffset.D180), LeaderDirection.W },
            { (LeaderDirection.E, RdbOffset.D225), LeaderDirection.NW },
            { (LeaderDirection.E, RdbOffset.D270), LeaderDirection.NW },
            { (LeaderDirection.E, RdbOffset.D315), LeaderDirection.NW},
            { (LeaderDirection.SE, RdbOffset.D45), LeaderDirection.NE },
            { (LeaderDirection.SE, RdbOffset.D90), LeaderDirection.SW },
            { (LeaderDirection.SE, RdbOffset.D135), LeaderDirection.W },
            { (LeaderDirection.SE, RdbOffset.D180), LeaderDirection.NW },
            { (LeaderDirection.SE, RdbOffset.D225), LeaderDirection.N },
            { (LeaderDirection.SE, RdbOffset.D270), LeaderDirection.NE },
            { (LeaderDirection.SE, RdbOffset.D315), LeaderDirection.NE},
            { (LeaderDirection.S, RdbOffset.D45), LeaderDirection.S },
            { (LeaderDirection.S, RdbOffset.D90), LeaderDirection.W },
            { (LeaderDirection.S, RdbOffset.D135), LeaderDirection.NW },
            { (LeaderDirection.S, RdbOffset.D180), LeaderDirection.N },
            { (LeaderDirection.S, RdbOffset.D225), LeaderDirection.NE },
            { (LeaderDirection.S, RdbOffset.D270), LeaderDirection.E },
            { (LeaderDirection.S, RdbOffset.D315), LeaderDirection.SE },
            { (LeaderDirection.SW, RdbOffset.D45), LeaderDirection.NW },
            { (LeaderDirection.SW, RdbOffset.D90), LeaderDirection.NW },
            { (LeaderDirection.SW, RdbOffset.D135), LeaderDirection.N },
            { (LeaderDirection.SW, RdbOffset.D180), LeaderDirection.NE },
            { (LeaderDirection.SW, RdbOffset.D225), LeaderDirection.E },
            { (LeaderDirection.SW, RdbOffset.D270), LeaderDirection.SE },
            { (LeaderDirection.SW, RdbOffset.D315), LeaderDirection.S },
            { (LeaderDirection.W, RdbOffset.D45), LeaderDirection.N },
            { (LeaderDirection.W, RdbOffset.D90), LeaderDirection.N },
            { (LeaderDirection.W, RdbOffset.D135), LeaderDirection.NE },
            { (LeaderDirection.W, RdbOffset.D180), LeaderDirection.NE },
            { (LeaderDirection.W, RdbOffset.D225), LeaderDirection.E },
            { (LeaderDirection.W, RdbOffset.D270), LeaderDirection.SE },
            { (LeaderDirection.W, RdbOffset.D315), LeaderDirection.S },
            { (LeaderDirection.NW, RdbOffset.D45), LeaderDirection.N },
            { (LeaderDirection.NW, RdbOffset.D90), LeaderDirection.NE },
            { (LeaderDirection.NW, RdbOffset.D135), LeaderDirection.E },
            { (LeaderDirection.NW, RdbOffset.D180), LeaderDirection.SE },
            { (LeaderDirection.NW, RdbOffset.D225), LeaderDirection.S },
            { (LeaderDirection.NW, RdbOffset.D270), LeaderDirection.S },
            { (LeaderDirection.NW, RdbOffset.D315), LeaderDirection.W},
        };

    /// <summary>
    /// rdbPosition is read only for nonzero lengths. Any length above one, and also any negative
    /// length, falls to the second table. Example: Get(N, 2, D90) returns E, while Get(N, 1, D90)
    /// returns SE.
    /// </summary>
    public static LeaderDirection Get(LeaderDirection leaderDirection, int leaderLength, RdbOffset rdbPosition)
    {
        // Neither table has a Default key, so this substitution is what keeps a Default direction
        // from throwing at nonzero lengths. At length zero, Default becomes NE and so gives W.
        if (leaderDirection == LeaderDirection.Default)
        {
            leaderDirection = LeaderDirection.NE;
        }

        // Worked traces: Get(Default, 0, any offset) becomes NE and returns W, because only SW, W
        // and NW give E, so N and S also give W. Get(Default, 1, D180) looks up (NE, D180) and
        // returns SW. Get(E, 3, D45) looks up (E, D45) in the second table and returns S.
        return leaderLength switch
        {
            0 => leaderDirection switch
            {
                LeaderDirection.SW or LeaderDirection.W or LeaderDirection.NW => LeaderDirection.E,
                _ => LeaderDirection.W
            },
            1 => sLeaderLength1Positions[(leaderDirection, rdbPosition)],
            _ => sLeaderLength23Positions[(leaderDirection, rdbPosition)]
        };
    }
}
