/*
 * Draws a button on a red background whatever its depressed state, reusing the base text layout on
 * top.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbErrorButton : DcbButton
{
    private static readonly Color sColorDcbErrorButton = Color.Red;

    public DcbErrorButton(
        DcbFunction function,
        List<string> lines,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : base(function, lines, displayContext, window) { }

    /// <summary>
    /// Text stays white even under the cursor, but IsActive still turns it to the highlight color
    /// in the base RenderText.
    /// </summary>
    protected override Color PrimaryTextColor => sColorDcbText;

    public override void Render(double z, int fontSize, int brightness)
    {
        var color = RenderUtils.ApplyColorBrightness(sColorDcbErrorButton, brightness);
        RenderBackground(color, z);
        RenderText(z + .01, fontSize, brightness);
    }
}
