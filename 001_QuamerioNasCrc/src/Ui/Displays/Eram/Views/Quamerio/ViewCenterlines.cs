/*
 * Draws runway centerlines for runways whose Id equals the Name of one of the line strips returned
 * by LoadLineStrips. Each centerline is switched on or off through the ShowCenterlines map, keyed
 * by airport and runway id. Initialize constructs one engine line strip per matched runway and
 * records the runway's leader-line start and end points under the same key. Render then draws,
 * every frame, each runway whose flag is true, in the configured centerline color. A
 * ClearKeyPressed event empties the flags and sets CenterlineResetTriggered; the next Render calls
 * ResetCenterlines before it draws anything.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

public class ViewCenterlines : IView
{
    private readonly EramDisplayContext mDisplayContext;
    private readonly IRadarTargetRepository mTargetRepo;
    
    /// <summary>
    /// The three maps share CenterlineInfo keys and contain only runways that matched a map line.
    /// </summary>
    private Dictionary<CenterlineInfo, LineStrip> mRunwayToLineStrip = null!;
    private Dictionary<CenterlineInfo, GeoPoint> mRunwayToLeaderStart = null!;
    private Dictionary<CenterlineInfo, GeoPoint> mRunwayToLeaderEnd = null!;

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private DisplayEngine Engine => mDisplayContext.Engine;
    private double LineStripZIndex =>
        DisplayPrecedenceManager.DisplayPrecedence.Annotations.GetZIndex(DisplaySettings);
    
    public ViewCenterlines(EramDisplayContext displayContext, IRadarTargetRepository targetRepo)
    {
        mDisplayContext = displayContext;
        mTargetRepo = targetRepo;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public Task Initialize()
    {
        var mapLineStrips = LoadLineStrips();
        mRunwayToLineStrip = new Dictionary<CenterlineInfo, LineStrip>();
        mRunwayToLeaderStart = new Dictionary<CenterlineInfo, GeoPoint>();
        mRunwayToLeaderEnd = new Dictionary<CenterlineInfo, GeoPoint>();
        
        foreach (var airport in mDisplayContext.Facility.EramConfiguration.AirportMapInfos)
        {
            foreach (var runway in airport.Runways)
            {
                // Takes the first map line named after the runway; a runway with no such line is
                // skipped and never gets a strip.
                var runwayLine = mapLineStrips.FirstOrDefault(l => l.Name == runway.Id);
                if (runwayLine == null)
                    continue;
                
                var lineStrip = Engine.ConstructLineStrip(runwayLine.Points, LineStripZIndex, true, LineStyle.Solid, Color.White);
                var centerlineInfo = new CenterlineInfo(airport.Id, runway.Id);
                
                // Dictionary.Add throws ArgumentException if the same airport and runway pair is
                // configured twice.
                mRunwayToLineStrip.Add(centerlineInfo, lineStrip);
                mRunwayToLeaderStart.Add(centerlineInfo, runway.LeaderLineStartPoint);
                mRunwayToLeaderEnd.Add(centerlineInfo, runway.LeaderLineEndPoint);
            }
        }

        // Draws all constructed strips together once, at the origin with rotation 0 and scale 1,
        // the same placement that RenderCenterline uses for a single strip.
        Engine.RenderAtGeoPoint(mRunwayToLineStrip.Values, new GeoPoint(0, 0), 0, 1);
        
        return Task.CompletedTask;
    }
    
    private void RenderCenterline(CenterlineInfo centerlineInfo)
    {
        // The key must have a strip from Initialize; the dictionary indexer throws
        // KeyNotFoundException otherwise.
        Engine.RenderAtGeoPoint(mRunwayToLineStrip[centerlineInfo], new GeoPoint(0, 0), 0, 1, renderBuffer: false, new LineStripRenderOptions(mDisplayContext.Settings.CenterlineRgb));
    }

    public void Render()
    {
        // The reset check runs before drawing, so a clear takes effect in the same frame that
        // notices it.
        if (DisplaySettings.CenterlineResetTriggered)
        {
            DisplaySettings.ResetCenterlines();
        }
        
        // Walks every configured runway, not only those with strips; a missing flag counts as
        // hidden, just like false.
        foreach (var centerlineInfo in mDisplayContext.Facility.EramConfiguration.AirportMapInfos.SelectMany(a => a.Runways.Select(r => new CenterlineInfo(a.Id, r.Id))))
        {
            if (DisplaySettings.ShowCenterlines.TryGetValue(centerlineInfo, out var showCenterline) && showCenterline)
            {
                RenderCenterline(centerlineInfo);
            }
        }
    }

    public void HandleEvent(ClearKeyPressed e)
    {
        DisplaySettings.ShowCenterlines.Clear();
        // ResetCenterlines is deferred to the next Render through this flag instead of being
        // called here.
        DisplaySettings.CenterlineResetTriggered = true;
    }
}
