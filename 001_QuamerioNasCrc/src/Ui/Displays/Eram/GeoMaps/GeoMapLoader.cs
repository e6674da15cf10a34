/*
 * Turns a GeoMap's video map files on disk into drawable line, symbol and text elements. Each map
 * is loaded once on a background task, and that task is cached until a client session ends. Load
 * starts or returns the cached task; LoadInternal reads and parses each referenced GeoJSON file;
 * AddElements walks its features and applies collection-level defaults through the Generate
 * methods. Missing maps, unreadable files and bad features are logged and skipped, so a load
 * yields whatever elements could be built instead of failing.
 */
using System.Text.Json;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Ui.Extensions;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using GeoJSON.Text;
using GeoJSON.Text.Feature;
using GeoJSON.Text.Geometry;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;

public class GeoMapLoader : IGeoMapLoader, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// Inclusive bounds checked by the Generate methods: line thickness must be 1 to 3, and text
    /// and symbol size 0 to 5.
    /// </summary>
    private const int MIN_THICKNESS = 1;
    private const int MAX_THICKNESS = 3;
    private const int MIN_TEXT_SIZE = 0;
    private const int MAX_TEXT_SIZE = 5;

    /// <summary>
    /// Guards mTasks between Load and the session-end handler.
    /// </summary>
    private readonly object mLock = new();
    /// <summary>
    /// A completed task stays cached, so repeat calls get the same list instance.
    /// </summary>
    private readonly Dictionary<string, Task<List<BaseElement>>> mTasks = new();

    public GeoMapLoader()
    {
        EventBus.Register(this);
    }

    public void HandleEvent(ClientSessionEnded _)
    {
        lock (mLock)
        {
            // Clearing only drops the cache so the next Load rereads from disk; tasks already
            // running still finish for callers that hold them.
            mTasks.Clear();
        }
    }

    public Task<List<BaseElement>> Load(Artcc artcc, GeoMap geoMap)
    {
        lock (mLock)
        {
            // The key is geoMap.Id alone, so while an entry is cached a later call with a
            // different artcc gets the first result. Concurrent callers for one Id share a single
            // Task.Run because the check and the insert happen under the lock.
            if (!mTasks.TryGetValue(geoMap.Id, out var task))
            {
                task = Task.Run(() => LoadInternal(artcc, geoMap));

                mTasks[geoMap.Id] = task;
            }

            return task;
        }
    }

    private static async Task<List<BaseElement>> LoadInternal(Artcc artcc, GeoMap geoMap)
    {
        Log.Debug("Loading GeoMap {GeoMapName} in ARTCC {ArtccId}", geoMap.Name, artcc.Id);

        var elements = new List<BaseElement>();

        // Maps are read in VideoMapIds order, and their elements are appended in that order.
        foreach (var videoMapId in geoMap.VideoMapIds)
        {
            Log.Debug("Loading VideoMap {VideoMapId} in GeoMap {GeoMapName} in ARTCC {ArtccId}", videoMapId, geoMap.Name, artcc.Id);

            // A referenced Id with no matching video map, or with no file at its path, is logged
            // and skipped rather than failing the whole GeoMap.
            var videoMap = artcc.VideoMaps.Find(vm => vm.Id == videoMapId);
            if (videoMap == null)
            {
                Log.Warning("GeoMap {GeoMap} in ARTCC {Artcc} references a video map with ID {VideoMapId} " +
                            "which was not found in the collection of video map objects.", geoMap.Id, artcc.Id, videoMapId);
                continue;
            }

            var path = PathProvider.GetVideoMapPath(artcc.Id, videoMapId);
            if (!File.Exists(path))
            {
                Log.Warning("GeoMap {GeoMap} in ARTCC {Artcc} references a video map with ID {VideoMapId} and name " +
                            "\"{VideoMapName}\" which was not found on disk.", geoMap.Id, artcc.Id, videoMapId,
                    videoMap.Name);
                continue;
            }

            // Read, deserialization or defaults errors for one file are caught here; elements that
            // file already appended before the exception stay in the list.
            try
            {
                var fileContents = await File.ReadAllTextAsync(path);
                // A null result, such as from a JSON literal null, becomes an exception so it
                // takes the same logged-and-skipped path.
                var featureCollection = JsonSerializer.Deserialize<FeatureCollection>(fileContents) ??
                                        throw new ApplicationException("Deserialization resulted in null.");

                AddElements(featureCollection, elements, videoMap);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error deserializing VideoMap {VideoMapId} with name \"{VideoMapName}\" in ARTCC {Artcc}.",
                    videoMapId, videoMap.Name, artcc.Id);
            }
        }

        return elements;
    }

    private static void AddElements(FeatureCollection featureCollection, List<BaseElement> elements, VideoMap videoMap)
    {
        // Defaults come from the collection itself and fill any property a feature leaves unset;
        // features for which GetIsDefaults is true are skipped below rather than drawn.
        featureCollection.DetermineElementDefaults(out var lineDefaults, out var symbolDefaults, out var textDefaults);

        foreach (var feature in featureCollection.Features)
        {
            if (feature.GetIsDefaults()) continue;

            // The null! comparisons test for null at runtime despite the non-nullable annotations.
            if (feature.Geometry == null!)
            {
                Log.Debug("Skipping feature in VideoMap {VideoMapName} ({VideoMapId}) due to null geometry", videoMap.Name, videoMap.Id);
                continue;
            }

            try
            {
                // Geometry types other than the four below add nothing. Inside this switch,
                // continue moves on to the next feature and skips the rest of the current one.
                switch (feature.Geometry.Type)
                {
                    case GeoJSONObjectType.LineString:
                        if (((LineString) feature.Geometry).Coordinates.Count == 0)
                        {
                            Log.Debug("Skipping feature in VideoMap {VideoMapName} ({VideoMapId}) due to 0 points", videoMap.Name, videoMap.Id);
                            continue;
                        }

                        elements.Add(GenerateLineElement(feature, (LineString) feature.Geometry, lineDefaults, videoMap.TdmOnly));
                        break;

                    // Each part becomes its own LineElement with the feature's styling; empty
                    // parts are skipped, and an exception part-way keeps the parts already added.
                    case GeoJSONObjectType.MultiLineString:
                        foreach (var lineString in ((MultiLineString) feature.Geometry).Coordinates)
                        {
                            if (lineString.Coordinates.Count == 0)
                            {
                                Log.Debug("Skipping feature in VideoMap {VideoMapName} ({VideoMapId}) due to 0 points", videoMap.Name, videoMap.Id);
                                continue;
                            }

                            elements.Add(GenerateLineElement(feature, lineString, lineDefaults, videoMap.TdmOnly));
                        }

                        break;

                    case GeoJSONObjectType.Point:
                        if (feature.Properties == null!)
                        {
                            Log.Debug("Skipping Point feature in VideoMap {VideoMapName} ({VideoMapId}) due to null properties", videoMap.Name, videoMap.Id);
                            continue;
                        }

                        // A text property makes the point a label; otherwise it is drawn as a
                        // symbol.
                        if (feature.Properties.ContainsKey("text"))
                        {
                            elements.Add(GenerateTextElement(feature, (Point) feature.Geometry, textDefaults, videoMap.TdmOnly));
                        }
                        else
                        {
                            elements.Add(GenerateSymbolElement(feature, (Point)feature.Geometry, symbolDefaults, videoMap.TdmOnly));
                        }
                        break;

                    case GeoJSONObjectType.MultiPoint:
                        if (feature.Properties == null!)
                        {
                            Log.Debug("Skipping MultiPoint feature in VideoMap {VideoMapName} ({VideoMapId}) due to null properties", videoMap.Name, videoMap.Id);
                            continue;
                        }

                        // Every point of a MultiPoint gets its own element with the same
                        // properties.
                        if (feature.Properties.ContainsKey("text"))
                        {
                            foreach (var point in ((MultiPoint) feature.Geometry).Coordinates)
                            {
                                elements.Add(GenerateTextElement(feature, point, textDefaults, videoMap.TdmOnly));
                            }
                        }
                        else
                        {
                            foreach (var point in ((MultiPoint) feature.Geometry).Coordinates)
                            {
                                elements.Add(GenerateSymbolElement(feature, point, symbolDefaults, videoMap.TdmOnly));
                            }
                        }
                        
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception for one feature, including an invalid thickness or size, drops
                // only that feature, and the loop continues with the next.
                Log.Debug(ex, "Skipping feature in VideoMap {VideoMapName} ({VideoMapId}) due to parsing exception", videoMap.Name, videoMap.Id);
            }
        }
    }

    private static LineElement GenerateLineElement(Feature feature, LineString lineString, LineDefaults defaults, bool tdmOnly)
    {
        // With defaults.Thickness 2 and no feature override, the check passes and 2 is stored; a
        // feature value of 0 or 4 throws here.
        if (feature.GetThickness(defaults.Thickness) < MIN_THICKNESS ||
            feature.GetThickness(defaults.Thickness) > MAX_THICKNESS)
        {
            throw new ArgumentException("Invalid thickness", nameof(feature));
        }

        var element = new LineElement
        {
            Bcg = feature.GetBcg(defaults.Bcg),
            Filters = feature.GetFilters(defaults.Filters),
            Thickness = feature.GetThickness(defaults.Thickness),
            Style = feature.GetLineStyle(defaults.Style),
            TdmOnly = tdmOnly
        };
        foreach (var pos in lineString.Coordinates)
        {
            // Coordinates are copied in order as latitude and longitude pairs.
            element.Points.Add(new GeoPoint(pos.Latitude, pos.Longitude));
        }

        return element;
    }

    private static SymbolElement GenerateSymbolElement(Feature feature, Point point, SymbolDefaults defaults, bool tdmOnly)
    {
        // Symbols share the text size bounds, so sizes 0 through 5 are accepted.
        if (feature.GetSize(defaults.Size) < MIN_TEXT_SIZE || feature.GetSize(defaults.Size) > MAX_TEXT_SIZE)
        {
            throw new ArgumentException("Invalid size", nameof(feature));
        }

        return new SymbolElement
        {
            Bcg = feature.GetBcg(defaults.Bcg),
            Filters = feature.GetFilters(defaults.Filters),
            Style = feature.GetSymbolStyle(defaults.Style),
            Size = feature.GetSize(defaults.Size),
            Location = new GeoPoint(point.Coordinates.Latitude, point.Coordinates.Longitude),
            TdmOnly = tdmOnly
        };
    }

    private static TextElement GenerateTextElement(Feature feature, Point point, TextDefaults defaults, bool tdmOnly)
    {
        // Same inclusive 0 to 5 size range as symbols; the text lines come from the feature alone,
        // with no collection default.
        if (feature.GetSize(defaults.Size) < MIN_TEXT_SIZE || feature.GetSize(defaults.Size) > MAX_TEXT_SIZE)
        {
            throw new ArgumentException("Invalid size", nameof(feature));
        }

        return new TextElement
        {
            Bcg = feature.GetBcg(defaults.Bcg),
            Filters = feature.GetFilters(defaults.Filters),
            Size = feature.GetSize(defaults.Size),
            Underline = feature.GetUnderline(defaults.Underline),
            Opaque = feature.GetOpaque(defaults.Opaque),
            XOffset = feature.GetXOffset(defaults.XOffset),
            YOffset = feature.GetYOffset(defaults.YOffset),
            Location = new GeoPoint(point.Coordinates.Latitude, point.Coordinates.Longitude),
            Lines = feature.GetTextLines(),
            TdmOnly = tdmOnly
        };
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeat Dispose calls return here, so unregistering happens once.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
