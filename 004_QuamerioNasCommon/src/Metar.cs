/*
 * Parses a raw METAR string into station, observation time, wind, altimeter, visibility, ceiling
 * and a flight condition, all set once in the constructor. Each optional field comes from a
 * source-generated regex run over the text before any RMK token. Only the station and time header
 * are required: a bad header or an unbuildable time raises FormatException. A missing optional
 * group leaves its property null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quamerio.Nas.Common
{
    public partial record Metar
    {
        public string RawMetar { get; }
        public string StationId { get; }
        public string DateStamp { get; }
        public DateTime ObservationTime { get; }
        public string? Wind { get; }
        public int? WindDirection { get; }
        public int? WindDirectionVariability { get; }
        public int? WindSpeed { get; }
        public int? WindGusts { get; }
        public string? Altimeter { get; }
        public double? Visibility { get; }
        public int? Ceiling { get; }
        public MetarCondition Conditions { get; }

        public Metar(string rawMetar)
        {
            RawMetar = rawMetar;

            var stamp = StationTimeRegex().Match(rawMetar);

            if (!stamp.Success)
                throw new FormatException("Invalid METAR");

            StationId = stamp.Groups[1].Value;
            DateStamp = stamp.Groups[2].Value;

            // GetObservationTime can throw, for example when the day does not exist in the
            // resolved month, and any such error surfaces as the same FormatException as a bad
            // header.
            try
            {
                ObservationTime = GetObservationTime(DateStamp);
            }
            catch
            {
                throw new FormatException("Invalid METAR");
            }

            var working = rawMetar;

            // Everything from the RMK token onward is dropped, so groups inside the remarks cannot
            // match the patterns below.
            var remarks = RemarksRegex().Match(rawMetar);

            if (remarks.Success)
                working = rawMetar.Substring(0, remarks.Index);

            var wind = WindRegex().Match(working);
            var windVarSpeed = VariableWindSpeedRegex().Match(working);
            var windVarDir = VariableWindDirectionRegex().Match(working);

            // A fixed wind such as 27015G25KT gives direction 270, speed 15 and gusts 25; VRB05KT
            // gives speed 5 and leaves the direction null.
            if (wind.Success)
            {
                Wind = wind.Value;

                if (int.TryParse(wind.Groups[1].Value, out var windDir))
                    WindDirection = windDir;

                if (int.TryParse(wind.Groups[2].Value, out var windSpeed))
                    WindSpeed = windSpeed;

                if (int.TryParse(wind.Groups[3].Value, out var windGusts))
                    WindGusts = windGusts;
            }
            else if (windVarSpeed.Success)
            {
                Wind = windVarSpeed.Value;

                if (int.TryParse(windVarSpeed.Groups[1].Value, out var windSpeed))
                    WindSpeed = windSpeed;

                if (int.TryParse(windVarSpeed.Groups[2].Value, out var windGusts))
                    WindGusts = windGusts;
            }

            // A variable-direction group such as 250V310 replaces WindDirection with 250 and
            // stores 310 as the variability, even after a fixed wind group has set a direction.
            if (windVarDir.Success)
            {
                if (int.TryParse(windVarDir.Groups[1].Value, out var fromDir))
                    WindDirection = fromDir;

                if (int.TryParse(windVarDir.Groups[2].Value, out var toDir))
                    WindDirectionVariability = toDir;
            }

            var altimeter = AltimeterRegex().Match(working);

            // A Q group is rescaled to the A form: Q1013 gives 1013 × 0.02953 × 100 ≈ 2991 after
            // truncation, stored as "2991"; A2992 stays "2992".
            if (altimeter.Success && int.TryParse(altimeter.Groups[2].Value, out var alt))
            {
                if (altimeter.Groups[1].Value == "Q")
                    alt = (int)(alt * 0.02952998057228486 * 100);

                Altimeter = alt.ToString("D4");
            }

            var visRegexMatch = VisibilityRegex().Match(working);

            if (visRegexMatch.Success)
            {
                // The whole-number part may be absent, so a failed parse leaves 0: "1 1/2SM" gives
                // 1.5, "M1/4SM" gives 0.25 and "10SM" gives 10.
                double.TryParse(visRegexMatch.Groups[1].Value, out var vis);

                if (double.TryParse(visRegexMatch.Groups[3].Value, out var visNum) && double.TryParse(visRegexMatch.Groups[4].Value, out var visDen))
                {
                    vis += visNum / visDen;
                }

                Visibility = vis;
            }

            var cigRegex = CeilingRegex().Matches(working);

            // Only VV, BKN and OVC layers count, in hundreds of feet, and the lowest one wins:
            // BKN025 OVC040 gives 2500.
            if (cigRegex.Count > 0)
            {
                Ceiling = cigRegex.Select(m => int.Parse(m.Groups[1].Value) * 100).OrderBy(c => c).First();
            }

            Conditions = GetConditions(Visibility, Ceiling);
        }

        private static DateTime GetObservationTime(string dateStamp)
        {
            // The stamp holds only day, hour and minute, so the year and month come from the
            // current UTC date. A day later than today is read as last month: on day 2, the stamp
            // 281530Z gives day 28 at 15:30 of the previous month, and in January this rolls back
            // to December of the previous year.
            var now = DateTime.UtcNow;
            var currentDay = now.Day;

            var timeMatch = ObservationTimeRegex().Match(dateStamp);

            var year = now.Year;
            var month = now.Month;
            var day = int.Parse(timeMatch.Groups["day"].Value);
            var hour = int.Parse(timeMatch.Groups["hour"].Value);
            var minute = int.Parse(timeMatch.Groups["minute"].Value);

            if (day > currentDay)
            {
                if (month > 1)
                {
                    month--;
                }
                else
                {
                    year--;
                    month = 12;
                }
            }

            var observationTime = new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Utc);

            return observationTime;
        }

        private static MetarCondition GetConditions(double? visibility, int? ceiling)
        {
            // A null ceiling or visibility counts as no limit, and the first tier whose thresholds
            // both hold wins: a ceiling of 2500 with visibility 10 fails the 3000 test and lands
            // on Mvfr.
            if ((ceiling == null || ceiling >= 3000) && (visibility >= 5 || visibility == null))
                return MetarCondition.Vfr;
            else if ((ceiling == null || ceiling >= 1000) && (visibility >= 3 || visibility == null))
                return MetarCondition.Mvfr;
            else if ((ceiling == null || ceiling >= 500) && (visibility >= 1 || visibility == null))
                return MetarCondition.Ifr;
            else
                return MetarCondition.Lifr;
        }

        /// <summary>
        /// Gets the altimeter value in Hg.
        /// </summary>
        /// <param name="addDecimal">True to add the decimal point.</param>
        public string GetAltimeterString(bool addDecimal)
        {
            // Altimeter is always four digits, so with addDecimal "2992" becomes "29.92".
            if (Altimeter == null)
                return addDecimal ? "--.--" : "----";
            else
                return addDecimal ? $"{Altimeter.Substring(0, 2)}.{Altimeter.Substring(2, 2)}" : Altimeter;
        }

        [GeneratedRegex(@"^([A-Z\d]{4}) (\d{6}Z)\b")]
        private static partial Regex StationTimeRegex();

        [GeneratedRegex(@"^(?<day>\d{2})(?<hour>\d{2})(?<minute>\d{2})Z$")]
        private static partial Regex ObservationTimeRegex();

        [GeneratedRegex(@"\b(\d{3})(\d{2})(?:G(\d{2}))?KT\b")]
        private static partial Regex WindRegex();

        [GeneratedRegex(@"\bVRB(\d{2})(?:G(\d{2}))?KT\b")]
        private static partial Regex VariableWindSpeedRegex();

        [GeneratedRegex(@"\b(\d{3})V(\d{3})\b")]
        private static partial Regex VariableWindDirectionRegex();

        [GeneratedRegex(@"\b(A|Q)(\d{4})\b")]
        private static partial Regex AltimeterRegex();

        [GeneratedRegex(@"\b(\d{1,2})?( *M?(\d)/(\d+))?SM\b")]
        private static partial Regex VisibilityRegex();

        [GeneratedRegex(@"\b(?:VV|BKN|OVC)(\d{3})(?:CB|TCU)?\b")]
        private static partial Regex CeilingRegex();

        [GeneratedRegex(@"\bRMK\b")]
        private static partial Regex RemarksRegex();
    }
}
