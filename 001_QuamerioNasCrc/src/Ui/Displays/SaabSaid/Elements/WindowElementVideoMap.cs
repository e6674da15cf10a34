/*
 * Loads the facility's configured video map as a GeoJSON feature collection and turns its polygon
 * features into engine polygons, each tagged with a surface type. It then draws those polygons in
 * the window with colors picked from day or night mode and the window's brightness setting.
 * Initialize must run before Render, because Render only draws what Initialize stored in
 * mElements. Any load failure leaves that list empty, so Render draws nothing. Dispose hands each
 * stored polygon back to the engine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using GeoJSON.Text;
using GeoJSON.Text.Feature;
using GeoJSON.Text.Geometry;
using Serilog;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements
{
    public class WindowElementVideoMap : WindowElement, IDisplayElement
    {
        /// <summary>
        /// Base depth for every polygon; GetZCoord adds a per-type offset to it.
        /// </summary>
        private readonly double mZCoord = -8;
        /// <summary>
        /// Filled once by BuildVideoMap during Initialize, then only read by Render and Dispose.
        /// </summary>
        private readonly List<Element> mElements = new();

        public WindowElementVideoMap(SaabSaidDisplayContext displayContext, SaabSaidWindow window,
                                ISaabSaidWindowManager windowManager)
            : base(displayContext, window, windowManager) { }

        private static readonly Color sColorStructuresDay = Color.FromArgb(100, 100, 100); // Light Grey
        private static readonly Color sColorStructuresNight = Color.FromArgb(34, 63, 103); // Blue
        private static readonly Color sColorApronsDay = Color.FromArgb(73, 73, 73); // Gray
        private static readonly Color sColorApronsNight = Color.FromArgb(18, 55, 97); // Blue
        private static readonly Color sColorTaxiwaysDay = Color.FromArgb(47, 47, 47); // Dark Grey
        private static readonly Color sColorTaxiwaysNight = Color.FromArgb(17, 39, 80); // Blue
        private static readonly Color sColorRunwaysDay = Color.FromArgb(000, 000, 000); // Black
        private static readonly Color sColorRunwaysNight = Color.FromArgb(000, 000, 000); // Black

        /// <summary>
        /// Keeps the type beside the built polygon so color can be chosen at draw time rather than
        /// fixed at construction.
        /// </summary>
        private sealed record Element(Quamerio.Nas.Render.Engine.Renderable.Polygon Polygon, SaabSaidVideoMapElementType Type);

        public Task Initialize()
        {
            // Load the video map
            var geoJson = LoadVideoMap();

            // If there is no GeoJson, we can't do anything to build the map.
            // The user will see a blank screen on their display.
            if (geoJson is null) { return Task.CompletedTask; }

            // Build the window video map to be displayed, and store it in class level state
            BuildVideoMap(geoJson);
            return Task.CompletedTask;
        }

        private FeatureCollection LoadVideoMap()
        {
            Log.Debug("Loading {FacilityId} SAID (Saab) video map {VideoMapId}",
                      mDisplayContext.Facility.Id, mDisplayContext.Configuration.VideoMapId);

            // A blank ID returns null, and Initialize then skips BuildVideoMap.
            if (string.IsNullOrWhiteSpace(mDisplayContext.Configuration.VideoMapId))
            {
                Log.Error("{FacilityId} SAID (Saab) video map ID is null or empty", mDisplayContext.Facility.Id);
                return null;
            }

            try
            {
                // Any exception from locating, reading or deserializing the file is caught below,
                // logged, and turned into a null result.
                var fileText = File.ReadAllText(PathProvider.GetVideoMapPath(mDisplayContext.Artcc.Id, mDisplayContext.Configuration.VideoMapId));
                return JsonSerializer.Deserialize<FeatureCollection>(fileText);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading {FacilityId} SAID (Saab) video map", mDisplayContext.Facility.Id);
            }

            return null;
        }

        private void BuildVideoMap(FeatureCollection videoMap)
        {
            foreach (var feature in videoMap.Features)
            {
                // The pattern unwraps the nullable type; features with no usable "said" value are
                // skipped before their geometry is examined.
                if (GetElementType(feature) is not { } type) { continue; }

                if (feature.Geometry is null)
                {
                    Log.Debug("Skipping feature in {FacilityId} SAID (Saab) video map: null geometry", mDisplayContext.Facility.Id);
                    continue;
                }

                // Only Polygon and MultiPolygon are handled; any other geometry type falls through
                // the switch and is dropped without a log entry.
                switch (feature.Geometry.Type)
                {
                    case GeoJSONObjectType.Polygon:
                        AddPolygon((GeoJSON.Text.Geometry.Polygon)feature.Geometry, type);
                        break;
                    case GeoJSONObjectType.MultiPolygon:
                        var multiPolygon = (MultiPolygon)feature.Geometry;
                        // Each member polygon becomes its own element with the feature's type, so
                        // a two-polygon feature adds two entries.
                        foreach (var polygon in multiPolygon.Coordinates)
                        {
                            AddPolygon(polygon, type);
                        }
                        break;
                }
            }
        }

        private void AddPolygon(GeoJSON.Text.Geometry.Polygon polygon, SaabSaidVideoMapElementType type)
        {
            try
            {
                // A construction failure is caught per polygon, so one bad shape does not stop the
                // rest of the map from loading.
                var polygonElement = Engine.ConstructPolygon(polygon, GetZCoord(type), default, default, default);
                mElements.Add(new Element(polygonElement, type));
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error constructing polygon for {FacilityId} SAID (Saab).",
                            mDisplayContext.Facility.Id);
            }
        }

        private SaabSaidVideoMapElementType? GetElementType(Feature feature)
        {
            if (feature.Properties is null)
            {
                Log.Debug("Skipping feature in {FacilityId} SAID (Saab) video map: null properties", mDisplayContext.Facility.Id);
                return null;
            }

            if (!feature.Properties.TryGetValue("said", out var rawFeatureTypeValue))
            {
                Log.Debug("Skipping feature in {FacilityId} SAID (Saab) video map: missing said property", mDisplayContext.Facility.Id);
                return null;
            }

            // GetString returns null for a JSON null value, which the next check treats as a skip.
            var rawFeatureType = ((JsonElement)rawFeatureTypeValue).GetString();
            if (rawFeatureType is null)
            {
                Log.Debug("Skipping feature in {FacilityId} SAID (Saab) video map: null or missing said property", mDisplayContext.Facility.Id);
                return null;
            }

            // Parsing ignores case, so "runway" and "RUNWAY" both yield Runway.
            if (Enum.TryParse<SaabSaidVideoMapElementType>(rawFeatureType, true, out var type))
            {
                return type;
            }

            Log.Debug("Skipping feature in {FacilityId} SAID (Saab) video map: invalid said property", mDisplayContext.Facility.Id);
            return null;
        }

        private double GetZCoord(SaabSaidVideoMapElementType elementType)
        {
            // Each type gets its own depth so overlapping surfaces do not share one. For example,
            // Structure is -8 + 0.4 = -7.6 and Apron is -8 + 0.1 = -7.9. The order from highest to
            // lowest is Structure, Runway, Taxiway, Apron.
            return elementType switch
            {
                SaabSaidVideoMapElementType.Structure => mZCoord + 0.4,
                SaabSaidVideoMapElementType.Runway => mZCoord + 0.3,
                SaabSaidVideoMapElementType.Taxiway => mZCoord + 0.2,
                SaabSaidVideoMapElementType.Apron => mZCoord + 0.1,
                _ => mZCoord
            };
        }

        private Color GetColor(SaabSaidVideoMapElementType type)
        {
            // Structure has no case of its own and takes the default arm. Runways are black in
            // both modes.
            return type switch
            {
                SaabSaidVideoMapElementType.Apron => DisplaySettings.NightMode ? sColorApronsNight : sColorApronsDay,
                SaabSaidVideoMapElementType.Taxiway => DisplaySettings.NightMode ? sColorTaxiwaysNight : sColorTaxiwaysDay,
                SaabSaidVideoMapElementType.Runway => DisplaySettings.NightMode ? sColorRunwaysNight : sColorRunwaysDay,
                _ => DisplaySettings.NightMode ? sColorStructuresNight : sColorStructuresDay,
            };
        }

        public void Render()
        {
            // Color is recomputed on every call, so a change to night mode or brightness shows on
            // the next frame without rebuilding polygons.
            mElements.ForEach(e =>
            {
                var color = GetColor(e.Type);
                Engine.Render(e.Polygon, new PolygonRenderOptions(RenderUtils.ApplyColorBrightness
                    (color, WindowSettings.MovementAreasBrightness, 20)));
            });
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here without deconstructing the polygons again.
            if (mIsDisposed) { return; }

            // Engine resources are released only on the explicit dispose path, not when called
            // with disposing false.
            if (disposing)
            {
                // Dispose managed state (managed objects)
                mElements.ForEach(e => Engine.Deconstruct(e.Polygon));
            }

            // The base dispose runs after the polygons are deconstructed, on both the disposing
            // and non-disposing paths.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Member names are matched case-insensitively against each feature's "said" property.
        /// </summary>
        private enum SaabSaidVideoMapElementType
        {
            Runway,
            Taxiway,
            Structure,
            Apron,
        }
    }
}
