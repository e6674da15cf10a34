/*
 * Draws concentric range rings by reusing one line strip built in Initialize and scaling it for
 * each ring. Render draws nothing until Initialize has created the strip, or while the range ring
 * brightness is zero or below. Dispose hands the strip back to the engine.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Renders range rings on the display.
/// </summary>
public class DisplayElementRangeRings : IDisplayElement, IDisposable
{
    private static readonly Color sColorRangeRings = Color.FromArgb(0x8C, 0x8C, 0x8C);

    private bool mIsDisposed;
    private readonly double mZCoord;
    private LineStrip? mUnitRing;
    private readonly StarsDisplayContext mDisplayContext;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    public DisplayElementRangeRings(StarsDisplayContext displayContext)
    {
        mZCoord = -StarsDisplay.Z_DEPTH_RANGE_RINGS;
        mDisplayContext = displayContext;
    }

    public Task Initialize()
    {
        // The unit ring is built once here; each ring in Render reuses it at a different scale.
        mUnitRing = mDisplayContext.Engine.ConstructLineStrip(RenderUtils.GenerateRegularPolygonGeoPoints(80, 1), mZCoord);

        return Task.CompletedTask;
    }

    public void Render()
    {
        if (CurrentPrefSet.BrightnessRr <= 0)
        {
            return;
        }

        if (mUnitRing is null)
        {
            return;
        }

        var color = RenderUtils.ApplyColorBrightness(sColorRangeRings, CurrentPrefSet.BrightnessRr);

        // The rings center on the visibility center unless off-center rings are enabled and a ring
        // center has been set.
        var center = !CurrentPrefSet.RangeRingsOffCenter ? mDisplayContext.VisibilityCenter : CurrentPrefSet.RangeRingCenter ?? mDisplayContext.VisibilityCenter;
        // Integer division sets the ring count. A spacing of 5 gives 36 rings out to 180, and a
        // spacing of 7 gives 25 rings, the last at 175.
        var numRings = 180 / CurrentPrefSet.RangeRingSpacing;

        for (var i = 1; i <= numRings; i++)
        {
            // Ring i passes i times the spacing as its scale to the same unit strip.
            mDisplayContext.Engine.RenderAtGeoPoint(mUnitRing, center, 0d, i * CurrentPrefSet.RangeRingSpacing, true, new LineStripRenderOptions(color));
        }
    }

    /// <summary>
    /// The flag keeps the strip from being deconstructed twice when Dispose is called more than
    /// once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            if (mUnitRing != null)
            {
                mDisplayContext.Engine.Deconstruct(mUnitRing);
            }
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
