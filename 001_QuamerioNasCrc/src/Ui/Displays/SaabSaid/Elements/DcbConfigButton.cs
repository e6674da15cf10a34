/*
 * Renders a two-line toggle button: a label on top and its state text below, where the part that
 * matches the current On value is drawn in the highlight color. Toggle flips On, and the next
 * render shows it because colors are chosen from On on every draw. Equality adds Id to the base
 * function-and-lines check when both sides are config buttons.
 */
using System.Drawing;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class DcbConfigButton(
    DcbFunction function,
    List<string> lines,
    SaabSaidDisplayContext displayContext,
    Windows.SaabSaidWindow window) : DcbButton(function, lines, displayContext, window)
{
    public string? Label { get; set; }

    public bool On { get; set; }

    public int Id { get; set; }

    public string? OnLabel { get; set; }

    public string? OffLabel { get; set; }

    public void Toggle()
    {
        On = !On;
    }

    /// <summary>
    /// Against another config button the Id must match too; against any other button only the
    /// function and lines are compared.
    /// </summary>
    public override bool Equals(DcbButton other)
    {
        if (other is DcbConfigButton config)
        {
            return Id == config.Id && base.Equals(other);
        }

        return base.Equals(other);
    }

    /// <summary>
    /// Lines, IsActive and colorOverride play no part here; without a Label nothing is drawn, not
    /// even the state line.
    /// </summary>
    protected override void RenderText(double z, int fontSize, int brightness, Color? colorOverride = null)
    {
        if (Label is null)
        {
            return;
        }

        // Used only to measure the second line: OnLabel "ON" and OffLabel "OFF" give "ON/OFF", and
        // with no OffLabel only OnLabel is used.
        string states = OffLabel != null ? $"{OnLabel}/{OffLabel}" : OnLabel!;

        Size labelSize = Engine.MeasureText(Label, FontType.SaabSaid, fontSize);
        Size valueSize = Engine.MeasureText(states, FontType.SaabSaid, fontSize);

        int totalHeight = labelSize.Height + LINE_SPACING + valueSize.Height;
        int vOffset = (Bounds.Height - totalHeight) / 2;

        Color primaryColor = RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness);
        Engine.RenderText(Label, primaryColor,
            new Point(Bounds.X + (Bounds.Width - labelSize.Width) / 2, Bounds.Y + vOffset), z, FontType.SaabSaid,
            fontSize);

        Point point = new(
            Bounds.X + (Bounds.Width - valueSize.Width) / 2,
            Bounds.Y + vOffset + labelSize.Height + LINE_SPACING);
        // With both labels, On true highlights OnLabel and leaves OffLabel in the normal text
        // color, and On false swaps them; a lone OnLabel is highlighted whatever On is.
        List<TextFragment> fragments = OffLabel != null
            ? [
                new TextFragment(OnLabel!,
                    RenderUtils.ApplyColorBrightness((On ? DcbButton.sColorDcbHighlight : PrimaryTextColor), brightness)),
                new TextFragment("/", RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness)),
                new TextFragment(OffLabel,
                    RenderUtils.ApplyColorBrightness((On ? PrimaryTextColor : DcbButton.sColorDcbHighlight), brightness))
            ]
            : [new TextFragment(OnLabel!, RenderUtils.ApplyColorBrightness(DcbButton.sColorDcbHighlight, brightness))];
        Engine.RenderText(new TextBlock(fragments, LINE_SPACING), point, z, FontType.SaabSaid, fontSize);
    }
}
