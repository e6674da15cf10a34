/*
 * Same as the base button except for a lighter gray background when not depressed; a depressed
 * menu button still uses the shared depressed color, and text, hover and active colors come from
 * the base RenderText.
 */
using System.Drawing;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class DcbMenuButton(
    DcbFunction function,
    List<string> lines,
    SaabSaidDisplayContext displayContext,
    Windows.SaabSaidWindow window) : DcbButton(function, lines, displayContext, window)
{
    private static readonly Color sColorDcbMenuButton = Color.FromArgb(80, 80, 80);

    public override void Render(double z, int fontSize, int brightness)
    {
        RenderBackground(RenderUtils.ApplyColorBrightness((IsDepressed ? sColorDcbDepressed : sColorDcbMenuButton), brightness),
            z);
        RenderText(z + 0.01, fontSize, brightness);
    }
}
