/*
 * Draws a configuration button as two centered lines: Label on top, and below it either OnLabel
 * alone or OnLabel/OffLabel as colored fragments. When both labels exist, On highlights the
 * OnLabel half and otherwise the OffLabel half, while the slash keeps the plain text color. Lines
 * plays no part in drawing here, though it still counts toward equality. Equality against another
 * config button also requires the same Id.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbConfigButton : DcbButton
{
    public DcbConfigButton(
        DcbFunction function,
        List<string> lines,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : base(function, lines, displayContext, window) { }

    public string? Label { get; set; }

    public bool On { get; set; } = false;

    public int Id { get; set; }

    public string? OnLabel { get; set; }

    public string? OffLabel { get; set; }

    /// <summary>
    /// Toggle only flips the state read by the next RenderText.
    /// </summary>
    public void Toggle()
    {
        On = !On;
    }

    public override bool Equals(DcbButton? other)
    {
        if (other is DcbConfigButton cb)
        {
            // Id is compared only when both sides are config buttons; against a plain DcbButton
            // the base comparison decides alone.
            return Id == cb.Id && base.Equals(other);
        }

        return base.Equals(other);
    }

    protected override void RenderText(double z, int fontSize, int brightness)
    {
        // Without a Label nothing is drawn, not even the value line.
        if (Label == null)
        {
            return;
        }

        // This joined string is used only to measure the value line, for example "ON/OFF", while
        // the drawn text comes from the fragments.
        var valueString = OffLabel != null ? $"{OnLabel}/{OffLabel}" : OnLabel;
        var labelSize = Engine.MeasureText(Label, FontType.Asdex, fontSize);
        var valueSize = Engine.MeasureText(valueString, FontType.Asdex, fontSize);
        // Total height is the label, one gap and the value line, which yOff then centers.
        var rendersSize = labelSize.Height + LINE_SPACING + valueSize.Height;
        var yOff = (Bounds.Height - rendersSize) / 2;
        var color = RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness);
        var textPos = new Point(
            Bounds.X + (Bounds.Width - labelSize.Width) / 2,
            Bounds.Y + yOff);
        Engine.RenderText(Label, color, textPos, z, FontType.Asdex, fontSize);

        List<TextFragment> fragments;
        if (OffLabel != null)
        {
            fragments =
            [
                new(
                    OnLabel!,
                    RenderUtils.ApplyColorBrightness(
                        On ? sColorDcbHighlight : PrimaryTextColor,
                        brightness)),
                new("/", RenderUtils.ApplyColorBrightness(PrimaryTextColor, brightness)),
                new(
                    OffLabel,
                    RenderUtils.ApplyColorBrightness(
                        On ? PrimaryTextColor : sColorDcbHighlight,
                        brightness))
            ];
        }
        else
        {
            // A lone OnLabel is always highlighted, whatever On holds.
            fragments =
            [
                new(
                    OnLabel!,
                    RenderUtils.ApplyColorBrightness(sColorDcbHighlight, brightness))
            ];
        }

        // The value line starts below the label by its height plus one gap and is centered on its
        // own measured width.
        textPos = new Point(
            Bounds.X + (Bounds.Width - valueSize.Width) / 2,
            Bounds.Y + yOff + labelSize.Height + LINE_SPACING);
        Engine.RenderText(new TextBlock(fragments, LINE_SPACING), textPos, z, FontType.Asdex, fontSize);
    }
}
