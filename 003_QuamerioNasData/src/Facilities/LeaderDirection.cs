/*
 * Encodes eight compass directions and a default, numbered like a numeric keypad.
 */
namespace Quamerio.Nas.Data.Facilities
{
    public enum LeaderDirection
    {
        /// <summary>
        /// Five is the keypad centre, so no direction.
        /// </summary>
        Default = 5,

        SW = 1,
        S = 2,
        SE = 3,

        W = 4,
        E = 6,

        NW = 7,
        N = 8,
        NE = 9
    }
}
