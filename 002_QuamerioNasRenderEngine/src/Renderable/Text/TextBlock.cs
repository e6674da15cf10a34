/*
 * Models rich text as an ordered list of fragments, each with its own text, colors and underline
 * settings, grouped into a block with a line spacing. Callers either pass a ready list or append
 * fragments in order. AddLine and AddLines mark each entry to end with a new line.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

public class TextFragment(string text, Color color = default, Color backgroundColor = default,
    Color? underlineColor = default, bool underlined = false, bool addNewLineToEnd = false)
{
    public string Text { get; set; } = text;
    public Color Color { get; set; } = color;
    public Color BackgroundColor { get; set; } = backgroundColor;
    /// <summary>
    /// With no underline color given, the underline takes the text color at construction, so later
    /// changes to Color do not move it.
    /// </summary>
    public Color UnderlineColor { get; set; } = underlineColor ?? color;
    public bool Underlined { get; set; } = underlined;
    public bool AddNewLineToEnd { get; set; } = addNewLineToEnd;
}

public class TextBlock(List<TextFragment> fragments, int lineSpacing = 0)
{
    /// <summary>
    /// Starts a new, empty fragment list for each block.
    /// </summary>
    public TextBlock(int lineSpacing = 0) : this([], lineSpacing)
    {
        
    }

    public TextBlock(TextFragment fragment) : this([fragment])
    {
    }
    
    public List<TextFragment> Fragments { get; } = fragments;

    /// <summary>
    /// Line-to-line spacing.
    /// </summary>
    public int LineSpacing { get; set; } = lineSpacing;


    public void AddLine(string line, Color color = default)
    {
        Fragments.Add(new TextFragment(line, color, addNewLineToEnd: true));
    }

    public void AddLines(IEnumerable<string> lines, Color color)
    {
        foreach (var line in lines)
        {
            Fragments.Add(new TextFragment(line, color, addNewLineToEnd: true));
        }
    }
    
    public void AddFragment(TextFragment fragment)
    {
        Fragments.Add(fragment);
    }
}
