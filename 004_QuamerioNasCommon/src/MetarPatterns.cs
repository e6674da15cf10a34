using System.Text.RegularExpressions;

namespace Quamerio.Nas.Common;

public partial class MetarPatterns
{
    // Regex: day, hour, and minute validations
    [GeneratedRegex("^(?<day>\\d{2})(?<hour>\\d{2})(?<minute>\\d{2})Z$")]
    public static partial Regex MetarDayHourMinute();

    // Regex: Visibility a statute miles (SM)
    [GeneratedRegex("\\b(\\d{1,2})?( *M?(\\d)/(\\d+))?SM\\b")]
    public static partial Regex MetarStatuteMiles();

    // Regex: Variable winds (VRB) - often seen with low winds.
    [GeneratedRegex("\\bVRB(\\d{2})(?:G(\\d{2}))?KT\\b")]
    public static partial Regex MetarVrbWind();

    // Regex: Variable Wind Direction (e.g., 180V240)
    [GeneratedRegex("\\b(\\d{3})V(\\d{3})\\b")]
    public static partial Regex MetarWindVariation();

    // Regex: Wind (3-digit direction, 2-digit speed, appended 'KT')
    [GeneratedRegex("\\b(\\d{3})(\\d{2})(?:G(\\d{2}))?KT\\b")]
    public static partial Regex MetarWindPattern();

    // Regex: Altimeter Setting (A for inHg in US, Q for hPa)
    [GeneratedRegex(@"\b(A|Q)(\d{4})\b")]
    public static partial Regex MetarAltimeter();

    // Regex: Metar date
    [GeneratedRegex(@"^([A-Z\d]{4}) (\d{6}Z)\b")]
    public static partial Regex MetarDateRegex();
}
