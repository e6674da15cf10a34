using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

/// <summary>
/// Takes the input no other element claims: right drag pans, the wheel or page keys zoom, shift
/// with the wheel or control with the arrows rotates.
/// </summary>
public class DisplayElementCanvas : BaseDisplayElement, IDisplayElement, IInputSink
{
    private const double ZOOM_STEP = 0.1;

    private Point mMouseDownLocation;
    private GeoPoint? mPanStartCenter;

    public DisplayElementCanvas(TowerCabDisplayContext displayContext) : base(displayContext)
    {
    }

    public int InputPriority => 100;

    public override void Render()
    {
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        mMouseDownLocation = e.Location;
        mPanStartCenter = e.Button == MouseButton.Right && !DisplaySettings.DisableMousePanZoom
            ? DisplaySettings.Center
            : null;
        return true;
    }

    public bool HandleMouseMove(CRCMouseEventArgs e)
    {
        if (mPanStartCenter == null || e.Button != MouseButton.Right)
        {
            return false;
        }

        // Offsets are taken from the center at the start of the drag, so the map follows the cursor.
        var engine = mDisplayContext.Engine;
        var start = engine.GeoPointToPoint(mPanStartCenter);
        var point = new Point(start.X - (e.Location.X - mMouseDownLocation.X), start.Y - (e.Location.Y - mMouseDownLocation.Y));
        engine.SetCenter(DisplaySettings, point);
        return true;
    }

    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        mPanStartCenter = null;
        return true;
    }

    public bool HandleMouseWheel(CRCMouseWheelEventArgs e)
    {
        if (DisplaySettings.DisableMousePanZoom)
        {
            return false;
        }

        var engine = mDisplayContext.Engine;
        if (e.KeyModifiers.HasFlag(KeyModifiers.Shift))
        {
            engine.Rotate(DisplaySettings, e.Delta.Y > 0 || e.Delta.X > 0);
            return true;
        }

        var delta = GetZoomDelta(DisplaySettings.Range, e.Delta.Y > 0);
        if (DisplaySettings.ZoomToCursor)
        {
            engine.ZoomToPoint(DisplaySettings, delta, e.Location);
        }
        else
        {
            engine.IncrementalZoom(DisplaySettings, delta);
        }

        return true;
    }

    public bool HandleKeyDown(KeyEventArgs e)
    {
        var engine = mDisplayContext.Engine;
        switch (e.Key)
        {
            case Key.PageUp or Key.PageDown:
                engine.IncrementalZoom(DisplaySettings, GetZoomDelta(DisplaySettings.Range, e.Key == Key.PageDown));
                return true;
            case Key.Left or Key.Right when e.KeyModifiers.HasFlag(KeyModifiers.Control):
                engine.Rotate(DisplaySettings, e.Key == Key.Right);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Each wheel step changes the range by a tenth, negative when zooming in.
    /// </summary>
    public static double GetZoomDelta(double range, bool zoomIn) => range * ZOOM_STEP * (zoomIn ? -1 : 1);
}
