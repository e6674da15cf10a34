using System.Collections.Generic;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// TextJustifier provides functionality for adjusting lines of text to equal horizontal line
/// lengths (right justification). Lines are identified within the list of text fragments
/// provided to these methods. A line starts at the first fragment added to the list or
/// following a prior fragment containing a newline ("\n") string, and ends at the end of the
/// list, or with a fragment containing a newline ("\n") string.
/// </summary>
public static class TextJustifier
{
    /// <summary>
    /// Performs right justification of the lines of text contained in the provided list of
    /// fragments.
    /// </summary>
    /// <param name="fragments">
    /// List of text fragments which make up one or more lines of text.
    /// </param>
    public static void RightJustify(List<TextFragment> fragments)
    {
        var lineLength = 0;
        var maxLineLength = 0;

        // First pass through fragment list.  Discover maximum line length.

        foreach (var fragment in fragments)
        {
            // Line length is summed across fragments, since one visual line can span several
            // fragments.
            lineLength += fragment.Text.Length;

            if (lineLength > maxLineLength)
                maxLineLength = lineLength;

            // A fragment ending in a newline closes the line, so the next fragment starts counting
            // from zero.
            if (fragment.AddNewLineToEnd)
                lineLength = 0;
        }

        var lineStart = 0;
        var checkLength = 0;

        // Second pass through fragment list.  Pad lines with spaces where needed to equalize
        // line lengths.

        for (var i = 0; i < fragments.Count; i++)
        {
            checkLength += fragments[i].Text.Length;

            // A trailing line with no newline flag is never padded here, because padding only
            // happens when a line is closed by a flagged fragment.
            if (fragments[i].AddNewLineToEnd)
            {
                if (checkLength < maxLineLength)
                {
                    var spaceCount = maxLineLength - checkLength;
                    var spaces = new string(' ', spaceCount);
                    // Only the first fragment of each line is padded, so the spaces push the whole
                    // line right. Example: with a longest line of 10 chars, a 7-char line gets 3
                    // spaces in front of its first fragment.
                    fragments[lineStart].Text = spaces + fragments[lineStart].Text;
                }

                // The next line begins at the fragment after the one carrying the newline.
                lineStart = i + 1;
                checkLength = 0;
            }
        }
    }
}
