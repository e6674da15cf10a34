/*
 * Models one clickable button: it keeps pushed, hover and value state, reacts to mouse input
 * according to its Behavior, and draws itself as a bevelled quad with centered text lines. A host
 * forwards mouse enter, leave, down, up and wheel calls. A Spinner requests mouse capture when
 * pushed and moves Value by wheel steps that stop at the min or max. A second press or Cancel
 * releases capture and raises Spun. Spinning handlers can rewrite each step, and FormatButtonLabel
 * handlers can rewrite the label before it is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DcbButton(DcbButtonType behavior, double minValue, double maxValue, double increment, bool displayZeroAsOff, bool verticallyCentered)
{
    /// <summary>
    /// Dimmed colors multiply each RGB channel by this and truncate the result, so a channel of 200
    /// becomes (int)(200 * 0.45) = 90.
    /// </summary>
    private const double DIM_FACTOR = 0.45;
    public const int FULL_WIDTH = 76;
    public const int WX_WIDTH_HORIZONTAL = 49;
    public const int WX_HEIGHT_VERTICAL = 50;
    public const int FULL_HEIGHT = 80;
    public const int HALF_HEIGHT = 40;

    private static readonly Color sBackColor = Color.FromArgb(0, 44, 0);
    private static readonly Color sPushedBackColor = Color.FromArgb(0, 78, 0);
    private static readonly Color sForeColor = Color.FromArgb(200, 200, 200);
    private static readonly Color sHighlightColor = Color.FromArgb(85, 85, 85);
    private static readonly Color sShadowColor = Color.FromArgb(0, 0, 0);
    private static readonly Color sHoverColor = Color.FromArgb(255, 255, 153);
    private static readonly Color sWeatherAvailable = Color.FromArgb(50, 50, 100);
    private static readonly Color sWeatherAvailableSelected = Color.FromArgb(70, 70, 100);

    /// <summary>
    /// Indexed by the fontSize passed to Render, so only font sizes 0 to 2 are usable; each entry
    /// is the vertical gap used between label lines.
    /// </summary>
    private static readonly int[] sLinePadding = [1, 2, 3];
    /// <summary>
    /// Horizontal nudge added to the text center, indexed by the same font size.
    /// </summary>
    private static readonly int[] sLeftPadding = [1, 0, 1];
    private readonly double mMinValue = minValue;
    private readonly double mMaxValue = maxValue;
    private readonly double mIncrement = increment;
    private readonly bool mDisplayZeroAsOff = displayZeroAsOff;
    private readonly bool mVerticallyCentered = verticallyCentered;

    /// <summary>
    /// Set by HandleMouseEnter and HandleMouseLeave; it only changes the text color in Render, and
    /// only while the button is enabled and not dimmed.
    /// </summary>
    private bool mHovering;
    /// <summary>
    /// The Value captured when a spinner is pushed, so that Cancel can restore it.
    /// </summary>
    private double mLastValue;

    public DcbButtonType Behavior { get; } = behavior;

    public event EventHandler<FormatButtonLabelEventArgs>? FormatButtonLabel;
    public event EventHandler<SpinningEventArgs>? Spinning;
    public event EventHandler? Spun;
    public event EventHandler? Toggled;
    public event EventHandler? Click;
    public event EventHandler? RequestMouseCapture;
    public event EventHandler? ReleaseMouseCapture;

    public Rectangle Bounds { get; set; }
    public Point Location
    {
        get => Bounds.Location;
        set => Bounds = new Rectangle(value, Size);
    }
    public Size Size
    {
        get => Bounds.Size;
        set => Bounds = new Rectangle(Location, value);
    }
    public double Value { get; set; }
    public bool IsPushed { get; set; }
    public bool IsEnabled { get; set; }
    public bool IsDimmed { get; set; }
    public bool IsAvailable { get; set; }
    public object? Tag { get; set; }
    public string? Text { get; set; }
    public int Left => Location.X;
    /// <summary>
    /// Right and Bottom are inclusive pixel coordinates: a button at X 10 with width 76 has Right
    /// 85, while Rectangle.Right would give 86.
    /// </summary>
    public int Right => Location.X + Width - 1;
    public int Top => Location.Y;
    public int Bottom => Location.Y + Height - 1;
    public int Width => Size.Width;
    public int Height => Size.Height;

    public void HandleMouseEnter()
    {
        mHovering = true;
    }

    /// <summary>
    /// Leaving releases a pushed Normal button without raising Click, because Click is only raised
    /// on mouse up while still pushed; other behaviors keep their pushed state.
    /// </summary>
    public void HandleMouseLeave()
    {
        mHovering = false;
        switch (Behavior)
        {
            case DcbButtonType.Normal:
                IsPushed = false;
                break;
        }
    }

    /// <summary>
    /// A Normal button only arms here and fires Click on release. Toggle, Enable and Weather
    /// buttons flip IsPushed and raise Toggled at once. A Spinner flips IsPushed and raises Click
    /// first. It then either starts a spin, saving Value and requesting capture, or ends one,
    /// releasing capture and then raising Spun.
    /// </summary>
    public void HandleMouseDown()
    {
        switch (Behavior)
        {
            case DcbButtonType.Normal:
                IsPushed = true;
                break;
            case DcbButtonType.Toggle:
            case DcbButtonType.Enable:
            case DcbButtonType.Weather:
                IsPushed = !IsPushed;
                Toggled?.Invoke(this, EventArgs.Empty);
                break;
            case DcbButtonType.Spinner:
                IsPushed = !IsPushed;
                Click?.Invoke(this, EventArgs.Empty);
                if (IsPushed)
                {
                    mLastValue = Value;
                    RequestMouseCapture?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    ReleaseMouseCapture?.Invoke(this, EventArgs.Empty);
                    Spun?.Invoke(this, EventArgs.Empty);
                }
                break;
        }
    }

    /// <summary>
    /// Only Normal buttons act on release, and only if still pushed, which HandleMouseLeave may
    /// already have cleared.
    /// </summary>
    public void HandleMouseUp()
    {
        switch (Behavior)
        {
            case DcbButtonType.Normal:
                if (IsPushed)
                {
                    IsPushed = false;
                    Click?.Invoke(this, EventArgs.Empty);
                }
                break;
        }
    }

    /// <summary>
    /// Steps Value only while a Spinner is pushed. With min 0, max 10 and increment 4, increasing
    /// from 8 gives 12, which is clamped to 10; decreasing from 2 gives -2, which is clamped to 0.
    /// </summary>
    public void HandleMouseWheel(bool increase)
    {
        if (Behavior != DcbButtonType.Spinner)
            return;
        if (!IsPushed)
            return;
        double newValue = Value;
        if (increase)
        {
            newValue += mIncrement;
            if (newValue > mMaxValue)
                newValue = mMaxValue;
        }
        else
        {
            newValue -= mIncrement;
            if (newValue < mMinValue)
                newValue = mMinValue;
        }
        // Handlers see the old and proposed values and may replace NewValue, and whatever they
        // leave is stored without being clamped again.
        if (Spinning != null)
        {
            SpinningEventArgs e = new()
            {
                CurrentValue = Value,
                NewValue = newValue
            };
            Spinning?.Invoke(this, e);
            newValue = e.NewValue;
        }
        Value = newValue;
    }

    /// <summary>
    /// Only a pushed Spinner reacts. It restores the value saved at push time and raises Spinning
    /// with both fields set to that value so handlers can revert. It then releases capture and
    /// raises Spun, as a normal finish does.
    /// </summary>
    public void Cancel()
    {
        if (Behavior == DcbButtonType.Spinner && IsPushed)
        {
            if (Spinning != null)
            {
                SpinningEventArgs e = new()
                {
                    CurrentValue = mLastValue,
                    NewValue = mLastValue
                };
                Spinning?.Invoke(this, e);
            }
            Value = mLastValue;
            IsPushed = false;
            ReleaseMouseCapture?.Invoke(this, EventArgs.Empty);
            Spun?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Draws into the bounds argument rather than Bounds. The base colors are brightness-adjusted
    /// first. Text is darkened when the button is dimmed or disabled, while the face and bevel
    /// colors darken only when IsDimmed is set.
    /// </summary>
    public void Render(Rectangle bounds, DisplayEngine engine, double zCoord, int fontSize, int brightness)
    {
        Color backColor = RenderUtils.ApplyColorBrightness(IsPushed ? sPushedBackColor : sBackColor, brightness);
        if (Behavior == DcbButtonType.Weather && IsAvailable)
        {
            backColor = RenderUtils.ApplyColorBrightness(IsPushed ? sWeatherAvailableSelected : sWeatherAvailable, brightness);
        }
        Color highlightColor = RenderUtils.ApplyColorBrightness(sHighlightColor, brightness);
        Color shadowColor = RenderUtils.ApplyColorBrightness(sShadowColor, brightness);
        Color textColor = RenderUtils.ApplyColorBrightness(mHovering && !IsDimmed && IsEnabled ? sHoverColor : sForeColor, brightness);
        // A disabled but undimmed button keeps full face colors, and only its text is darkened.
        if (IsDimmed || !IsEnabled)
        {
            textColor = Color.FromArgb((int)(textColor.R * DIM_FACTOR), (int)(textColor.G * DIM_FACTOR), (int)(textColor.B * DIM_FACTOR));
        }
        if (IsDimmed)
        {
            backColor = Color.FromArgb((int)(backColor.R * DIM_FACTOR), (int)(backColor.G * DIM_FACTOR), (int)(backColor.B * DIM_FACTOR));
            highlightColor = Color.FromArgb((int)(highlightColor.R * DIM_FACTOR), (int)(highlightColor.G * DIM_FACTOR), (int)(highlightColor.B * DIM_FACTOR));
            shadowColor = Color.FromArgb((int)(shadowColor.R * DIM_FACTOR), (int)(shadowColor.G * DIM_FACTOR), (int)(shadowColor.B * DIM_FACTOR));
        }

        // The face is drawn first, then two-pixel bevels. The top and left edges use the highlight
        // and the bottom and right edges use the shadow; pushing swaps them so the button looks
        // pressed in.
        engine.RenderQuad(new RectangleF(bounds.Left, bounds.Top, bounds.Width, bounds.Height), zCoord, backColor);
        engine.RenderQuad(new RectangleF(bounds.Left, bounds.Top, bounds.Width, 1), zCoord, IsPushed ? shadowColor : highlightColor);
        engine.RenderQuad(new RectangleF(bounds.Left, bounds.Top, 1, bounds.Height), zCoord, IsPushed ? shadowColor : highlightColor);
        engine.RenderQuad(new RectangleF(bounds.Left + 1, bounds.Top + 1, bounds.Width - 1, 1), zCoord, IsPushed ? shadowColor : highlightColor);
        engine.RenderQuad(new RectangleF(bounds.Left + 1, bounds.Top + 1, 1, bounds.Height - 1), zCoord, IsPushed ? shadowColor : highlightColor);
        engine.RenderQuad(new RectangleF(bounds.Left, bounds.Bottom - 1, bounds.Width, 1), zCoord, IsPushed ? highlightColor : shadowColor);
        engine.RenderQuad(new RectangleF(bounds.Right - 1, bounds.Top, 1, bounds.Height), zCoord, IsPushed ? highlightColor : shadowColor);
        engine.RenderQuad(new RectangleF(bounds.Left + 1, bounds.Bottom - 2, bounds.Width - 1, 1), zCoord, IsPushed ? highlightColor : shadowColor);
        engine.RenderQuad(new RectangleF(bounds.Right - 2, bounds.Top + 1, 1, bounds.Height - 1), zCoord, IsPushed ? highlightColor : shadowColor);

        // A blank or whitespace label stops rendering after the frame is drawn.
        if (string.IsNullOrWhiteSpace(Text))
            return;

        string text = Text;
        if (Behavior == DcbButtonType.Spinner)
        {
            // In a spinner label, %value% becomes the number, or OFF for zero when
            // displayZeroAsOff is set; a label "X %value%" with Value 2.5 becomes "X 2.5".
            string value = mDisplayZeroAsOff && Quamerio.Nas.Common.Utils.DEquals(Value, 0d) ? "OFF" : Value.ToString()!;
            text = text.Replace("%value%", value);
        }
        if (Behavior == DcbButtonType.Enable)
        {
            // Enable buttons put their state text in place of %value%.
            string value = IsPushed ? "ENABLED" : "INHIBTD";
            text = text.Replace("%value%", value);
        }

        // Handlers receive the text after substitution and may replace it.
        FormatButtonLabelEventArgs? e = null;
        if (FormatButtonLabel != null)
        {
            e = new FormatButtonLabelEventArgs(text);
            FormatButtonLabel?.Invoke(this, e);
            text = e.Text;
        }

        // The center X is the midpoint of Left and Right - 1 plus the font's nudge. For Left 0,
        // width 76 and font 0 this is 75 / 2 + 1 = 38, and Y for top 0 and height 80 is 79 / 2 =
        // 39. Each line is passed through Truncate with a limit of 9 - fontSize, which is 8 at
        // size 1.
        string[] labels = text.Split('\n');
        Point center = new(bounds.Left + (bounds.Right - 1 - bounds.Left) / 2 + sLeftPadding[fontSize], bounds.Top + ((bounds.Bottom - 1 - bounds.Top) / 2));
        int linePadding = sLinePadding[fontSize];
        int maxDisplayLength = 9 - fontSize;
        for (int lineIdx = 0; lineIdx < labels.Length; lineIdx++)
        {
            string line = labels[lineIdx].Truncate(maxDisplayLength);

            Size size = engine.MeasureText(line, FontType.Stars, fontSize);
            int heightAdj = size.Height / 2;

            // This is the offset of the line's top from center. Without vertical centering, the
            // first line sits size.Height + padding above center and every other line starts
            // padding below it.
            int uY;
            if (!mVerticallyCentered)
            {
                uY = lineIdx == 0 ? (-size.Height - linePadding) : linePadding;
            }
            else
            {
                uY = labels.Length switch
                {
                    1 => -heightAdj,
                    2 => lineIdx == 0 ? (-size.Height - linePadding) : linePadding,
                    _ => lineIdx switch
                    {
                        0 => -heightAdj * 3 - linePadding * 2,
                        1 => -heightAdj,
                        _ => heightAdj + linePadding * 2
                    },
                };
            }

            // Each line is centered horizontally and moved one pixel right and down when pushed,
            // matching the pressed bevel.
            Point drawPoint = new(center.X - size.Width / 2, center.Y + uY);
            if (IsPushed)
            {
                drawPoint.Offset(1, 1);
            }
            engine.RenderText(line, textColor, drawPoint, zCoord, FontType.Stars, fontSize);
        }
    }
}
