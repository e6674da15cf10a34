using System;
using System.Linq;
using System.Text.RegularExpressions;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Weather;

/// <summary>
/// Wrapper class for parsing METARs retrieved through the weather service.
/// </summary>
public record Metar
{
    private static readonly Regex sStationTimeRegex = new("^([A-Z\\d]{4}) (\\d{6}Z)\\b");
    private static readonly Regex sWindRegex = new("\\b(\\d{3})(\\d{2})(?:G(\\d{2}))?KT\\b");
    private static readonly Regex sVariableWindSpeedRegex = new("\\bVRB(\\d{2})KT\\b");
    private static readonly Regex sVariableWindDirectionRegex = new("\\b(\\d{3})V(\\d{3})\\b");
    private static readonly Regex sAltimeterRegex = new("\\b(A|Q)(\\d{4})\\b");
    private static readonly Regex sVisibilityRegex = new("\\b(\\d{1,2})?( *M?(\\d)/(\\d+))?SM\\b");
    private static readonly Regex sCeilingRegex = new("\\b(?:VV|BKN|OVC)(\\d{3})(?:CB|TCU)?\\b");
    private static readonly Regex sRemarksRegex = new("\\bRMK\\b");

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="rawMetar">The raw METAR.</param>
    /// <exception cref="FormatException">Thrown if the <paramref name="rawMetar"/> is invalid.</exception>
    public Metar(string rawMetar)
    {
        RawMetar = rawMetar;
        var stationTimeMatch = sStationTimeRegex.Match(rawMetar);

        if (!stationTimeMatch.Success)
        {
            throw new FormatException("Invalid METAR");
        }

        StationId = stationTimeMatch.Groups[1].Value;
        DateStamp = stationTimeMatch.Groups[2].Value;

        // Remarks are early termination
        var reportBody = rawMetar;
        var remarksMatch = sRemarksRegex.Match(rawMetar);
        if (remarksMatch.Success)
        {
            // Cut the report at RMK so that groups inside the remarks are never read as wind,
            // altimeter, visibility or cloud. The station and time are already taken from the full
            // text above.
            reportBody = rawMetar[..remarksMatch.Index];
        }

        // Regular wind
        var windMatch = sWindRegex.Match(reportBody);

        // Variable wind
        var variableWindMatch = sVariableWindSpeedRegex.Match(reportBody);
        var variableDirectionMatch = sVariableWindDirectionRegex.Match(reportBody);

        if (windMatch.Success)
        {
            Wind = windMatch.Value;
            if (int.TryParse(windMatch.Groups[1].Value, out int dir))
            {
                WindDirection = dir;
            }

            if (int.TryParse(windMatch.Groups[2].Value, out int speed))
            {
                WindSpeed = speed;
            }

            if (int.TryParse(windMatch.Groups[3].Value, out int gusts))
            {
                WindGusts = gusts;
            }
        }
        else if (variableWindMatch.Success && int.TryParse(variableWindMatch.Groups[1].Value, out int variableSpeed))
        {
            Wind = variableWindMatch.Value;
            WindSpeed = variableSpeed;
        }

        // A dddVddd group overrides any direction taken from the regular wind group. For example,
        // 180V240 gives a direction of 180 and a variability of 240.
        if (variableDirectionMatch.Success)
        {
            if (int.TryParse(variableDirectionMatch.Groups[1].Value, out int variableDir))
            {
                WindDirection = variableDir;
            }

            if (int.TryParse(variableDirectionMatch.Groups[2].Value, out int variability))
            {
                WindDirectionVariability = variability;
            }
        }

        var altimeterMatch = sAltimeterRegex.Match(reportBody);
        if (altimeterMatch.Success && double.TryParse(altimeterMatch.Groups[2].Value, out double altimeter))
        {
            if (altimeterMatch.Groups[1].Value == "Q")
            {
                // metric
                altimeter *= 2.952998057228486;
            }

            Altimeter = altimeter.ToString("####");
        }

        var visibilityMatch = sVisibilityRegex.Match(reportBody);

        if (visibilityMatch.Success)
        {
            // A missing whole number leaves 0, so "1/2SM" gives 0.5 and "1 1/2SM" gives 1.5. An M
            // prefix is matched but not kept.
            double.TryParse(visibilityMatch.Groups[1].Value, out var visibility);

            if (double.TryParse(visibilityMatch.Groups[3].Value, out var numerator) && double.TryParse(visibilityMatch.Groups[4].Value, out var denominator))
            {
                visibility += numerator / denominator;
            }

            Visibility = visibility;
        }

        var cloudMatches = sCeilingRegex.Matches(reportBody);
        if (cloudMatches.Count > 0)
        {
            // Get the lowest possible ceiling.
            Ceiling = cloudMatches.Select(m => int.Parse(m.Groups[1].Value) * 100).OrderBy(c => c).First();
        }

        Age = GetAge(DateStamp);
        Conditions = GetConditions(Visibility, Ceiling);
    }

    /// <summary>
    /// The full, unparsed METAR.
    /// </summary>
    public string RawMetar { get; }

    /// <summary>
    /// The 4-digit ICAO station identifier.
    /// </summary>
    public string StationId { get; }

    /// <summary>
    /// The date and time of the METAR.
    /// </summary>
    public string DateStamp { get; }

    /// <summary>
    /// The raw wind.
    /// </summary>
    public string Wind { get; }

    /// <summary>
    /// The wind direction in degrees.
    /// </summary>
    public int? WindDirection { get; }

    /// <summary>
    /// The wind direction variability in degrees.
    /// </summary>
    public int? WindDirectionVariability { get; }

    /// <summary>
    /// The wind velocity in knots.
    /// </summary>
    public int? WindSpeed { get; }

    /// <summary>
    /// The wind gusts velocity in knots.
    /// </summary>
    public int? WindGusts { get; }

    /// <summary>
    /// The altimeter in hundredths of inHg.
    /// </summary>
    public string Altimeter { get; }

    /// <summary>
    /// The visibility in statute miles.
    /// </summary>
    public double? Visibility { get; }

    /// <summary>
    /// The cloud ceiling in feet AGL.
    /// </summary>
    public int? Ceiling { get; }

    /// <summary>
    /// The age of the METAR.
    /// </summary>
    public TimeSpan Age { get; }

    /// <summary>
    /// The condition categorized by visibility and ceiling.
    /// </summary>
    public MetarCondition Conditions { get; }

    private static TimeSpan GetAge(string dateStamp)
    {
        var age = TimeSpan.Zero;

        try
        {
            // The stamp is DDHHMMZ in UTC, which is why the age is taken against UtcNow.
            int day = int.Parse(dateStamp[0..2]);
            int hour = int.Parse(dateStamp[2..4]);
            int minute = int.Parse(dateStamp[4..6]);

            var now = DateTime.UtcNow;
            int currentDay = now.Day;

            DateTime timeOfReport;

            // A day later than today's UTC day means the report is from the previous month. For
            // example, a report stamped on the 31st read on the 1st.
            if (day > currentDay)
            {
                var lastMonth = now.AddMonths(-1);
                // If that month has no such day, the constructor throws, and the catch below
                // leaves Age at zero.
                timeOfReport = new DateTime(lastMonth.Year, lastMonth.Month, day, hour, minute, 0, DateTimeKind.Utc);
            }
            else
            {
                timeOfReport = new DateTime(now.Year, now.Month, day, hour, minute, 0, DateTimeKind.Utc);
            }

            age = now - timeOfReport;
        }
        catch
        {
            // ignored
        }

        return age;
    }

    private static MetarCondition GetConditions(double? visibility, int? ceiling)
    {
        // Categories run from best to worst and the first one met wins. A null ceiling or
        // visibility counts as meeting the limit, so a report with neither is Vfr.
        if ((ceiling is null or >= 3000) && (visibility is null or >= 5))
        {
            return MetarCondition.Vfr;
        }

        if ((ceiling is null or >= 1000) && (visibility is null or >= 3))
        {
            return MetarCondition.Mvfr;
        }

        if ((ceiling is null or >= 500) && (visibility is null or >= 1))
        {
            return MetarCondition.Ifr;
        }

        return MetarCondition.Lifr;
    }

    /// <summary>
    /// Gets the formatted altimeter string.
    /// </summary>
    public string GetAltimeterString(bool addDecimal)
    {
        if (Altimeter == null)
        {
            return addDecimal ? "--.--" : "----";
        }

        // For example, "2992" becomes "29.92".
        return addDecimal ? $"{Altimeter[..2]}.{Altimeter[2..4]}" : Altimeter;
    }
}
