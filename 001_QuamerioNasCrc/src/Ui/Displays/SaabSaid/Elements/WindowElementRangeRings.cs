/*
 * Draws concentric circles around the tower location when range rings are enabled. One ring is
 * drawn at each multiple of the rings scale up to MAX_RANGE_NM, white by day and dark blue at
 * night.
 */
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class WindowElementRangeRings : WindowElement, IDisplayElement
{
    private static readonly Color sColorDay = Color.White;
    private static readonly Color sColorNight = Color.FromArgb(0x11, 0x27, 0x50);

    private const int MAX_RANGE_NM = 100;

    /// <summary>
    /// Fixed depth for the rings, set when the element is built.
    /// </summary>
    private readonly double mZCoord = -9;

    public WindowElementRangeRings(SaabSaidDisplayContext displayContext, SaabSaidWindow window, ISaabSaidWindowManager windowManager) : base(displayContext, window, windowManager)
    {
    }

    public void Render()
    {
        if (!ActiveWindowSettings.ShowRangeRings)
        {
            return;
        }

        var scale = ActiveWindowSettings.RangeRingsScale;
        // For example, scale 25 gives rings at 25, 50, 75 and 100; scale 30 gives 30, 60 and 90.
        // At scale 1, the scroll minimum, 100 rings are drawn.
        for (var i = scale; i <= MAX_RANGE_NM; i += scale)
        {
            // Rings are drawn as outlines only, with a transparent fill.
            Engine.RenderCircle(mDisplayContext.Configuration.TowerLocation, i, mZCoord,
                Color.Transparent, DisplaySettings.NightMode ? sColorNight : sColorDay);
        }
    }
}
