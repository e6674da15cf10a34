/*
 * Draws a display-control button as a flat quad filling Bounds, with its lines of text centered on
 * top and all colors scaled by a brightness value through RenderUtils. Render paints the
 * background at depth z and then calls RenderText at z + 0.01. Subclasses change the look by
 * overriding Render, RenderText or PrimaryTextColor. Depressed darkens the background and blocks
 * hover, and active turns the text to the highlight color. Hover is found by testing this button
 * for equality against the values of the context's CursorOverDcbButton collection.
 */
using System.Drawing;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class DcbButton(
    DcbFunction function,
    List<string> lines,
    SaabSaidDisplayContext displayContext,
    Windows.SaabSaidWindow window)
    : IDisposable
{
    /// <summary>
    /// Shared palette for the depressed background, active-text highlight, normal text and hover
    /// text; it is protected so subclasses reuse it.
    /// </summary>
    protected static readonly Color sColorDcbDepressed = Color.FromArgb(45, 45, 45);
    protected static readonly Color sColorDcbHighlight = Color.FromArgb(255, 220, 40);
    protected static readonly Color sColorDcbText = Color.White;
    protected static readonly Color sColorDcbTextHover = Color.Lime;

    private static readonly Color sColorDcbButton = Color.FromArgb(56, 56, 56);

    protected const int LINE_SPACING = 4;

    protected readonly SaabSaidDisplayContext mDisplayContext = displayContext;
    protected readonly Windows.SaabSaidWindow mWindow = window;

    private bool mIsDisposed;

    /// <summary>
    /// Builds an empty Vacant button with no text, so Render draws only its background; Vacant
    /// counts as large, so IsLarge starts true.
    /// </summary>
    public DcbButton(SaabSaidDisplayContext displayContext, Windows.SaabSaidWindow window)
        : this(DcbFunction.Vacant, [], displayContext, window)
    {

    }

    protected DisplayEngine Engine => mWindow.Engine;

    protected virtual Color PrimaryTextColor => IsHovering ? sColorDcbTextHover : sColorDcbText;

    /// <summary>
    /// True while the button is not depressed and any value in the context's CursorOverDcbButton
    /// collection equals this button.
    /// </summary>
    protected bool IsHovering => !IsDepressed && mDisplayContext.CursorOverDcbButton.Values.Any(b => Equals(b));

    public Rectangle Bounds { get; set; }

    /// <summary>
    /// Computed once from the constructor's function; assigning Function later leaves IsLarge
    /// unchanged.
    /// </summary>
    public bool IsLarge { get; set; } = function.IsLarge();

    public DcbFunction Function { get; set; } = function;

    public bool IsActive { get; set; }

    public bool IsDepressed { get; set; }

    public List<string> Lines { get; set; } = lines;

    public virtual void Render(double z, int fontSize, int brightness)
    {
        Color backgroundColor = RenderUtils.ApplyColorBrightness((IsDepressed ? sColorDcbDepressed : sColorDcbButton), brightness);
        RenderBackground(backgroundColor, z);
        RenderText(z + 0.01, fontSize, brightness);
    }

    /// <summary>
    /// Equal when the function and the text lines match in order; bounds and state flags are
    /// ignored, and null gives false.
    /// </summary>
    public virtual bool Equals(DcbButton other)
    {
        return other is not null &&
            Function == other.Function &&
            Lines.SequenceEqual(other.Lines);
    }

    protected void RenderBackground(Color color, double z)
    {
        Engine.RenderQuad(Bounds, z, color);
    }

    protected virtual void RenderText(double z, int fontSize, int brightness, Color? colorOverride = null)
    {
        if (Lines.Count == 0)
        {
            return;
        }

        int totalTextHeight = 0;
        List<Size> textSizes = [];
        foreach (string line in Lines)
        {
            Size textSize = Engine.MeasureText(line, FontType.SaabSaid, fontSize);
            textSizes.Add(textSize);
            totalTextHeight += textSize.Height;
        }

        // The gap goes only between lines, so a single line adds none.
        totalTextHeight += (Lines.Count - 1) * LINE_SPACING;

        // Precedence is an explicit override, then the highlight when IsActive, then
        // PrimaryTextColor, which itself switches to the hover color.
        Color color = RenderUtils.ApplyColorBrightness((colorOverride ?? (IsActive ? sColorDcbHighlight : PrimaryTextColor)), brightness);

        // Integer division drops an odd pixel; text taller than Bounds gives a negative offset and
        // spills above the top.
        int vOffset = (Bounds.Height - totalTextHeight) / 2;
        for (int i = 0; i < Lines.Count; ++i)
        {
            Point point = new(
                Bounds.X + (Bounds.Width - textSizes[i].Width) / 2,
                Bounds.Y + vOffset + textSizes.Take(i).Sum(l => l.Height) + i * LINE_SPACING);
            Engine.RenderText(Lines[i], color, point, z, FontType.SaabSaid, fontSize);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The flag turns repeated calls into no-ops; overrides such as the system-state button do
    /// their own cleanup and then call this.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
    }
}
