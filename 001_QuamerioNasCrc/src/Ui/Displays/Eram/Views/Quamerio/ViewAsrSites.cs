/*
 * Draws a cyan range ring, a symbol and an identifier label for each ASR site in the facility's
 * ERAM configuration, but only while the ShowAsrSites setting is on. Initialize must run before
 * Render, because it builds the one ring line strip that every site reuses. Each site draws that
 * strip at its own location and scaled by its own range. The constructor registers with the event
 * bus so that a ClearKeyPressed event can switch the display off. Dispose unregisters the view and
 * releases the ring.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

public class ViewAsrSites : IView, IDisposable
{
    /// <summary>
    /// The ring, the symbol and the label of every site are drawn in this one color.
    /// </summary>
    private static readonly Color sColor = Color.Cyan;

    private readonly EramDisplayContext mDisplayContext;
    private bool mIsDisposed;
    /// <summary>
    /// Assigned in Initialize; Render and Dispose rely on that having happened first.
    /// </summary>
    private LineStrip mRangeRing = null!;

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private DisplayEngine Engine => mDisplayContext.Engine;
    /// <summary>
    /// Recomputed from the current settings on every access, so a precedence change applies to the
    /// next element drawn.
    /// </summary>
    private double ZIndex => DisplayPrecedenceManager.DisplayPrecedence.Annotations.GetZIndex(DisplaySettings);

    public ViewAsrSites(EramDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public void HandleEvent(ClearKeyPressed e)
    {
        // Only the flag changes; Render then returns early from the next frame on.
        DisplaySettings.ShowAsrSites = false;
    }

    public Task Initialize()
    {
        // Built once from RenderUtils' regular-polygon points; position and scale are supplied per
        // site when it is drawn.
        mRangeRing = Engine.ConstructLineStrip(RenderUtils.GenerateRegularPolygonGeoPoints(60, 1), ZIndex, 1, LineStyle.Solid, default);
        return Task.CompletedTask;
    }

    public void Render()
    {
        if (!DisplaySettings.ShowAsrSites)
            return;

        foreach (var site in mDisplayContext.Facility.EramConfiguration.AsrSites)
        {
            // Centers the shared ring on the site and scales it by site.Range, with rotation 0.
            Engine.RenderAtGeoPoint(mRangeRing, site.Location, 0d, site.Range, true,
                new LineStripRenderOptions(sColor));
            Engine.RenderSymbol(5, site.Location, ZIndex, FontType.EramGeomapSymbols, sColor, fontSize: 1);
                
            // The label is placed in screen space: the projected site location is shifted by (7,
            // 2) so the text sits beside the symbol rather than on it.
            var labelLocation = Engine.GeoPointToPoint(site.Location);
            labelLocation.Offset(7, 2);
                
            Engine.RenderText(site.AsrId, sColor, labelLocation, ZIndex, FontType.EramText, fontSize: 0, false);
        }
    }
    
    protected virtual void Dispose(bool disposing)
    {
        // The guard makes a second Dispose call do nothing.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            
            Engine?.Deconstruct(mRangeRing);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
