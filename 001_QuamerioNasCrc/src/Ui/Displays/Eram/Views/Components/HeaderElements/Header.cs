/*
 * A bordered cell that grows to fill the row and holds one centred text. Calculate sizes the cell
 * from the text's total size. InternalRender draws the cell and then the text at the content
 * area's corner. Both are lifted by the same small z offset, which is larger while hovered.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;

public class Header : Node
{
    protected const int BORDER_WIDTH = 1;

    private readonly Text mText;

    public Header(Style style, Style borderStyle, string text = "")
    {
        Style = style;
        Border = new Border(BORDER_WIDTH, style: borderStyle);
        WidthGrow = 1;
        mText = new Text(text, style)
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            WidthGrow = 1
        };
        Children.Add(mText);
    }

    public void SetText(string text)
    {
        // Uses the header's current Style, so a style change must be made before calling this.
        mText.SetText(text, Style);
    }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        // Set zIndex higher than the parent's zIndex whether hovered or not, so that the header always renders icons above the tabs.
        ZIndex = IsHovering ? 0.001 : 0.0001;
        base.InternalRender(location, engine, zIndex + ZIndex);
        mText.InternalRender(new Point(ContentArea.X, ContentArea.Y), engine, zIndex + ZIndex);
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);
        // Runs after the base calculation, so the cell's size follows the text's measured size.
        CalculateSize(mText.TotalSize.Width, mText.TotalSize.Height);
    }
}
