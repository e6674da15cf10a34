/*
 * Validates a two-part frequency handoff and reports the first check that fails. The checks run in
 * order: at least two parameters, then the frequency format, then the sector id; extra parameters
 * are ignored. On success the frequency is kept as typed and the sector id is upper-cased, while
 * on failure the result is null.
 */
using System.Text.RegularExpressions;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// Parses a frequency handoff, a frequency and the sector to contact on it, e.g. "140.15 SP".
/// </summary>
public static partial class FrequencyHandoff
{
    public enum ParseFailReason
    {
        None,
        NotEnoughParameters,
        InvalidFrequencyFormat,
        InvalidSectorId
    }

    public record Result(string Frequency, string SectorId);

    public static bool TryParse(string[] parameters, out Result result, out ParseFailReason failReason)
    {
        result = null!;
        failReason = ParseFailReason.None;

        if (parameters.Length < 2)
            failReason = ParseFailReason.NotEnoughParameters;
        else if (!FrequencyRegex().IsMatch(parameters[0]))
            failReason = ParseFailReason.InvalidFrequencyFormat;
        else if (!SectorIdRegex().IsMatch(parameters[1]))
            failReason = ParseFailReason.InvalidSectorId;
        else
            result = new Result(parameters[0], parameters[1].ToUpperInvariant());

        return failReason == ParseFailReason.None;
    }

    /// <summary>
    /// A number from 110 to 139, a dot, then one to three digits; for example, 132.05 passes and
    /// 132.0525 fails.
    /// </summary>
    [GeneratedRegex(@"^1[1-3]\d\.\d{1,3}$")]
    private static partial Regex FrequencyRegex();

    [GeneratedRegex("^[A-Za-z0-9]{1,3}$")]
    private static partial Regex SectorIdRegex();
}
