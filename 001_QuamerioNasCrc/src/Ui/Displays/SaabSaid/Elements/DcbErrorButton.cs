/*
 * Draws a button with a red background scaled by brightness, ignoring IsDepressed, and then its
 * text through the base RenderText.
 */
using System.Drawing;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class DcbErrorButton(
    DcbFunction function,
    List<string> lines,
    SaabSaidDisplayContext displayContext,
    Windows.SaabSaidWindow window) : DcbButton(function, lines, displayContext, window)
{
    private static readonly Color sColorDcbErrorButton = Color.Red;

    /// <summary>
    /// Text keeps the plain color while hovered, though IsActive still selects the highlight in the
    /// base RenderText.
    /// </summary>
    protected override Color PrimaryTextColor => sColorDcbText;

    public override void Render(double z, int fontSize, int brightness)
    {
        RenderBackground(RenderUtils.ApplyColorBrightness(sColorDcbErrorButton, brightness), z);
        RenderText(z + 0.01, fontSize, brightness);
    }
}
