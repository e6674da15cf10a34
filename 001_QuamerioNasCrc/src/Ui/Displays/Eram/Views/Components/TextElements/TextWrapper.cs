/*
 * Word-wraps styled text fragments to a fixed line width. WrapFragments drops empty fragments,
 * splits each into alternating space and non-space runs, chops runs longer than the width, then
 * packs the pieces greedily and sets AddNewLineToEnd on the last fragment of each line.
 * SplitRawString separately splits text on runs of spaces, slashes and dots.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

public static partial class TextWrapper
{
    public static string[] SplitRawString(string rawString)
    {
        return SplitRegex().Split(rawString);
    }

    public static List<EramTextFragment> WrapFragments(List<EramTextFragment> fragments, int charsPerLine, bool trimLeadingSpaces = false)
    {
        var newFragments = new List<EramTextFragment>();

        if (fragments.Count == 0)
        {
            return newFragments;
        }

        var localFragments = fragments
            .Where(f => !string.IsNullOrEmpty(f.Text))
            .SelectMany(f => SplitFragmentIntoWrappableFragments(f, charsPerLine)).ToList();

        var charCount = 0;

        // shift words across to continue lines
        foreach (var fragment in localFragments)
        {
            // A piece that would overflow ends the previous line and trims that fragment's
            // trailing spaces; for example, width 10 with 7 characters used and a 4-character word
            // gives 11, so the word starts a new line.
            if (charCount + fragment.Text.Length > charsPerLine)
            {
                if (newFragments.Count != 0)
                {
                    // These pieces were newly built by SplitFragmentIntoWrappableFragments, so
                    // changing them leaves the caller's fragments as they were.
                    newFragments[^1].AddNewLineToEnd = true;
                    newFragments[^1].Text = newFragments[^1].Text.TrimEnd();
                    charCount = 0;
                }

                // With trimLeadingSpaces, a space run that would open a wrapped line is dropped
                // instead of being added.
                if (trimLeadingSpaces && string.IsNullOrWhiteSpace(fragment.Text))
                {
                    continue;
                }
            }

            var newFragment = fragment;
            newFragments.Add(newFragment);

            // A fragment that already ends its line resets the count, so the next fragment starts
            // on a fresh line.
            if (newFragment.AddNewLineToEnd)
            {
                charCount = 0;
            }
            else
            {
                charCount += newFragment.Text.Length;
            }
        }

        // remove any trailing new lines
        if (newFragments.Count != 0)
        {
            // Clearing the last line break keeps the output from ending with an empty line.
            newFragments[^1].AddNewLineToEnd = false;
        }

        return newFragments;
    }

    private static List<EramTextFragment> SplitFragmentIntoWrappableFragments(EramTextFragment fragment,
        int charsPerLine)
    {
        var newFragments = new List<EramTextFragment>();

        // split a long sentence into words and spaces that start a new line
        var words = SplitTextIntoWordsAndSpaces(fragment.Text);

        // split words that are long enough to start a new line
        for (var i = 0; i < words.Count; i++)
        {
            var word = words[i];
            var wordLines = new List<string>();

            // Only non-space runs are chopped, so a space run longer than a line stays in one
            // piece.
            if (!string.IsNullOrWhiteSpace(word))
            {
                wordLines.AddRange(SplitWordAcrossLines(word, charsPerLine));
            }
            else
            {
                wordLines.Add(word);
            }

            for (var j = 0; j < wordLines.Count; j++)
            {
                // Only the last piece of the last run keeps the original fragment's
                // AddNewLineToEnd, so an explicit break stays at the end of that fragment's text.
                newFragments.Add(new EramTextFragment(
                    wordLines[j],
                    fragment.Style,
                    fragment.CursorEmphasisStyle,
                    fragment.SelectionEmphasisStyle,
                    fragment.UnderlineStyle,
                    fragment.Underlined,
                    fragment.AddNewLineToEnd && i == words.Count - 1 && j == wordLines.Count - 1
                ));
            }
        }

        return newFragments;
    }

    private static List<string> SplitTextIntoWordsAndSpaces(string text)
    {
        var splitResult = new List<string>();
        // A new run starts each time a character's kind changes; for example, "  ab c" gives "  ",
        // "ab", " " and "c".
        var expectingWordOrSpace = text.StartsWith(' ');

        var currentLine = new StringBuilder();

        foreach (var c in text)
        {
            if ((c == ' ') != expectingWordOrSpace)
            {
                splitResult.Add(currentLine.ToString());
                currentLine.Clear();

                expectingWordOrSpace = !expectingWordOrSpace;
            }

            currentLine.Append(c);
        }

        splitResult.Add(currentLine.ToString());

        return splitResult;
    }

    public static List<string> SplitWordAcrossLines(string word, int charsPerLine)
    {
        var splitResult = new List<string>();

        while (word.Length > 0)
        {
            // For example, "abcdefgh" at width 3 gives "abc", "def" and "gh".
            if (word.Length <= charsPerLine)
            {
                splitResult.Add(word);
                break;
            }

            splitResult.Add(word[..charsPerLine]);
            word = word.Remove(0, charsPerLine);
        }

        return splitResult;
    }

    /// <summary>
    /// The group captures the separators, so Regex.Split keeps them in the result.
    /// </summary>
    [GeneratedRegex("([ /\\.]+)")]
    private static partial Regex SplitRegex();
}
