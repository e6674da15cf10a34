/*
 * Turns layout sizes given either in pixels or in multiples of a character's width or height into
 * whole pixel values for the display engine. HorizontalMeasurement and VerticalMeasurement hold a
 * raw value and produce a pixel value only when Calculate is called with an engine, so Value reads
 * the result of the last Calculate, and a value assigned through the setter shows up only after
 * the next one. Margin and Padding each group four such measurements, vertical for top and bottom
 * and horizontal for left and right, and pass Calculate on to all four. Border holds a width and
 * the styles that choose its color.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;

public class Margin
{
    private readonly VerticalMeasurement mTop;
    private readonly HorizontalMeasurement mRight;
    private readonly VerticalMeasurement mBottom;
    private readonly HorizontalMeasurement mLeft;
    /// <summary>
    /// Setting a side stores a raw pixel count; the getter keeps returning the old result until
    /// Calculate runs again.
    /// </summary>
    public int Top { get => mTop.Value; set => mTop.Value = value; }
    public int Right { get => mRight.Value; set => mRight.Value = value; }
    public int Bottom { get => mBottom.Value; set => mBottom.Value = value; }
    public int Left { get => mLeft.Value; set => mLeft.Value = value; }

    public Margin(int topPixels, int rightPixels, int bottomPixels, int leftPixels)
    {
        mTop = new VerticalMeasurement(topPixels);
        mRight = new HorizontalMeasurement(rightPixels);
        mBottom = new VerticalMeasurement(bottomPixels);
        mLeft = new HorizontalMeasurement(leftPixels);
    }
/// <summary>
/// Character sizes are converted with the style's font; lineSpacing applies only to top and bottom,
/// and each addPixels value is added after scaling.
/// </summary>
public Margin(double topCharHeight, double rightCharWidth, double bottomCharHeight, double leftCharWidth, Style style, int lineSpacing = 0,
        int addPixelsTop = 0, int addPixelsRight = 0, int addPixelsBottom = 0, int addPixelsLeft = 0)
    {
        mTop = new VerticalMeasurement(topCharHeight, style, lineSpacing, addPixelsTop);
        mRight = new HorizontalMeasurement(rightCharWidth, style, addPixelsRight);
        mBottom = new VerticalMeasurement(bottomCharHeight, style, lineSpacing, addPixelsBottom);
        mLeft = new HorizontalMeasurement(leftCharWidth, style, addPixelsLeft);
    }
    /// <summary>
    /// y sets top and bottom, x sets right and left, all in pixels.
    /// </summary>
    public Margin(int y, int x) : this(y, x, y, x)
    {
    }

    public Margin(int margin) : this(margin, margin, margin, margin)
    {
    }

    public Margin() : this(0)
    {
    }
    
    /// <summary>
    /// Must run before Top, Right, Bottom or Left are read; until the first call they are all zero.
    /// </summary>
    public void Calculate(DisplayEngine engine)
    {
        mTop.Calculate(engine);
        mRight.Calculate(engine);
        mBottom.Calculate(engine);
        mLeft.Calculate(engine);
    }
}

/// <summary>
/// Built and calculated exactly as Margin is, with the same rule that sides read zero until
/// Calculate runs.
/// </summary>
public class Padding
{
    private readonly VerticalMeasurement mTop;
    private readonly HorizontalMeasurement mRight;
    private readonly VerticalMeasurement mBottom;
    private readonly HorizontalMeasurement mLeft;
    public int Top { get => mTop.Value; set => mTop.Value = value; }
    public int Right { get => mRight.Value; set => mRight.Value = value; }
    public int Bottom { get => mBottom.Value; set => mBottom.Value = value; }
    public int Left { get => mLeft.Value; set => mLeft.Value = value; }

    public Padding(int topPixels, int rightPixels, int bottomPixels, int leftPixels)
    {
        mTop = new VerticalMeasurement(topPixels);
        mRight = new HorizontalMeasurement(rightPixels);
        mBottom = new VerticalMeasurement(bottomPixels);
        mLeft = new HorizontalMeasurement(leftPixels);
    }

    public Padding(double topCharHeight, double rightCharWidth, double bottomCharHeight, double leftCharWidth, Style style, int lineSpacing = 0,
        int addPixelsTop = 0, int addPixelsRight = 0, int addPixelsBottom = 0, int addPixelsLeft = 0)
    {
        mTop = new VerticalMeasurement(topCharHeight, style, lineSpacing, addPixelsTop);
        mRight = new HorizontalMeasurement(rightCharWidth, style, addPixelsRight);
        mBottom = new VerticalMeasurement(bottomCharHeight, style, lineSpacing, addPixelsBottom);
        mLeft = new HorizontalMeasurement(leftCharWidth, style, addPixelsLeft);
    }

    public Padding(int y, int x) : this(y, x, y, x)
    {
    }

    public Padding(int padding) : this(padding, padding, padding, padding)
    {
    }

    public Padding() : this(0)
    {
    }

    public void Calculate(DisplayEngine engine)
    {
        mTop.Calculate(engine);
        mRight.Calculate(engine);
        mBottom.Calculate(engine);
        mLeft.Calculate(engine);
    }
}

public class Border
{
    public int Width { get; set; }
    public Style? Style { private get; set; }
    public Style? CursorEmphasisStyle { private get; set; }

    public Border(int width = 0, Style? style = null, Style? cursorEmphasisStyle = null)
    {
        Width = width;
        Style = style;
        CursorEmphasisStyle = cursorEmphasisStyle;
    }

    /// <summary>
    /// The cursor emphasis color wins only while hovering and when that style is set; otherwise the
    /// normal style's foreground, or the default Color (Color.Empty) when no style is set.
    /// </summary>
    public Color GetColor(bool isHovering)
    {
        if (isHovering && CursorEmphasisStyle != null)
        {
            return CursorEmphasisStyle.ForegroundColor;
        }

        return Style?.ForegroundColor ?? new Color();
    }
}

public class HorizontalMeasurement
{
    private readonly Style? mStyle;
    /// <summary>
    /// When both are set, mFontSize takes precedence over the style's font size.
    /// </summary>
    private readonly int? mFontSize;
    private readonly int mAddPixels;
    private double mRawValue;
    private int mCalculatedPixelValue;

    public int Value
    {
        get => mCalculatedPixelValue;
        // Assigns the raw value only; Value returns it after the next Calculate.
        set => mRawValue = value;
    }

    public HorizontalMeasurement(int pixelValue)
    {
        mRawValue = pixelValue;
    }

    public HorizontalMeasurement(double charWidthValue, Style style, int addPixels = 0)
    {
        mRawValue = charWidthValue;
        mStyle = style;
        mAddPixels = addPixels;
    }

    public HorizontalMeasurement(double charWidthValue, int fontSize, int addPixels = 0)
    {
        mRawValue = charWidthValue;
        mFontSize = fontSize;
        mAddPixels = addPixels;
    }

    public void Calculate(DisplayEngine engine)
    {
        // The truncated raw value stays the result when no font size is known, so pixel
        // measurements come out unchanged.
        mCalculatedPixelValue = (int)mRawValue;
        
        int? fontSize = mFontSize ?? mStyle?.FontSize;
        if (fontSize is null)
            return;
        
        // Character advance times the raw value, truncated, plus mAddPixels; for example an
        // advance of 8 with raw 0.5 and 1 added pixel gives 4 + 1 = 5.
        mCalculatedPixelValue = (int) (engine.GetCharAdvance(FontType.EramText, (int)fontSize) * mRawValue) + mAddPixels;
    }
}

public class VerticalMeasurement
{
    private readonly Style? mStyle;
    private readonly int? mFontSize;
    private readonly int mAddPixels;
    private readonly int mLineSpacing;
    private double mRawValue;
    private int mCalculatedPixelValue;

    public int Value
    {
        get => mCalculatedPixelValue;
        set => mRawValue = value;
    }

    public VerticalMeasurement(double charWidthValue, int fontSize, int addPixels = 0)
    {
        mRawValue = charWidthValue;
        mFontSize = fontSize;
        mAddPixels = addPixels;
    }

    public VerticalMeasurement(int pixelValue)
    {
        mRawValue = pixelValue;
    }

    public VerticalMeasurement(double charHeightValue, Style style, int lineSpacing, int addPixels = 0)
    {
        mRawValue = charHeightValue;
        mStyle = style;
        mAddPixels = addPixels;
        mLineSpacing = lineSpacing;
    }

    public void Calculate(DisplayEngine engine)
    {
        // As in the horizontal case, a measurement with no font size keeps its truncated raw value
        // and ignores line spacing.
        mCalculatedPixelValue = (int)mRawValue;

        int? fontSize = mFontSize ?? mStyle?.FontSize;
        if (fontSize is null)
            return;
        
        // Line spacing is counted only between lines: raw 2 gives one gap, 0.5 rounds up to 1 and
        // gives none, and zero or negative values give none.
        var lineCount = Math.Max(0, (int)Math.Ceiling(mRawValue) - 1);

        // For example a character height of 14, raw 2, line spacing 2 and 1 added pixel give 28 +
        // 2 + 1 = 31.
        mCalculatedPixelValue = (int)(engine.GetCharSize(FontType.EramText, (int)fontSize).Height * mRawValue)
                                + mLineSpacing * lineCount
                                + mAddPixels;
    }
}
