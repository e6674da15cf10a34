/*
 * A bordered menu pick area holding one text label. The base is given the border style as its
 * style, and Style is then set to the label's style. A centred label is aligned in the middle.
 * Otherwise it gets half a character of padding on one side. SetStyle restyles both the node and
 * the text.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

public class MenuPickArea : MenuPickAreaBase
{
    private readonly Text mText;

    public MenuPickArea(string label, int widthChars, Style style, Style borderStyle, Style cursorEmphasisStyle, bool centered = false) : base(widthChars, borderStyle, borderStyle, cursorEmphasisStyle)
    {
        Style = style;
        mText = new Text(label, style)
        {
            WidthGrow = 1,
        };
        if (centered)
        {
            mText.HorizontalAlignment = HorizontalAlignment.Center;
        }
        else
        {
            Padding = new Padding(0, 0, 0, 0.5, style);
        }
        Children.Add(mText);
    }

    public void SetStyle(Style style)
    {
        Style = style;
        // Both the node and the text must change together, or the label keeps its old style.
        mText.SetAllStyles(style);
    }
}
