/*
 * Shows four color swatches in a two-by-two grid, each stored once in a dictionary keyed by color.
 * SetSelectedColor marks exactly the swatch matching the color as emphasized. Mouse moves are
 * forwarded to the swatches. A mouse down on a swatch that is not emphasized reports that swatch's
 * color to pickAction. Calculate sets the gap within each row from the current character width on
 * every pass, before running the base layout.
 */
using Quamerio.Nas.Common;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using System;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

public class MenuColorSelectionPickAreas : MenuPickAreaBase
{
    /// <summary>
    /// Used as the gap between the two rows and as the grid's padding on two sides.
    /// </summary>
    private const int Y_PADDING = 3;
    /// <summary>
    /// Half a character width between the swatches in a row.
    /// </summary>
    private const double COLUMN_SEPARATION_CHARS = .5;
    private const int FONT_SIZE = 2;

    /// <summary>
    /// The rows hold these same instances, so emphasis set here is what gets drawn.
    /// </summary>
    private readonly Dictionary<CrrColor, ColorPickArea> mColorPickAreas;
    private readonly List<Row> mRows;
    private readonly Action<CrrColor> mPickAction;

    public MenuColorSelectionPickAreas(int widthChars, Style green, Style coral, Style white, Style yellow, Style emphasisGreen,
        Style emphasisCoral, Style emphasisWhite, Style emphasisYellow, Style borderStyle, Style cursorEmphasisStyle, Action<CrrColor> pickAction)
        : base(widthChars, borderStyle, borderStyle, cursorEmphasisStyle)
    {
        mPickAction = pickAction;
        mColorPickAreas = new()
        {
            [CrrColor.Green] = new ColorPickArea(green, emphasisGreen, cursorEmphasisStyle),
            [CrrColor.Coral] = new ColorPickArea(coral, emphasisCoral, cursorEmphasisStyle),
            [CrrColor.White] = new ColorPickArea(white, emphasisWhite, cursorEmphasisStyle),
            [CrrColor.Yellow] = new ColorPickArea(yellow, emphasisYellow, cursorEmphasisStyle),
        };

        // Two rows of two swatches: green and coral above white and yellow.
        mRows = [new Row(), new Row()];
        mRows[0].Children.AddRange([mColorPickAreas[CrrColor.Green], mColorPickAreas[CrrColor.Coral]]);
        mRows[1].Children.AddRange([mColorPickAreas[CrrColor.White], mColorPickAreas[CrrColor.Yellow]]);

        var grid = new Column { Gap = Y_PADDING, Padding = new Padding(Y_PADDING, 0, Y_PADDING, 0), WidthGrow = 1, HorizontalAlignment = HorizontalAlignment.Center };
        grid.Children.AddRange(mRows);
        Children.Add(grid);
    }

    public void SetSelectedColor(CrrColor color)
    {
        foreach (var kv in mColorPickAreas)
        {
            kv.Value.IsEmphasized = color == kv.Key;
        }
    }

    public override void Calculate(Render.Engine.DisplayEngine engine)
    {
        var charSize = engine.GetCharSize(FontType.EramText, FONT_SIZE);
        // The gap is truncated to an integer. With a character width of 10 it is 5; with 9 it is
        // 4.
        mRows.ForEach(r => r.Gap = (int)(COLUMN_SEPARATION_CHARS * charSize.Width));
        base.Calculate(engine);
    }

    public override bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence)
    {
        // During StartInput every swatch receives the move, so each one can update its own state,
        // and the method then reports false.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mColorPickAreas.Values.ToList().ForEach(v => v.HandleMouseMove(e, precedence));
            return false;
        }
        // Exists stops at the first swatch that returns true, so the swatches after it do not
        // receive this move.
        return mColorPickAreas.Values.ToList().Exists(v => v.HandleMouseMove(e, precedence));
    }

    public override bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // A click on the swatch that is already emphasized matches nothing, so reselecting the
        // current color does nothing and returns false.
        var result = mColorPickAreas.FirstOrDefault(kv => kv.Value.BorderArea.Contains(e.Location) && !kv.Value.IsEmphasized);
        // Every stored swatch is non-null, so a found entry never equals the default pair; only a
        // miss does.
        if (result.Equals(default(KeyValuePair<CrrColor, ColorPickArea>)))
            return false;
        mPickAction.Invoke(result.Key);
        return true;
    }

    /// <summary>
    /// A colored quad whose one-unit border style shows its state.
    /// </summary>
    private sealed class ColorPickArea : Quad
    {
        private const int BORDER_WIDTH = 1;
        public bool IsEmphasized { get; set; }
        private readonly Style mEmphasizedStyle;
        private readonly Style mCursorStyle;

        public ColorPickArea(Style style, Style emphasizedStyle, Style cursorEmphasisStyle) : base(style, 0, 0)
        {
            Style = style;
            mEmphasizedStyle = emphasizedStyle;
            mCursorStyle = cursorEmphasisStyle;
            Border = new Border(BORDER_WIDTH);
        }

        public override void InternalRender(Point location, Render.Engine.DisplayEngine engine, double zIndex)
        {
            // Emphasis takes precedence over hover, so the selected swatch keeps its emphasis
            // border even under the cursor.
            if (IsEmphasized)
            {
                Border.Style = mEmphasizedStyle;
            }
            else if (IsHovering)
            {
                Border.Style = mCursorStyle;
            }
            else
            {
                // With neither state set, the border style is cleared.
                Border.Style = null;
            }
            base.InternalRender(location, engine, zIndex);
        }

        public override void Calculate(Render.Engine.DisplayEngine engine)
        {
            var charSize = engine.GetCharSize(FontType.EramText, FONT_SIZE);
            var charAdvance = engine.GetCharAdvance(FontType.EramText, FONT_SIZE);
            // The width is 4.25 character advances, truncated. With an advance of 8 that is 34,
            // and the height is one character high.
            MinWidth = new HorizontalMeasurement((int)(4.25 * charAdvance));
            MinHeight = new VerticalMeasurement(charSize.Height);
            base.Calculate(engine);
        }
    }
}
