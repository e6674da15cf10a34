using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

/// <summary>
/// This is a simple toggle button that toggles on and off when pressed.
/// </summary>
public class DcbToggleButton : DcbButton
{
    /// <summary>
    /// Creates a toggle button with custom labels for its two states; it starts off because On
    /// defaults to false.
    /// </summary>
    public DcbToggleButton(DcbFunction function, List<string> lines, string onLabel, string offLabel, SaabSaidDisplayContext displayContext, SaabSaidWindow window)
        : base(function, lines, displayContext, window)
    {
        OnLabel = onLabel;
        OffLabel = offLabel;
    }

    /// <summary>
    /// Whether this button is toggled on.
    /// </summary>
    public bool On { get; set; }

    /// <summary>
    /// The label for the "on" state.
    /// </summary>
    public string OnLabel { get; set; }

    /// <summary>
    /// The label for the "off" state.
    /// </summary>
    public string OffLabel { get; set; }

    /// <summary>
    /// Create a new DcbToggleButton that toggles between "ON" and "OFF".
    /// </summary>
    public DcbToggleButton(DcbFunction function, List<string> lines, SaabSaidDisplayContext displayContext, SaabSaidWindow window) : this(function, lines, "ON", "OFF", displayContext, window)
    { }

    /// <summary>
    /// Flips the state; the highlighted label follows On the next time the button is rendered.
    /// </summary>
    public void Toggle()
    {
        On = !On;
    }

    /// <inheritdoc />
    protected override void RenderText(double z, int fontSize, int brightness, Color? colorOverride = null)
    {
        // This string is only measured for centering, so it must match the fragments drawn below
        // character for character.
        var toggleString = OnLabel + "/" + OffLabel;

        // Calculate the size of each line.
        List<Size> textSizes = new();
        int totalHeightNeeded = 0;
        for (int i = 0; i < Lines.Count; i++)
        {
            var lineSize = Engine.MeasureText(Lines[i], FontType.SaabSaid, fontSize);
            textSizes.Add(lineSize);
            // Each text line takes its height plus a 4-pixel gap, and the toggle line below gets
            // no gap; two 10-high lines and a 10-high toggle need 14+14+10 = 38.
            totalHeightNeeded += lineSize.Height + 4;
        }

        // Calculate the size of the toggle line.
        var toggleLineSize = Engine.MeasureText(toggleString, FontType.SaabSaid, fontSize);
        textSizes.Add(toggleLineSize);
        totalHeightNeeded += toggleLineSize.Height;

        // Get the starting Y position for the block of text.
        var bounds = Bounds;
        // This offset is relative to the top of the bounds and goes negative when the text is
        // taller than the button.
        var yPos = (bounds.Height - totalHeightNeeded) / 2;

        // Get the color to use based on the brightness.
        var color = RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness);

        // Render the lines not containing the toggle strings.
        for (int i = 0; i < Lines.Count; ++i)
        {
            bounds = Bounds;
            // The Y position adds the heights of the lines above plus 4 per line, which repeats
            // the spacing used when measuring.
            var pointToRenderAt = new Point(bounds.X + (bounds.Width - textSizes[i].Width) / 2, bounds.Y + yPos + textSizes.Take(i).Sum(l => l.Height) + (i * 4));
            Engine.RenderText(Lines[i], color, pointToRenderAt, z, FontType.SaabSaid, fontSize, true);
        }

        // Render the toggle line.
        bounds = Bounds;
        // The toggle line is always last in textSizes, so Count - 1 equals Lines.Count gaps; with
        // two 10-high lines it starts 28 below yPos.
        var pointToRenderToggleAt = new Point(bounds.X + (bounds.Width - textSizes[^1].Width) / 2, bounds.Y + yPos + textSizes.SkipLast(1).Sum(ls => ls.Height) + Math.Max(0, textSizes.Count - 1) * 4);
        // The active label uses the highlight color, while the slash and the inactive label use
        // the primary color.
        List<TextFragment> toggleFragments =
        [
            new(OnLabel, RenderUtils.ApplyColorBrightness((On ? sColorDcbHighlight : PrimaryTextColor), brightness), default, null),
            new("/", RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness), default, null),
            new(OffLabel, RenderUtils.ApplyColorBrightness((On ? PrimaryTextColor : sColorDcbHighlight), brightness), default, null),
        ];
        Engine.RenderText(new TextBlock(toggleFragments), pointToRenderToggleAt, z, FontType.SaabSaid, fontSize, renderToMainScreen: true);
    }
}
