/*
 * Lays out, draws and hit tests a block of styled text fragments. Calculate measures the text
 * block with the font size and sizes the node to it. Render places the text inside the content
 * area by the node's alignment and works out a circumscribe box around it. That box is also used
 * as the border area and for hover and press tests. Each render sets every fragment's color from
 * its selection, hover or base style. The fragment list and the text block are kept index-aligned,
 * and only SetText rebuilds that link.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Rectangle = System.Drawing.Rectangle;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

public class Text : Node
{
    /// <summary>
    /// CIRCUMSCRIBE_PADDING is the gap in pixels between the text and the circumscribe box.
    /// CIRCUMSCRIBE_WIDTH is that box's border width.
    /// </summary>
    private const int Y_PADDING = 3;
    private const int CIRCUMSCRIBE_PADDING = 2;
    private const int CIRCUMSCRIBE_WIDTH = 1;

    private readonly TextBlock mTextBlock;
    private readonly List<EramTextFragment> mTextFragments;
    private readonly int? mOverrideFontSize;

    /// <summary>
    /// mTextSize is the measured text size stored by Calculate. Render uses it, so Calculate must
    /// run before render, or the text is placed at size zero.
    /// </summary>
    private Size mTextSize;

    private Rectangle mCircumscribeBox;

    public ReadOnlyCollection<EramTextFragment> TextFragments => mTextFragments.AsReadOnly();

    public int LineSpacing { get => mTextBlock.LineSpacing; set => mTextBlock.LineSpacing = value; }

    public bool ShowCircumscription { get; set; }
    public Style? CircumscriptionStyle { get; set; }
    public Style? CircumscriptionCursorEmphasisStyle { get; set; }

    public bool IsSelected { get; set; }

    /// <summary>
    /// Overriding BorderArea makes other code that hit tests a Text node use the circumscribe box,
    /// not the node's own border.
    /// </summary>
    public override Rectangle BorderArea => mCircumscribeBox;

    public Text(List<EramTextFragment> textFragments, int lineSpacing = 0, int? overrideFontSize = null)
    {
        mTextBlock = new TextBlock(lineSpacing);
        // The caller's list is kept, not copied, and SetText clears and refills that same list.
        mTextFragments = textFragments;
        mOverrideFontSize = overrideFontSize;

        LineSpacing = lineSpacing;

        Padding = new Padding(Y_PADDING, 0);

        VerticalAlignment = VerticalAlignment.Center;

        GenerateTextBlock();
    }

    public Text(EramTextFragment textFragment, int lineSpacing = 0, int? overrideFontSize = null)
        : this([textFragment], lineSpacing, overrideFontSize)
    {
    }

    public Text(string text, Style style, int? overrideFontSize = null) : this(
        [new EramTextFragment(text, style)],
        overrideFontSize: overrideFontSize)
    {
    }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        Location = location;
        
        var yPadding = VerticalAlignment switch
        {
            VerticalAlignment.Center => ContentArea.Top + (ContentArea.Height - mTextSize.Height) / 2,
            VerticalAlignment.Bottom => ContentArea.Bottom - mTextSize.Height,
            _ => ContentArea.Top
        };
        var xPadding = HorizontalAlignment switch
        {
            HorizontalAlignment.Center => ContentArea.Left + (ContentArea.Width - mTextSize.Width) / 2,
            HorizontalAlignment.Right => ContentArea.Right - mTextSize.Width,
            _ => ContentArea.Left
        };

        Point textBlockLocation = new Point(xPadding, yPadding);
        
        // The box grows the text rectangle by 2 on each side. A 40 by 12 text at (14, 14) gives a
        // box at (12, 12), 44 by 16. It is worked out before the visibility check, so hidden text
        // still holds a current hit area.
        mCircumscribeBox = new Rectangle(
            textBlockLocation.X - CIRCUMSCRIBE_PADDING,
            textBlockLocation.Y - CIRCUMSCRIBE_PADDING,
            mTextSize.Width + CIRCUMSCRIBE_PADDING * 2,
            mTextSize.Height + CIRCUMSCRIBE_PADDING * 2
            );
        
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        // Colors must be refreshed before drawing, because hover and selection can change between
        // frames without SetText being called.
        UpdateStyles();

        base.InternalRender(location, engine, zIndex);
        
        RenderCircumscription(engine, zIndex);

        engine.RenderText(mTextBlock, textBlockLocation, zIndex + ZIndex, FontType.EramText, GetFontSize());
    }

    private void RenderCircumscription(DisplayEngine engine, double zIndex)
    {
        if (IsSelected)
        {
            // The selection fill comes only from the first fragment's selection style. If it is
            // missing, drawing falls through to the hover or circumscription box below.
            var selectionStyle = mTextFragments.FirstOrDefault()?.SelectionEmphasisStyle;
            if (selectionStyle != null)
            {
                engine.RenderQuad(
                    mCircumscribeBox,
                    zIndex + ZIndex,
                    selectionStyle.BackgroundColor,
                    IsHovering && CircumscriptionCursorEmphasisStyle != null
                        ? CircumscriptionCursorEmphasisStyle.ForegroundColor
                        : selectionStyle.BackgroundColor,
                    CIRCUMSCRIBE_WIDTH
                );
                return;
            }
        }
        
        Color borderColor;
        Color backgroundColor;

        if (IsHovering && CircumscriptionCursorEmphasisStyle != null)
        {
            borderColor = CircumscriptionCursorEmphasisStyle.ForegroundColor;
            backgroundColor = ShowCircumscription && CircumscriptionStyle != null
                ? CircumscriptionStyle.BackgroundColor
                : new Color();
        }
        else if (ShowCircumscription && CircumscriptionStyle != null)
        {
            borderColor = CircumscriptionStyle.ForegroundColor;
            backgroundColor = CircumscriptionStyle.BackgroundColor;
        }
        else
        {
            return;
        }

        engine.RenderQuad(
            mCircumscribeBox,
            zIndex + ZIndex,
            backgroundColor,
            borderColor,
            CIRCUMSCRIBE_WIDTH
        );
    }

    public void SetText(List<EramTextFragment> text)
    {
        // The list is cleared and refilled, then the text block is rebuilt, so the two stay
        // aligned by index for UpdateStyles.
        mTextFragments.Clear();
        mTextFragments.AddRange(text);
        GenerateTextBlock();
    }

    public void SetText(string text, Style style)
    {
        SetText([new EramTextFragment(text, style)]);
    }

    public void SetAllStyles(Style style)
    {
        // This changes only the fragment styles. The visible color follows on the next render
        // through UpdateStyles, but the font size used by Calculate changes too if the first
        // fragment's style holds a different size.
        mTextFragments.ForEach(f => f.Style = style);
    }

    public int GetLineCount()
    {
        // Example: three fragments with one marked AddNewLineToEnd gives 2. A trailing newline on
        // the last fragment also counts as a line.
        return mTextFragments.Count(t => t.AddNewLineToEnd) + 1;
    }

    private void GenerateTextBlock()
    {
        mTextBlock.Fragments.Clear();
        foreach (var fragment in  mTextFragments)
        {
            mTextBlock
                .Fragments
                .Add(new TextFragment(fragment.Text, fragment.Style.ForegroundColor,
                    underlineColor: fragment.UnderlineStyle.ForegroundColor,
                    underlined: fragment.Underlined,
                    addNewLineToEnd: fragment.AddNewLineToEnd));
        }
    }

    private void UpdateStyles()
    {
        for (var i = 0; i < mTextFragments.Count; i++)
        {
            // Selection wins over hover, and hover wins over the base style. A fragment without
            // the matching emphasis style falls back to the next one.
            if (IsSelected && mTextFragments[i].SelectionEmphasisStyle != null)
            {
                mTextBlock.Fragments[i].Color = mTextFragments[i].SelectionEmphasisStyle!.ForegroundColor;
            }
            else if (IsHovering && mTextFragments[i].CursorEmphasisStyle != null)
            {
                mTextBlock.Fragments[i].Color = mTextFragments[i].CursorEmphasisStyle!.ForegroundColor;
            }
            else
            {
                mTextBlock.Fragments[i].Color = mTextFragments[i].Style.ForegroundColor;
            }

            mTextBlock.Fragments[i].UnderlineColor = mTextFragments[i].UnderlineStyle!.ForegroundColor;
        }
    }

    private int GetFontSize()
    {
        // The override wins. Otherwise the first fragment's font size is used, and 1 is used when
        // there are no fragments.
        return mOverrideFontSize ?? mTextFragments.FirstOrDefault()?.Style.FontSize ?? 1;
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);

        mTextSize = engine.MeasureText(mTextBlock, FontType.EramText, GetFontSize());
        CalculateSize(mTextSize.Width, mTextSize.Height);
    }

    public override bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence)
    {
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            // In the StartInput pass hover is always cleared and the pick is never claimed.
            IsHovering = false;
            return false;
        }
        
        if (mCircumscribeBox.Contains(e.Location))
        {
            IsHovering = true;
            return true;
        }

        IsHovering = false;
        return false;
    }

    public override bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (PickAction == null)
        {
            return false;
        }

        if (!mCircumscribeBox.Contains(e.Location))
        {
            return false;
        }
        
        // The pick action is told whether the middle button was pressed. Any other button passes
        // false.
        PickAction(e.Button == Avalonia.Input.MouseButton.Middle);
        return true;
    }
}
