/*
 * Places a TextBlock at an absolute PointF position. Factory helpers wrap either a single colored
 * string or a fragment list into a new block.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

public class TextElement
{
    public TextElement(TextBlock textBlock, PointF position)
    {
        TextBlock = textBlock;
        Position = position;
    }
    
    public TextBlock TextBlock { get; init; }
    
    /// <summary>
    /// Absolute position.
    /// </summary>
    public PointF Position { get; init; }

    public static TextElement Create(string text, Color color, PointF location)
    {
        return new TextElement(new TextBlock([new TextFragment(text, color)]), location);
    }
    
    /// <summary>
    /// The integer Point location converts implicitly to PointF when stored as Position.
    /// </summary>
    public static TextElement Create(List<TextFragment> fragments, Point location, int lineSpacing = 0)
    {
        return new TextElement(new TextBlock(fragments, lineSpacing), location);
    }
}
