/*
 * Pairs a TextBlock with the Vector2 location where Text renders it.
 */
using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

internal class LocatedTextBlock
{
    public LocatedTextBlock(TextBlock textBlock, Vector2 location)
    {
        TextBlock = textBlock;
        Location = location;
    }
    
    public TextBlock TextBlock { get; init; }
    public Vector2 Location { get; init; }
}
