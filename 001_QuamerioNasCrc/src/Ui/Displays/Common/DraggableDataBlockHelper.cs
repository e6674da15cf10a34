/*
 * Works out where a data block sits relative to its target, from an optional leader direction and
 * length. A missing direction or length is taken from the current offset, so either one can change
 * while the other is kept.
 */
using System.Drawing;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Common;

public static class DraggableDataBlockHelper
{
  private const int MIN_LEADER_LENGTH = 0;
  private const int MAX_LEADER_LENGTH = 5;

  public static bool IsValidLeaderLength(int length)
  {
    return length is >= MIN_LEADER_LENGTH and <= MAX_LEADER_LENGTH;
  }

  public static Point GetDataBlockOffset(Point currentOffset, LeaderDirection? direction, int? length)
  {
    // Y is negated because screen Y grows downward, and this makes the angle counter-clockwise
    // from east.
    var angle = direction == null
      ? Math.Atan2(-currentOffset.Y, currentOffset.X)
      : GetAngle(direction.Value);

    // Leader lengths 1 to 5 map to 50 to 150 pixels in steps of 25, and 0 or any other value gives
    // 20. For example, E with length 2 gives (75, 0), and N with length 1 gives (0, -50).
    var len = length == null
      ? Math.Sqrt(Math.Pow(currentOffset.X, 2) + Math.Pow(currentOffset.Y, 2))
      : length switch
      {
        1 => 50,
        2 => 75,
        3 => 100,
        4 => 125,
        5 => 150,
        _ => 20
      };

    var x = (int)Math.Round(len * Math.Cos(angle));
    // The sign flips back to screen coordinates, where up is negative Y.
    var y = -(int)Math.Round(len * Math.Sin(angle));

    return new Point(x, y);
  }

  private static double GetAngle(LeaderDirection dir)
  {
    // Any direction not listed falls to π/4, halfway between N and E.
    return dir switch
    {
      LeaderDirection.N => Math.PI / 2,
      LeaderDirection.E => 0,
      LeaderDirection.SE => 7 * Math.PI / 4,
      LeaderDirection.S => 3 * Math.PI / 2,
      LeaderDirection.SW => 5 * Math.PI / 4,
      LeaderDirection.W => Math.PI,
      LeaderDirection.NW => 3 * Math.PI / 4,
      _ => Math.PI / 4
    };
  }
}
