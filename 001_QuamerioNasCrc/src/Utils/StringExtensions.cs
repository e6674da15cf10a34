using System.Diagnostics.CodeAnalysis;

namespace Quamerio.Nas.Crc.Utils;

/// <summary>
/// <para>
/// A set of extension methods for the <see cref="string"/> class.
/// </para>
/// </summary>
public static class StringExtensions {
    /// <summary>
    /// Tokenizes a string into an array of strings by the space (" ") character.
    /// </summary>
    /// <param name="s">The string to tokenize.</param>
    /// <returns>An array of strings split by the space character.</returns>
    public static string[] Tokenize(this string s) => s.Split(' ', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// Splits a command into its command and its arguments, if any exist.
    /// </summary>
    /// <param name="s">The command</param>
    /// <returns>A tuple of the command and its arguments.</returns>
    public static (string command, List<string> parameters) SplitCommand(this string s) {
        // Tokenizing drops repeated spaces, so empty or blank input returns an empty command and
        // no parameters.
        var tokens = s.Tokenize();
        return tokens.Length == 0
            ? ("", [])
            : (tokens[0], tokens.Skip(1).ToList());
    }

    /// <summary>
    /// For example, "A_B_C" gives ("A","B","C"), "A_C" gives ("A","","C"), and "A" gives
    /// ("A","","").
    /// </summary>
    public static (string prefix, string infix, string suffix) GetPrefixInfixSuffix(this string callsign) {
        var prefixOffset = callsign.IndexOf('_');
        if (prefixOffset == -1) return (callsign, "", "");

        var prefix = callsign[..prefixOffset];

        var suffixOffset = callsign.LastIndexOf('_');
        var suffix = "";
        if (suffixOffset != -1 && suffixOffset < callsign.Length)
            suffix = callsign[(suffixOffset + 1)..];

        var infix = "";
        // Any underscores between the first and last one stay inside the infix.
        if (suffixOffset - prefixOffset > 1)
            infix = callsign[(prefixOffset + 1)..suffixOffset];

        return (prefix, infix, suffix);
    }

    public static string Truncate(this string value, int maxLength) {
        return value.Length > maxLength ? value[..maxLength] : value;
    }
}
