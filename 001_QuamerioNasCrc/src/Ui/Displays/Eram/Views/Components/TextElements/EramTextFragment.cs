/*
 * Holds one run of text with its style and its optional cursor, selection and underline styles,
 * plus its underline and line-break flags. A Text node reads these fields into its text block and
 * picks a color for each run on every render. When no underline style is given, the constructor
 * falls back to the main style, so UnderlineStyle is not null right after construction.
 */
using Avalonia.Media;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

public class EramTextFragment
{
    public string Text { get; set; }
    public Style Style { get; set; }
    public Style? CursorEmphasisStyle { get; set; }
    public Style? SelectionEmphasisStyle { get; set; }
    public Style? UnderlineStyle { get; set; }
    public bool Underlined { get; set; }
    public bool AddNewLineToEnd { get; set; }

    public EramTextFragment(string text, Style style, Style? cursorEmphasisStyle = null,
        Style? selectionEmphasisStyle = null, Style? underlineStyle = null, bool underlined = false,
        bool addNewLineToEnd = false)
    {
        Text = text;
        Style = style;
        CursorEmphasisStyle = cursorEmphasisStyle;
        SelectionEmphasisStyle = selectionEmphasisStyle;
        UnderlineStyle = underlineStyle ?? style;
        Underlined = underlined;
        AddNewLineToEnd = addNewLineToEnd;
    }
}
