using System;
using System.Drawing;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Stars.Input.IInputManager;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// With the exception of Full Data Block menus, this element handles all user inputs to the scope.
/// </summary>
public class DisplayElementCanvas(StarsDisplayContext displayContext, IInputManager inputManager) : IDisplayElement, IInputSink
{
    /// <summary>
    /// Screen position of the last mouse-down; panning offsets are measured from here, so it must
    /// be set before any drag starts.
    /// </summary>
    private Point mMouseClickLoc;
    private bool mPanning;
    private GeoPoint? mPanStartCoords;

    #region Properties & Fields

    private readonly StarsDisplayContext mDisplayContext = displayContext;
    private readonly IInputManager mInputManager = inputManager;

    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

    private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;
    #endregion

    #region Input Sink

    /// <inheritdoc />
    public int InputPriority => StarsDisplay.Z_DEPTH_CANVAS;

    /// <inheritdoc />
    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // Debug logger for geo coords for ctrl+alt+shift+right click
        if (e.Button == MouseButton.Right &&
            e.KeyModifiers.HasFlag(KeyModifiers.Control) &&
            e.KeyModifiers.HasFlag(KeyModifiers.Alt) &&
            e.KeyModifiers.HasFlag(KeyModifiers.Shift))
        {
            // Holding Ctrl, Alt and Shift together with a right click copies the clicked position
            // as "lat, lon" with five decimals. The click still falls through, so the mouse-down
            // location is recorded as well.
            var geo = mDisplayContext.Engine.PointToGeoPoint(e.Location);
            // copy to clipboard
            _ = Clipboard.Get()?.SetTextAsync($"{geo.Lat:F5}, {geo.Lon:F5}");
        }

        mMouseClickLoc = e.Location;
        // Always claims the mouse-down so that the matching move and up events come back to this
        // sink.
        return true;
    }

    /// <inheritdoc />
    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        // Cancel Panning
        if (mPanning && e.Button == MouseButton.Right)
        {
            // Reset both fields together; the pan branch in HandleMouseMove runs only while both
            // are set.
            mPanning = false;
            mPanStartCoords = null;
            GCursor.Show();
            return true;
        }

        // Input Manager will throttle this
        if (e.Button == MouseButton.Left)
        {
            // Initial selection/deselect
            var geo = mDisplayContext.Engine.PointToGeoPoint(e.Location);
            // Left-button releases are consumed even while a right-button pan is active.
            mInputManager.HandleScopeClicked(geo, e);
            return true;
        }

        // Other buttons go unhandled and pass to lower-priority sinks.
        return false;
    }

    /// <inheritdoc />
    public bool HandleMouseMove(CRCMouseEventArgs e)
    {
        // Begin Panning if not already
        if (!mPanning && e.Button == MouseButton.Right)
        {
            // Check if we're actually panning or just clicking
            if (!e.Location.Equals(mMouseClickLoc) && !DisplaySettings.DisableMousePanZoom)
            {
                // Right-button movement counts as a pan only once the pointer leaves the exact
                // mouse-down pixel, so a plain right click never pans.
                mPanning = true;
                // Record the geographic center when the pan starts. Each later move offsets from
                // this fixed point instead of the live center, so small errors don't build up.
                mPanStartCoords = mDisplayContext.Settings.Center;
                GCursor.Hide();
            }
        }

        // Panning is handled here
        if (mPanning && mPanStartCoords != null)
        {
            // Get the point 
            var startPoint = mDisplayContext.Engine.GeoPointToPoint(mPanStartCoords);
            // Moving the mouse right by 10 px moves the center 10 px left of the start, so the map
            // follows the cursor.
            var diffX = e.Location.X - mMouseClickLoc.X;
            var diffY = e.Location.Y - mMouseClickLoc.Y;

            var updatedX = (startPoint.X - diffX);
            var updatedY = (startPoint.Y - diffY);

            var newPoint = new Point(updatedX, updatedY);
            mDisplayContext.SetCenter(mDisplayContext.Engine.PointToGeoPoint(newPoint));
        }

        // Moves are consumed only while panning; other move events pass through.
        return mPanning;
    }

    /// <inheritdoc />
    public bool HandleMouseWheel(CRCMouseWheelEventArgs e)
    {
        // With mouse pan/zoom disabled, the wheel event is passed to other sinks.
        if (DisplaySettings.DisableMousePanZoom)
            return false;

        var zoomIn = e.Delta.Y > 0;
        var fastZoom = e.KeyModifiers.HasFlag(KeyModifiers.Control);

        var zoomDelta = GetZoomDelta(zoomIn, fastZoom);

        // Do a ZoomToPoint (zoom towards the cursor) if alt is held, otherwise
        // scale the view centered in the middle of the screen
        if (e.KeyModifiers.HasFlag(KeyModifiers.Alt))
            mDisplayContext.ZoomToPoint(zoomDelta, e.Location);
        else
            mDisplayContext.IncrementalZoom(zoomDelta);

        return true;
    }

    /// <inheritdoc />
    public bool HandleKeyDown(KeyEventArgs e)
    {
        // Shift-PageUp
        if (e.Key == Key.PageUp && e.KeyModifiers == KeyModifiers.Shift)
        {
            // Shift+PageUp zooms out and Shift+PageDown zooms in, using the normal (not fast)
            // step.
            var zoomDelta = GetZoomDelta(false, false);
            mDisplayContext.IncrementalZoom(zoomDelta);
            return true;
        }

        // Shift-PageDown
        if (e.Key == Key.PageDown && e.KeyModifiers == KeyModifiers.Shift)
        {
            var zoomDelta = GetZoomDelta(true, false);
            mDisplayContext.IncrementalZoom(zoomDelta);
            return true;
        }

        return false;
    }

    // We'll always zoom around the current range, not the current scale factor
    private double GetZoomDelta(bool zoomIn, bool fastZoom)
    {
        // Steps are in range units and shrink at small ranges. Zoom in uses 1, or 0.125 at range 2
        // or less, and Ctrl triples it (3 or 0.375). Zoom out uses 1, or 0.125 at range 1.875 or
        // less. Ctrl zoom out uses 3, or 0.375 at range 1.625 or less.
        double zoomDelta;
        if (zoomIn)
            zoomDelta = CurrentPrefSet.Range <= 2 ? 0.125 : 1;
        else
            zoomDelta = CurrentPrefSet.Range <= 1.625 ? 0.375 : 3;

        if (zoomIn && fastZoom)
            zoomDelta *= 3;
        else if (!zoomIn && !fastZoom)
            zoomDelta = CurrentPrefSet.Range <= 1.875 ? 0.125 : 1;

        // Must be inverted for new scaling to apply correctly
        if (zoomIn)
            zoomDelta *= -1;

        // Negative when zooming in, positive when zooming out.
        return zoomDelta;
    }

    #endregion
}
