/*
 * Draws a menu button that differs from the base only in its lighter background color; the
 * depressed color and the text drawing are unchanged.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class DcbMenuButton : DcbButton
{
    private static readonly Color sColorDcbMenuButton = Color.FromArgb(80, 80, 80);

    public DcbMenuButton(
        DcbFunction function,
        List<string> lines,
        AsdexDisplayContext displayContext,
        AsdexWindow window)
        : base(function, lines, displayContext, window) { }

    public override void Render(double z, int fontSize, int brightness)
    {
        // The depressed color replaces the menu color, so a pressed menu button looks like any
        // pressed button.
        var color = RenderUtils.ApplyColorBrightness(
            IsDepressed ? sColorDcbDepressed : sColorDcbMenuButton,
            brightness);
        RenderBackground(color, z);
        RenderText(z + .01, fontSize, brightness);
    }
}
