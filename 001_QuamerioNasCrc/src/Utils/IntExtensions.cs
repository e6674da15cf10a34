/*
 * Small integer helpers for code checks, hundreds rounding, clamping and signed display strings.
 */
namespace Quamerio.Nas.Crc.Utils;

public static class IntExtensions {
    /// <summary>Determines if a code is discrete (not an LG)</summary>
    public static bool IsDiscrete(this int code) => !code.ToString("0000").EndsWith("00");

    /// <summary>
    /// Rounds halves away from zero: 1250 gives 12.5, which becomes 13, and -1250 becomes -13.
    /// </summary>
    public static int ToHundreds(this int altitude) => Convert.ToInt32(Math.Round(altitude / 100d, 0, MidpointRounding.AwayFromZero));

    public static int Clamp(this int value, int min, int max) {
        if (value < min) return min;
        if (value > max) return max;
        return value;
    }

    /// <summary>
    /// 0 gives "=", 3 gives "+3", and -2 gives "-2" through the default ToString.
    /// </summary>
    public static string ToModifierString(this int modifier) => modifier switch {
        0 => "=",
        > 0 => $"+{modifier}",
        _ => modifier.ToString()
    };
}
