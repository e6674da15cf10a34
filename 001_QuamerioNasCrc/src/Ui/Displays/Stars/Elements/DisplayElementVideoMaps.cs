/*
 * Draws the STARS video maps as line strips and text labels in two brightness categories, A and B.
 * When the facility changes, and on Initialize, each map that has a STARS id is registered as a
 * lazily deserialized GeoJSON feature collection. Events only set a dirty flag. The next Render
 * call then rebuilds the line strips and labels from the maps selected in the current pref set
 * plus the always-visible maps. Geometry is bucketed by category and by whether its map is TDM
 * only. Labels come only from TDM-only maps and are drawn only in top-down mode. Dispose
 * unregisters from the event bus and releases the strips.
 */
using System.Collections.Generic;
using Quamerio.Nas.Data.Facilities;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Extensions;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using FontType = Quamerio.Nas.Render.Engine.Renderable.Text.FontType;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using GeoJSON.Text.Feature;
using Serilog;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DisplayElementVideoMaps : IDisplayElement
{
    /// <summary>
    /// Set by the event handlers and cleared at the start of the rebuild inside Render, so any
    /// number of events between frames cause a single rebuild.
    /// </summary>
    private bool mNeedsCacheUpdate;
    private bool mIsDisposed;
    private const int TEXT_LINE_SPACING = 5;
    /// <summary>
    /// Used both when building the line strips and when drawing text, so lines and labels share the
    /// same depth.
    /// </summary>
    private readonly double mZCoord;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    private Render.Engine.DisplayEngine Engine => mDisplayContext.Engine;
    private Color mColorA;
    private Color mColorB;
    private readonly StarsDisplayContext mDisplayContext;
    /// <summary>
    /// Keyed by STARS id. The file is read only when the map is first needed by AddToCache. A
    /// failed load leaves the Lazy holding null, so it is not retried until the facility changes
    /// and this dictionary is rebuilt.
    /// </summary>
    private readonly Dictionary<int, Lazy<FeatureCollection?>> mVideoMaps = [];
    /// <summary>
    /// Maps listed here are drawn whether or not the current pref set selects them.
    /// </summary>
    private readonly List<int> mAlwaysVisibleVideoMapIds = [];

    private readonly Dictionary<StarsMapBrightnessCategory, List<TextElement>> mTextElements = new()
    {
        [StarsMapBrightnessCategory.A] = [],
        [StarsMapBrightnessCategory.B] = []
    };

    /// <summary>
    /// The inner key is true for the strip built from TDM-only maps. Each slot holds at most one
    /// combined strip, and a key is absent when its bucket had no geometry.
    /// </summary>
    private readonly Dictionary<StarsMapBrightnessCategory, Dictionary<bool, LineStrip>> mLines = new()
    {
        [StarsMapBrightnessCategory.A] = [],
        [StarsMapBrightnessCategory.B] = []
    };

    /// <summary>
    /// SetColors runs before registration, so an unsupported color set throws here and the element
    /// never subscribes to events.
    /// </summary>
    public DisplayElementVideoMaps(StarsDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        mZCoord = -StarsDisplay.Z_DEPTH_VIDEO_MAPS;
        SetColors();
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public void HandleEvent(SelectedPrefSetChanged _) => UpdateCache();

    public void HandleEvent(SelectedVideoMapsChanged _) => UpdateCache();

    /// <summary>
    /// The lazy registry is rebuilt before the cache is marked dirty, because the rebuild looks
    /// maps up in mVideoMaps by STARS id.
    /// </summary>
    public void HandleEvent(StarsFacilityChanged _) { LazyLoadVideoMaps(); UpdateCache(); }

    /// <summary>
    /// Colors are applied at draw time, so a position change needs no geometry rebuild.
    /// </summary>
    public void HandleEvent(StarsPositionChanged _) => SetColors();

    public Task Initialize()
    {
        LazyLoadVideoMaps();
        UpdateCache();
        return Task.CompletedTask;
    }

    /// <summary>
    /// For each supported color set, A and B get the same colour, so the two categories differ only
    /// by their pref-set brightness. Any other color set throws ApplicationException.
    /// </summary>
    private void SetColors()
    {
        mColorA = mDisplayContext.Position.StarsConfiguration.ColorSet switch
        {
            StarsColorSet.Tcw => Color.FromArgb(140, 140, 140),
            StarsColorSet.Tdw => Color.Yellow,
            StarsColorSet.Dod => Color.Cyan,
            _ => throw new ApplicationException($"Unsupported STARS color set: {mDisplayContext.Position.StarsConfiguration.ColorSet}")
        };

        mColorB = mDisplayContext.Position.StarsConfiguration.ColorSet switch
        {
            StarsColorSet.Tcw => Color.FromArgb(140, 140, 140),
            StarsColorSet.Tdw => Color.Yellow,
            StarsColorSet.Dod => Color.Cyan,
            _ => throw new ApplicationException($"Unsupported STARS color set: {mDisplayContext.Position.StarsConfiguration.ColorSet}")
        };
    }

    public void Render()
    {
        if (mNeedsCacheUpdate)
        {
            UpdateCacheInternal();
        }

        // The dimmer category is drawn first. For example, with Mpa 80 and Mpb 40, B is drawn at
        // 40 and then A at 80. When the two are equal, A is drawn first.
        var aIsBrighter = CurrentPrefSet.BrightnessMpa > CurrentPrefSet.BrightnessMpb;

        var category = aIsBrighter ? StarsMapBrightnessCategory.B : StarsMapBrightnessCategory.A;
        var otherCategory = aIsBrighter ? StarsMapBrightnessCategory.A : StarsMapBrightnessCategory.B;
        var brightness = aIsBrighter ? CurrentPrefSet.BrightnessMpb : CurrentPrefSet.BrightnessMpa;
        var otherBrightness = aIsBrighter ? CurrentPrefSet.BrightnessMpa : CurrentPrefSet.BrightnessMpb;

        // A brightness of zero or less skips that category entirely.
        if (brightness > 0)
        {
            Render(category, brightness);
        }

        if (otherBrightness > 0)
        {
            Render(otherCategory, otherBrightness);
        }
    }

    /// <summary>
    /// The strip from maps that are not TDM only is always drawn. The TDM-only strip and all labels
    /// are drawn only while top-down mode is enabled.
    /// </summary>
    private void Render(StarsMapBrightnessCategory category, int brightness)
    {
        var baseColor = category == StarsMapBrightnessCategory.A ? mColorA : mColorB;
        var color = RenderUtils.ApplyColorBrightness(baseColor, brightness);

        // Non-TDM only video maps
        if (mLines[category].TryGetValue(false, out var lineStrip))
        {
            Engine.Render(lineStrip, new LineStripRenderOptions(color));
        }

        // TDM only video maps
        if (mDisplayContext.Settings.TopDownModeEnabled)
        {
            if (mLines[category].TryGetValue(true, out var tdmLineStrip))
            {
                Engine.Render(tdmLineStrip, new LineStripRenderOptions(color));
            }

            foreach (var text in mTextElements[category])
            {
                // Each text line becomes a fragment in the brightness-adjusted colour, and all
                // fragments are stacked with TEXT_LINE_SPACING.
                var fragments = text.Lines.Select(l => new TextFragment(l, color, default, null, text.Underline, true)).ToList();
                var location = Engine.GeoPointToPoint(text.Location);
                // The label is projected to screen space first, then shifted. XOffset is added,
                // and YOffset is subtracted from the screen Y.
                location.Offset(text.XOffset, -text.YOffset);

                Engine.RenderText(new TextBlock(fragments, TEXT_LINE_SPACING), location, mZCoord, FontType.Stars, text.Size);
            }
        }
    }

    /// <summary>
    /// Maps without a STARS id are never registered and so can never be drawn. If two maps share a
    /// STARS id, the later one replaces the earlier in mVideoMaps.
    /// </summary>
    private void LazyLoadVideoMaps()
    {
        mVideoMaps.Clear();
        mAlwaysVisibleVideoMapIds.Clear();

        foreach (var videoMap in mDisplayContext.VideoMaps.Values.Where(vm => vm.StarsId is not null))
        {
            mVideoMaps[videoMap.StarsId!.Value] = new Lazy<FeatureCollection?>(() => LoadVideoMap(videoMap));

            if (videoMap.StarsAlwaysVisible)
            {
                mAlwaysVisibleVideoMapIds.Add(videoMap.StarsId.Value);
            }
        }
    }

    /// <summary>
    /// The file path is built from the ARTCC id and the map id. A null deserialization result is
    /// turned into an exception so that it is logged like a read or parse error. On any failure,
    /// the method returns null despite its non-nullable return type, and AddToCache checks for
    /// that.
    /// </summary>
    private FeatureCollection LoadVideoMap(VideoMap videoMap)
    {
        try
        {
            return JsonSerializer
                .Deserialize<FeatureCollection>(File.ReadAllText(PathProvider.GetVideoMapPath(mDisplayContext.Artcc.Id, videoMap.Id)))
                ?? throw new ApplicationException("Deserialization resulted in null.");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error loading {FacilityId} STARS VideoMap {VideoMapName} ({VideoMapId})",
                mDisplayContext.RadarFacility.Id, videoMap.Name, videoMap.Id);
        }

        return default!;
    }

    /// <summary>
    /// Only marks the cache dirty. The work is deferred to the next Render.
    /// </summary>
    private void UpdateCache()
    {
        mNeedsCacheUpdate = true;
    }

    /// <summary>
    /// The flag is cleared first, and the existing strips are released before the dictionaries are
    /// replaced, since the old strips are unreachable afterwards.
    /// </summary>
    private void UpdateCacheInternal()
    {
        mNeedsCacheUpdate = false;
        DeconstructLines();

        mLines[StarsMapBrightnessCategory.A] = [];
        mLines[StarsMapBrightnessCategory.B] = [];
        mTextElements[StarsMapBrightnessCategory.A] = [];
        mTextElements[StarsMapBrightnessCategory.B] = [];

        // Temporary point lists per category and TDM flag. Every map's geometry is gathered here
        // so each bucket becomes a single multi-line strip.
        var lineStrings = new Dictionary<StarsMapBrightnessCategory, Dictionary<bool, List<List<GeoPoint>>>>()
        {
            [StarsMapBrightnessCategory.A] = new()
            {
                [false] = [],
                [true] = []
            },
            [StarsMapBrightnessCategory.B] = new()
            {
                [false] = [],
                [true] = []
            }
        };

        // A map is included if its STARS id is selected in the current pref set or is always
        // visible.
        mDisplayContext.VideoMaps
            .Where(kvp => kvp.Value.StarsId.HasValue &&
                          (CurrentPrefSet.SelectedVideoMapIds.Contains(kvp.Value.StarsId.Value) ||
                           mAlwaysVisibleVideoMapIds.Contains(kvp.Value.StarsId.Value))
            )
            .ToList()
            .ForEach(kvp => AddToCache(kvp.Value, lineStrings));

        // Empty buckets are skipped, leaving the key absent so Render's TryGetValue draws nothing
        // for them.
        foreach (var category in Enum.GetValues(typeof(StarsMapBrightnessCategory)).Cast<StarsMapBrightnessCategory>())
        {
            foreach (var tdmOnly in new[] { false, true })
            {
                if (lineStrings[category][tdmOnly].Count == 0) continue;
                mLines[category].Add(tdmOnly, Engine.ConstructMultiLineStrip(lineStrings[category][tdmOnly], mZCoord));
            }
        }
    }

    /// <summary>
    /// Reading lazyCollection.Value here performs the file load the first time the map is used.
    /// </summary>
    private void AddToCache(VideoMap videoMap, Dictionary<StarsMapBrightnessCategory, Dictionary<bool, List<List<GeoPoint>>>> lineStrings)
    {
        if (videoMap.StarsId is null) return;
        if (!mVideoMaps.TryGetValue(videoMap.StarsId.Value, out var lazyCollection)) return;
        var collection = lazyCollection.Value;
        if (collection is null) return;

        // Only the text defaults are used here. Feature-level properties override them in
        // AddTextToCache.
        collection.DetermineElementDefaults(out var lineDefaults, out var _, out var textDefaults);

        foreach (var feature in collection.Features)
        {
            // Defaults are applied in the DetermineElementDefaults method
            if (feature.GetIsDefaults()) continue;

            if (feature.Geometry is null)
            {
                Log.Debug("Skipping feature in {FacilityId} STARS VideoMap {VideoMapName} ({VideoMapId}) due to null geometry",
                    mDisplayContext.RadarFacility.Id, videoMap.Name, videoMap.Id);
                continue;
            }

            // Geometry types not listed below are silently ignored.
            switch (feature.Geometry.Type)
            {
                case GeoJSON.Text.GeoJSONObjectType.Polygon:
                    AddPolygonToCache((GeoJSON.Text.Geometry.Polygon)feature.Geometry, videoMap.StarsBrightnessCategory, videoMap.TdmOnly, lineStrings);
                    break;

                case GeoJSON.Text.GeoJSONObjectType.MultiPolygon:
                    foreach (var polygon in ((GeoJSON.Text.Geometry.MultiPolygon)feature.Geometry).Coordinates)
                    {
                        AddPolygonToCache(polygon, videoMap.StarsBrightnessCategory, videoMap.TdmOnly, lineStrings);
                    }

                    break;

                case GeoJSON.Text.GeoJSONObjectType.LineString:
                    AddLineStringToCache((GeoJSON.Text.Geometry.LineString)feature.Geometry, videoMap.StarsBrightnessCategory, videoMap.TdmOnly, lineStrings);
                    break;

                case GeoJSON.Text.GeoJSONObjectType.MultiLineString:
                    foreach (var lineString in ((GeoJSON.Text.Geometry.MultiLineString)feature.Geometry).Coordinates)
                    {
                        AddLineStringToCache(lineString, videoMap.StarsBrightnessCategory, videoMap.TdmOnly, lineStrings);
                    }

                    break;

                // Inside the switch, continue moves on to the next feature. Points are used only
                // from TDM-only maps that carry a "text" property.
                case GeoJSON.Text.GeoJSONObjectType.Point:
                    if (!videoMap.TdmOnly) continue;
                    var point = (GeoJSON.Text.Geometry.Point)feature.Geometry;

                    if (feature.Properties is null)
                    {
                        Log.Debug("Skipping Point feature in {FacilityId} STARS VideoMap {VideoMapName} ({VideoMapId}) due to null properties",
                            mDisplayContext.RadarFacility.Id, videoMap.Name, videoMap.Id);
                        continue;
                    }

                    if (!feature.Properties.ContainsKey("text")) continue;
                    AddTextToCache(feature, point, textDefaults, videoMap.StarsBrightnessCategory);
                    break;

                case GeoJSON.Text.GeoJSONObjectType.MultiPoint:
                    if (!videoMap.TdmOnly) continue;
                    var multiPoint = (GeoJSON.Text.Geometry.MultiPoint)feature.Geometry;

                    if (feature.Properties is null)
                    {
                        Log.Debug("Skipping MultiPoint feature in {FacilityId} STARS VideoMap {VideoMapName} ({VideoMapId}) due to null properties",
                            mDisplayContext.RadarFacility.Id, videoMap.Name, videoMap.Id);
                        continue;
                    }

                    if (!feature.Properties.ContainsKey("text")) continue;
                    // Each position becomes its own label, and all of them share the feature's
                    // text and style.
                    foreach (var mpPoint in multiPoint.Coordinates)
                    {
                        AddTextToCache(feature, mpPoint, textDefaults, videoMap.StarsBrightnessCategory);
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Every ring, outer and inner, becomes its own closed line. A ring of 4 positions becomes 5
    /// points, because the first point is appended again. Rings with fewer than 3 positions are
    /// skipped.
    /// </summary>
    private static void AddPolygonToCache(GeoJSON.Text.Geometry.Polygon polygon, StarsMapBrightnessCategory category, bool tdmOnly, Dictionary<StarsMapBrightnessCategory, Dictionary<bool, List<List<GeoPoint>>>> lineStrings)
    {
        var rings = polygon.Coordinates.Select(c => c.Coordinates).ToList();

        foreach (var ring in rings)
        {
            if (ring.Count < 3) continue;

            var points = ring
                .Select(c => new GeoPoint(c.Latitude, c.Longitude))
                .ToList();

            // Close the polygon
            points.Add(points[0]);

            lineStrings[category][tdmOnly].Add(points);
        }
    }

    private static void AddLineStringToCache(GeoJSON.Text.Geometry.LineString lineString, StarsMapBrightnessCategory category, bool tdmOnly, Dictionary<StarsMapBrightnessCategory, Dictionary<bool, List<List<GeoPoint>>>> lineStrings)
    {
        var points = lineString.Coordinates
            .Select(c => new GeoPoint(c.Latitude, c.Longitude))
            .ToList();

        // A single point cannot form a segment, so line strings with fewer than 2 points are
        // dropped.
        if (points.Count < 2) return;
        lineStrings[category][tdmOnly].Add(points);
    }

    /// <summary>
    /// Features with no text lines are ignored. Size, underline and offsets come from the feature
    /// when it sets them, and otherwise from the map's defaults.
    /// </summary>
    private void AddTextToCache(Feature feature, GeoJSON.Text.Geometry.Point point, TextDefaults defaults, StarsMapBrightnessCategory category)
    {
        var lines = feature.GetTextLines();
        if (lines.Count == 0) return;

        mTextElements[category].Add(new TextElement(
            feature.GetSize(defaults.Size), feature.GetUnderline(defaults.Underline), feature.GetXOffset(defaults.XOffset),
            feature.GetYOffset(defaults.YOffset), new GeoPoint(point.Coordinates.Latitude, point.Coordinates.Longitude), lines)
        );
    }

    /// <summary>
    /// Releases every cached strip in both categories through the engine. It is used before a
    /// rebuild and on dispose.
    /// </summary>
    private void DeconstructLines()
    {
        if (mLines.Count == 0) return;

        foreach (var category in mLines.Keys)
        {
            foreach (var tdmOnly in mLines[category].Keys)
            {
                Engine.Deconstruct(mLines[category][tdmOnly]);
            }
        }
    }

    /// <summary>
    /// Location is geographic. XOffset and YOffset are applied in screen space after projection,
    /// and Lines holds one entry per rendered text line.
    /// </summary>
    private sealed record TextElement(int Size, bool Underline, int XOffset, int YOffset, GeoPoint Location, List<string> Lines);

    #region IDisposable
    /// <summary>
    /// The flag makes repeated calls harmless, so the element is unregistered and its strips are
    /// released only once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed) return;

        if (disposing)
        {
            EventBus.Unregister(this);
            DeconstructLines();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
