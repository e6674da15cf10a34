using System;

namespace Quamerio.Nas.Common
{
    /// <summary>
    /// Utility tools for working with the enum <see cref="VoiceType"/>
    /// </summary>
    public static class VoiceTypeExtensions
    {
        /// <summary>
        /// Converts lowercase character representation of a flight plan voice type (t, r, v) to enum.
        /// If <paramref name="s"/> is none of those values, <see cref="VoiceType.Unknown"/> is returned.
        /// </summary>
        public static VoiceType ToVoiceType(this string s)
        {
            // Matching ignores case, so "T" also maps to TextOnly. ToLower uses the current
            // culture. The whole string must be one of the three letters: "tv" or "" gives
            // Unknown. A null string throws, because ToLower is called on it.
            return s.ToLower() switch
            {
                "t" => VoiceType.TextOnly,
                "r" => VoiceType.ReceiveOnly,
                "v" => VoiceType.Full,
                _ => VoiceType.Unknown,
            };
        }

        /// <summary>
        /// Converts to lowercase letter representation of an enum value
        /// If <paramref name="vt"/> is none of the known voice types, "?" is returned.
        /// </summary>
        public static string GetVoiceTypeId(this VoiceType vt)
        {
            // For the three known types this is the inverse of ToVoiceType. Unknown, and any
            // out-of-range value, gives "?", which ToVoiceType turns back into Unknown.
            return vt switch
            {
                VoiceType.TextOnly => "t",
                VoiceType.ReceiveOnly => "r",
                VoiceType.Full => "v",
                _ => "?",
            };
        }

        /// <summary>
        /// Returns the actual tag that would be in an FDIO during voice type filtering.
        /// </summary>
        public static string GetAircraftIdTag(this VoiceType vt)
        {
            // Full, Unknown and any other value give an empty string, so a caller can always
            // append the result to an aircraft ID.
            return vt switch
            {
                VoiceType.ReceiveOnly => "/R",
                VoiceType.TextOnly => "/T",
                _ => "",
            };
        }
    }
}
