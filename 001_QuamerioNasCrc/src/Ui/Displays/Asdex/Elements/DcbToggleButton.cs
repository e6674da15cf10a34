/*
 * Draws a toggle button as its Lines stacked and centered, followed by a value line showing
 * OnLabel/OffLabel. On highlights the OnLabel fragment and otherwise the OffLabel fragment, while
 * the title lines and the slash use the plain text color. Toggle only flips On, and the change
 * shows on the next render. The shorter constructor defaults the labels to "ON" and "OFF".
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbToggleButton : DcbButton
{
    public DcbToggleButton(
        DcbFunction function,
        List<string> lines,
        string onLabel,
        string offLabel,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : base(function, lines, displayContext, window)
    {
        OnLabel = onLabel;
        OffLabel = offLabel;
    }

    public bool On { get; set; } = false;

    public string? OnLabel { get; set; }

    public string? OffLabel { get; set; }

    /// <summary>
    /// Delegates with "ON" and "OFF" as the labels.
    /// </summary>
    public DcbToggleButton(
        DcbFunction function,
        List<string> lines,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : this(function, lines, "ON", "OFF", displayContext, window) { }

    public void Toggle()
    {
        On = !On;
    }

    protected override void RenderText(double z, int fontSize, int brightness)
    {
        // This joined string is only measured to size and center the value line; the drawn text
        // comes from the fragments.
        var valueString = OnLabel + "/" + OffLabel;
        List<Size> sizes = [];
        var rendersSize = 0;
        for (var i = 0; i < Lines.Count; i++)
        {
            sizes.Add(Engine.MeasureText(Lines[i], FontType.Asdex, fontSize));
            // Each title line adds its height plus one gap, so the value line follows the last
            // title by exactly one gap; two 14-high lines and a 14-high value give 14+4+14+4+14 =
            // 50.
            rendersSize += sizes[i].Height + LINE_SPACING;
        }

        sizes.Add(Engine.MeasureText(valueString, FontType.Asdex, fontSize));
        rendersSize += sizes[^1].Height;

        var yOff = (Bounds.Height - rendersSize) / 2;
        // IsActive is not consulted here, so title lines show only hover or plain color.
        var color = RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness);
        for (var i = 0; i < Lines.Count; i++)
        {
            var textPos = new Point(
                Bounds.X + (Bounds.Width - sizes[i].Width) / 2,
                Bounds.Y + yOff + sizes.Take(i).Sum(l => l.Height) + i * LINE_SPACING);
            Engine.RenderText(Lines[i], color, textPos, z, FontType.Asdex, fontSize);
        }

        // The value line's y is the sum of the title heights plus one gap per title line; with no
        // Lines it sits at yOff.
        var textPosition = new Point(
            Bounds.X + (Bounds.Width - sizes[^1].Width) / 2,
            Bounds.Y + yOff + sizes.SkipLast(1).Sum(ls => ls.Height)
            + Math.Max(0, sizes.Count - 1) * LINE_SPACING);
        List<TextFragment> fragments =
        [
            new(OnLabel!, RenderUtils.ApplyColorBrightness(On ? sColorDcbHighlight : PrimaryTextColor, brightness)),
            new("/", RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness)),
            new(OffLabel!, RenderUtils.ApplyColorBrightness(On ? PrimaryTextColor : sColorDcbHighlight, brightness))
        ];
        Engine.RenderText(new TextBlock(fragments, LINE_SPACING), textPosition, z, FontType.Asdex, fontSize);
    }
}
