/*
 * Runs a regex once and hands back both success and the Match. The string overload builds a new
 * Regex on each call.
 */
using System.Text.RegularExpressions;

namespace Quamerio.Nas.Crc.Utils;

public static class RegexUtils {
    public static bool IsMatch(string input, string pattern, out Match match) {
        return IsMatch(input, new Regex(pattern), out match);
    }

    public static bool IsMatch(string input, Regex pattern, out Match match) {
        match = pattern.Match(input);
        return match.Success;
    }
}
