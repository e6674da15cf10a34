/*
 * Draws one DCB button as a filled quad, then its text lines centered inside Bounds at a depth
 * just above that quad. The background is darker while IsDepressed, and the text color is
 * highlight when IsActive, hover green when the cursor is over an equal button, and white
 * otherwise. Equality compares Function and the line texts, and IsHovering relies on it to find
 * this button in the context's CursorOverDcbButton values. Subclasses reuse RenderBackground, the
 * shared colors and LINE_SPACING, and override Render, RenderText or PrimaryTextColor.
 */
using Quamerio.Nas.Render.Engine.Renderable.Text;
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbButton
{
    protected static readonly Color sColorDcbDepressed = Color.FromArgb(45, 45, 45);
    protected static readonly Color sColorDcbHighlight = Color.FromArgb(255, 220, 40);
    protected static readonly Color sColorDcbText = Color.White;
    protected static readonly Color sColorDcbTextHover = Color.Lime;
    private static readonly Color sColorDcbButton = Color.FromArgb(56, 56, 56);
    protected const int LINE_SPACING = 4;
    protected readonly AsdexDisplayContext mDisplayContext;
    protected readonly AsdexWindow mWindow;

    public DcbButton(
        DcbFunction function,
        List<string> lines,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
    {
        mDisplayContext = displayContext;
        mWindow = window;
        // IsLarge is taken from the function only here, so assigning Function later leaves IsLarge
        // unchanged unless it is set as well.
        IsLarge = function.IsLarge();
        Function = function;
        Lines = lines;
    }

    /// <summary>
    /// Builds an empty Vacant placeholder; with no lines, RenderText draws nothing, and Vacant
    /// counts as large.
    /// </summary>
    public DcbButton(AsdexDisplayContext displayContext, AsdexWindow window)
        : this(DcbFunction.Vacant, new List<string>(), displayContext, window) { }

    protected DisplayEngine Engine => mWindow.Engine;

    public Rectangle Bounds { get; set; }

    public bool IsLarge { get; set; }

    public DcbFunction Function { get; set; }

    public bool IsActive { get; set; }

    public bool IsDepressed { get; set; }

    protected virtual Color PrimaryTextColor => IsHovering ? sColorDcbTextHover : sColorDcbText;

    /// <summary>
    /// Hover never shows on a depressed button, and the match is by Equals, so another button with
    /// the same function and lines also counts as hovered.
    /// </summary>
    protected bool IsHovering =>
        !IsDepressed
        && mDisplayContext.CursorOverDcbButton.Values.Any(b => Equals(b));

    public List<string> Lines { get; set; }

    public virtual void Render(double z, int fontSize, int brightness)
    {
        var color = RenderUtils.ApplyColorBrightness(
            IsDepressed ? sColorDcbDepressed : sColorDcbButton,
            brightness);
        RenderBackground(color, z);
        // The 0.01 depth step puts the text above the background quad drawn at z.
        RenderText(z + .01, fontSize, brightness);
    }

    public virtual bool Equals(DcbButton? other)
    {
        if (other == null)
        {
            return false;
        }

        // Lines are compared element by element, so two separate buttons with the same function
        // and the same texts compare equal.
        return Function == other.Function && Lines.SequenceEqual(other.Lines);
    }

    protected void RenderBackground(Color color, double z)
    {
        Engine.RenderQuad(Bounds, z, color);
    }

    protected virtual void RenderText(double z, int fontSize, int brightness)
    {
        if (Lines.Count == 0)
        {
            return;
        }

        var rendersSize = 0;
        var sizes = new List<Size>();
        foreach (var line in Lines)
        {
            var size = Engine.MeasureText(line, FontType.Asdex, fontSize);
            sizes.Add(size);
            rendersSize += size.Height;
        }

        rendersSize += (Lines.Count - 1) * LINE_SPACING;

        // Active highlight wins over the hover color.
        var color = RenderUtils.ApplyColorBrightness(
            IsActive ? sColorDcbHighlight : PrimaryTextColor,
            brightness);
        // Centers the block vertically: with a 60-high button and a 50-high block, yOff = 5; a
        // block taller than the button gives a negative offset.
        var yOff = (Bounds.Height - rendersSize) / 2;
        for (var i = 0; i < Lines.Count; i++)
        {
            var textPos = new Point(
                Bounds.X + (Bounds.Width - sizes[i].Width) / 2,
                Bounds.Y + yOff + sizes.Take(i).Sum(l => l.Height)
                + i * LINE_SPACING);
            Engine.RenderText(
                Lines[i],
                color,
                textPos,
                z,
                FontType.Asdex,
                fontSize);
        }
    }
}
