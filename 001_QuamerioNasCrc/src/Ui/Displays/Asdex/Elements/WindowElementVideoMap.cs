/*
 * Reads the configured ASDE-X video map as a GeoJSON feature collection, turns each tagged polygon
 * into a render-engine polygon, and draws those polygons every frame in day or night colours.
 * Initialize must run first: it loads the file, classifies features by their "asdex" property and
 * fills the element list that Render walks and Dispose releases. Untagged or unknown features,
 * null geometry and geometry other than Polygon or MultiPolygon are skipped. A failed load leaves
 * the list empty, so Render then draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GeoJSON.Text;
using GeoJSON.Text.Feature;
using GeoJSON.Text.Geometry;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Utils;
using Polygon = GeoJSON.Text.Geometry.Polygon;
using RenderPolygon = Quamerio.Nas.Render.Engine.Renderable.Polygon;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// <para>
/// Desc: Element representing an A-SDE-X video map of the airport surface.
/// </para>
/// </summary>
public class WindowElementVideoMap : WindowElement, IDisplayElement
{
   /// <summary>
   /// GetColor picks one colour of each day/night pair from DisplaySettings.NightMode; brightness
   /// is applied later, at render time.
   /// </summary>
   private static readonly Color sColorStructuresDay = Color.FromArgb(100, 100, 100);
   private static readonly Color sColorStructuresNight = Color.FromArgb(34, 63, 103);

   private static readonly Color sColorApronsDay = Color.FromArgb(73, 73, 73);
   private static readonly Color sColorApronsNight = Color.FromArgb(18, 55, 97);

   private static readonly Color sColorTaxiwaysDay = Color.FromArgb(47, 47, 47);
   private static readonly Color sColorTaxiwaysNight = Color.FromArgb(17, 39, 80);

   private static readonly Color sColorRunwaysDay = Color.FromArgb(0, 0, 0);
   private static readonly Color sColorRunwaysNight = Color.FromArgb(0, 0, 0);

   /// <summary>
   /// Base depth that GetZCoord offsets per type, giving the four layers distinct depths from -9.0
   /// to -8.6.
   /// </summary>
   private readonly double mZCoord = -9;

   /// <summary>
   /// Filled only by AddPolygon during Initialize, read by Render and released by Dispose.
   /// </summary>
   private readonly List<Element> mElements = [];

   public WindowElementVideoMap(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexWindowManager windowManager)
      : base(displayContext, window, windowManager)
   {
   }

   /// <summary>
   /// All work runs synchronously and a completed task is returned; a null map leaves no elements.
   /// </summary>
   public Task Initialize()
   {
      FeatureCollection videoMap = LoadVideoMap();
      if (videoMap != null)
      {
         BuildVideoMap(videoMap);
      }

      return Task.CompletedTask;
   }

   private FeatureCollection LoadVideoMap()
   {
      Serilog.Log.Debug("Loading {FacilityId} ASDE-X video map {VideoMapId}", mDisplayContext.Facility.Id,
         mDisplayContext.Configuration.VideoMapId);

      // Checked before any path is built, so a blank ID is logged as an error rather than
      // attempting a file read.
      if (string.IsNullOrWhiteSpace(mDisplayContext.Configuration.VideoMapId))
      {
         Serilog.Log.Error("{FacilityId} ASDE-X video map ID is null or empty", mDisplayContext.Facility.Id);
         return null;
      }

      // Any read or parse exception is logged and swallowed, so the caller sees only a null map.
      try
      {
         return JsonSerializer.Deserialize<FeatureCollection>(File.ReadAllText(PathProvider.GetVideoMapPath(mDisplayContext.Artcc.Id, mDisplayContext.Configuration.VideoMapId)));
      }
      catch (Exception ex)
      {
         Serilog.Log.Error(ex, "Error loading {FacilityId} ASDEX video map", mDisplayContext.Facility.Id);
      }

      return null;
   }

   private void BuildVideoMap(FeatureCollection videoMap)
   {
      foreach (Feature feature in videoMap.Features)
      {
         // Classification comes first, so features without a usable tag are dropped before their
         // geometry is examined.
         if (GetElementType(feature) is not { } elementType)
            continue;

         if (feature.Geometry == null)
         {
            Serilog.Log.Debug("Skipping feature in {FacilityId} ASDE-X video map: null geometry", mDisplayContext.Facility.Id);
            continue;
         }

         // Any other geometry type, such as points or lines, falls through the switch and is
         // ignored.
         switch (feature.Geometry.Type)
         {
            case GeoJSONObjectType.Polygon:
               AddPolygon((Polygon)feature.Geometry, elementType);
               break;
            case GeoJSONObjectType.MultiPolygon:
               // Each part of a MultiPolygon becomes its own element sharing the feature's type.
               foreach (Polygon multiPolygon in ((MultiPolygon)feature.Geometry).Coordinates)
               {
                  AddPolygon(multiPolygon, elementType);
               }

               break;
         }
      }
   }

   private void AddPolygon(Polygon polygon, AsdexVideoMapElementType type)
   {
      // A polygon the engine cannot construct is logged and dropped; the rest of the map still
      // builds.
      try
      {
         RenderPolygon simPolygon = Engine.ConstructPolygon(polygon, GetZCoord(type));
         mElements.Add(new Element(simPolygon, type));
      }
      catch (Exception ex)
      {
         Serilog.Log.Warning(ex, "Error constructing polygon for {FacilityId} ASDE-X.", mDisplayContext.Facility.Id);
      }
   }

   private AsdexVideoMapElementType? GetElementType(Feature feature)
   {
      if (feature.Properties == null)
      {
         Serilog.Log.Debug("Skipping feature in {FacilityId} ASDE-X video map: null properties", mDisplayContext.Facility.Id);
         return null;
      }

      if (!feature.Properties.TryGetValue("asdex", out object obj))
      {
         Serilog.Log.Debug("Skipping feature in {FacilityId} ASDE-X video map: missing asdex property", mDisplayContext.Facility.Id);
         return null;
      }

      // Property values are expected as JsonElement; a JSON null yields a null string and the
      // feature is skipped.
      if (((JsonElement)obj).GetString() is not { } typeStr)
      {
         Serilog.Log.Debug("Skipping feature in {FacilityId} ASDE-X video map: null or missing asdex property", mDisplayContext.Facility.Id);
         return null;
      }

      // Parsing ignores case, so "runway" and "RUNWAY" both map to Runway; Enum.TryParse also
      // accepts numeric strings, e.g. "2" gives Structure.
      if (Enum.TryParse(typeStr, true, out AsdexVideoMapElementType result))
      {
         return result;
      }

      Serilog.Log.Debug("Skipping feature in {FacilityId} ASDE-X video map: invalid asdex property", mDisplayContext.Facility.Id);
      return null;
   }

   /// <summary>
   /// Each type gets a fixed offset from the base, e.g. Taxiway yields -9 + 0.2 = -8.8; any
   /// unlisted value stays at -9.
   /// </summary>
   private double GetZCoord(AsdexVideoMapElementType elementType)
   {
      switch (elementType)
      {
         case AsdexVideoMapElementType.Structure:
            return mZCoord + 0.4;

         case AsdexVideoMapElementType.Runway:
            return mZCoord + 0.3;

         case AsdexVideoMapElementType.Taxiway:
            return mZCoord + 0.2;

         case AsdexVideoMapElementType.Apron:
            return mZCoord + 0.1;

         default:
            return mZCoord;
      }
   }

   private Color GetColor(AsdexVideoMapElementType type)
   {
      switch (type)
      {
         case AsdexVideoMapElementType.Apron:
            return DisplaySettings.NightMode ? sColorApronsNight : sColorApronsDay;

         case AsdexVideoMapElementType.Taxiway:
            return DisplaySettings.NightMode ? sColorTaxiwaysNight : sColorTaxiwaysDay;

         case AsdexVideoMapElementType.Runway:
            return DisplaySettings.NightMode ? sColorRunwaysNight : sColorRunwaysDay;

         // Structure has no case of its own and takes this branch.
         default:
            return DisplaySettings.NightMode ? sColorStructuresNight : sColorStructuresDay;
      }
   }

   public void Render()
   {
      mElements.ForEach(e =>
      {
         // The colour is worked out again every frame, so a night-mode or brightness change shows
         // on the next render without rebuilding the polygons.
         Color color = RenderUtils.ApplyColorBrightness(GetColor(e.Type), WindowSettings.MovementAreasBrightness);

         Engine.Render(e.Polygon, new PolygonRenderOptions(color));
      });
   }

   protected override void Dispose(bool disposing)
   {
      // Repeated Dispose calls return early, so engine polygons are not deconstructed twice.
      if (mIsDisposed)
      {
         return;
      }

      if (disposing)
      {
         // Engine polygons are released only on explicit disposal, not from a finalizer path.
         mElements.ForEach(e => Engine.Deconstruct(e.Polygon));
      }

      base.Dispose(disposing);
   }

   private enum AsdexVideoMapElementType
   {
      Runway,
      Taxiway,
      Structure,
      Apron
   }

   /// <summary>
   /// Keeps the type alongside the engine polygon so its colour can be resolved on each render.
   /// </summary>
   private sealed record Element(RenderPolygon Polygon, AsdexVideoMapElementType Type);
}
