/*
 * Loads the facility's tower cab video map as a GeoJSON FeatureCollection. Initialize converts its
 * polygon and line features into engine renderables once, and Render draws them each frame while
 * ShowAirportDiagram is on. LoadVideoMap logs and returns null on a blank map ID, a missing record
 * or any read or parse error; the map is then empty and Render draws nothing. The renderables are
 * kept in mElements in z-index order and handed back to the engine's Deconstruct on dispose.
 */
using GeoJSON.Text;
using GeoJSON.Text.Feature;
using GeoJSON.Text.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Ui.Extensions;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Renderable;
using Polygon = GeoJSON.Text.Geometry.Polygon;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public class DisplayElementVideoMap : BaseDisplayElement, IDisplayElement
{
    /// <summary>
    /// This depth differs from the visibility mask (-2) and the status band (-1 and -0.9).
    /// </summary>
    private readonly double mZCoord = -4;
    private readonly List<RenderableElement> mElements = [];

    public DisplayElementVideoMap(TowerCabDisplayContext displayContext) : base(displayContext)
    {

    }

    public override Task Initialize()
    {
        var videoMap = LoadVideoMap();
        if (videoMap is not null)
        {
            BuildVideoMap(videoMap);
        }
        return Task.CompletedTask;
    }

    private FeatureCollection? LoadVideoMap()
    {
        Serilog.Log.Debug("Loading {FacilityId} TowerCab video map {VideoMapId}", mDisplayContext.Facility.Id,
            mDisplayContext.Facility.TowerCabConfiguration.VideoMapId);
        if (string.IsNullOrWhiteSpace(mDisplayContext.Facility.TowerCabConfiguration.VideoMapId))
        {
            Serilog.Log.Error("{FacilityId} TowerCab video map ID is null or empty", mDisplayContext.Facility.Id);
            return null;
        }

        // Find returns the first record whose ID matches, or null if none does.
        var record = mDisplayContext.Artcc.VideoMaps.Find(v => v.Id == mDisplayContext.Facility.TowerCabConfiguration.VideoMapId);
        if (record is null)
        {
            Serilog.Log.Error("{FacilityId} TowerCab video map record not found",
                mDisplayContext.Facility.Id);
            return null;
        }

        try
        {
            // The file path comes from the ARTCC ID and the record ID. A missing file, bad JSON or
            // any other exception is logged, and the method returns null.
            return JsonSerializer.Deserialize<FeatureCollection>(File.ReadAllText(PathProvider.GetVideoMapPath(
                mDisplayContext.Artcc.Id, record.Id)));
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Error loading {FacilityId} tower cab video map",
                mDisplayContext.Facility.Id);
        }

        return null;
    }

    private void BuildVideoMap(FeatureCollection videoMap)
    {
        // The collection-wide defaults supply line style and thickness when a feature does not set
        // its own.
        videoMap.DetermineElementDefaults(out var defaultLineStyle, out var defaultSymbol, out var defaultText);

        // Features are added in ascending z-index order, so Render draws lower indexes first.
        // LINQ's OrderBy is stable, so equal indexes keep their file order.
        foreach (var feature in videoMap.Features.OrderBy(f => f.GetZIndex()))
        {
            // Features flagged as defaults carry no geometry to draw here.
            if (feature.GetIsDefaults()) continue;

            if (feature.Geometry is null)
            {
                Serilog.Log.Debug("Skipping feature in {FacilityId} tower cab video map: null geometry",
                    mDisplayContext.Facility.Id);
                continue;
            }

            // Only polygon and line geometries produce renderables; points and any other types
            // fall through and are not drawn.
            switch (feature.Geometry.Type)
            {
                case GeoJSONObjectType.Polygon:
                    // Polygons default to light gray and lines to yellow when the feature sets no
                    // colour.
                    AddPolygon((Polygon)feature.Geometry, feature.GetColor(Color.LightGray));
                    break;
                case GeoJSONObjectType.MultiPolygon:
                    // Each ring set in the MultiPolygon becomes its own renderable, all sharing
                    // the feature's colour.
                    foreach (var polygon in ((MultiPolygon)feature.Geometry).Coordinates)
                    {
                        AddPolygon(polygon, feature.GetColor(Color.LightGray));
                    }
                    break;
                case GeoJSONObjectType.LineString:
                {
                    var style = feature.GetLineStyle(defaultLineStyle.Style);
                    var color = feature.GetColor(Color.Yellow);
                    int thickness = feature.GetThickness(defaultLineStyle.Thickness);
                    AddLine((LineString)feature.Geometry, color, thickness, style);
                    break;
                }
                case GeoJSONObjectType.MultiLineString:
                    // Style, thickness and colour are read once per feature and shared by every
                    // line in it.
                    var multiStyle = feature.GetLineStyle(defaultLineStyle.Style);
                    var multiThickness = feature.GetThickness(defaultLineStyle.Thickness);
                    var multiColor = feature.GetColor(Color.Yellow);
                    foreach (var line in ((MultiLineString)feature.Geometry).Coordinates)
                    {
                        AddLine(line, multiColor, multiThickness, multiStyle);
                    }
                    break;
            }
        }
    }

    private void AddPolygon(Polygon polygon, Color color)
    {
        // A polygon that fails to construct is logged and skipped so the rest of the map still
        // loads. AddLine has no such catch, so its exceptions leave Initialize.
        try
        {
            var renderable = mDisplayContext.Engine.ConstructPolygon(polygon, mZCoord, color);
            mElements.Add(renderable);
        }
        catch (Exception e)
        {
            Serilog.Log.Warning(e, "Error constructing polygon for {FacilityId} tower cab video map.",
                mDisplayContext.Facility.Id);
        }
    }

    private void AddLine(LineString line, Color color, int thickness, LineStyle style)
    {
        var renderable = mDisplayContext.Engine.ConstructLineStrip(line, mZCoord, thickness, style, color);
        mElements.Add(renderable);
    }

    public override void Render()
    {
        if (!mDisplayContext.Settings.ShowAirportDiagram)
        {
            return;
        }

        // Renderables are drawn in insertion order, which is z-index order.
        mElements.ForEach(e => mDisplayContext.Engine.Render(e));
    }

    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Each renderable is returned to the engine only on explicit disposal.
            mElements.ForEach(e => mDisplayContext.Engine.Deconstruct(e));
        }

        base.Dispose(disposing);
    }
}
