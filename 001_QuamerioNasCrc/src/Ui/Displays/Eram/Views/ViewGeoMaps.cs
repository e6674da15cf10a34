/*
 * Draws the facility's active geo map as lines, symbols and text, layered by BCG and map filter.
 * Loading runs under an async lock, either when the view is initialized or when an
 * ActiveGeoMapChanged event arrives. The load falls back to the first configured map if needed and
 * frees the old line strips. It then sorts the loaded elements, on a pool thread, into tables
 * keyed by filter (0 to 40), BCG (1 to 40) and a TDM-only flag. Lines are only grouped into
 * LineSpec records during the load, and Render builds them into engine line strips on its next
 * call. Render skips drawing while a load is under way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Serilog;
using Nito.AsyncEx;
using TextElement = Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps.TextElement;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// View for the active ERAM geo map
/// </summary>
public class ViewGeoMaps : IView, IDisposable
{
    /// <summary>
    /// Spacing passed to every TextBlock built for multi-line geo map text.
    /// </summary>
    private const int TEXT_LINE_SPACING = 3;

    /// <summary>
    /// Holds what Engine.ConstructMultiLineStrip needs, so strips are built later in Render rather
    /// than on the loader's pool thread. ZIndex is captured when the spec is made, while symbols
    /// and text read ZIndex again on each render.
    /// </summary>
    private sealed record LineSpec(int Filter, int Bcg, bool TdmOnly, List<List<GeoPoint>> Points, double ZIndex, int Thickness, LineStyle Style);

    /// <summary>
    /// Set at the start of each load and not cleared here; UpdateRenderCache empties mLineSpecs, so
    /// later calls add no more strips.
    /// </summary>
    private bool mNeedsCacheUpdate;

    private readonly List<LineSpec> mLineSpecs = [];
    /// <summary>
    /// Indexed as [filter][bcg][tdmOnly]. UpdateCacheInternal fills every filter 0 to 40 and BCG 1
    /// to 40 with both flags, so Render can index without checks.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, Dictionary<bool, List<LineStrip>>>> mLines = [];
    /// <summary>
    /// Same key layout as mLines, holding symbols and text; line elements never go here.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, Dictionary<bool, List<BaseElement>>>> mElements = [];

    private readonly AsyncLock mUpdateCacheLock = new();

    private bool mIsDisposed;
    /// <summary>
    /// True while the tables are cleared and refilled on the pool thread; Render returns early so
    /// it never reads half-built tables.
    /// </summary>
    private bool mLoadingGeoMap = false;

    private readonly IGeoMapLoader mGeoMapLoader;
    private readonly EramDisplayContext mDisplayContext;
    private readonly IStyleManager mStyles;

    private int EventScope => mDisplayContext.EventScope;

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    private DisplayEngine Engine => mDisplayContext.Engine;

    private double ZIndex => DisplayPrecedenceManager.DisplayPrecedence.MapData.GetZIndex(DisplaySettings);

    public ViewGeoMaps(EramDisplayContext displayContext, IGeoMapLoader geoMapLoader, IStyleManager styleManager)
    {
        mDisplayContext = displayContext;
        mGeoMapLoader = geoMapLoader;
        mStyles = styleManager;

        // The view receives events for this display's scope only, until Dispose unregisters it.
        EventBus.Register(this, EventScope);
    }

    /// <summary>
    /// UpdateCache catches load errors itself, so this async void handler does not throw them.
    /// </summary>
    public async void HandleEvent(ActiveGeoMapChanged a)
    {
        await UpdateCache();
    }

    public async Task Initialize()
    {
        await UpdateCache();
    }

    public void Render()
    {
        if (mLoadingGeoMap)
        {
            return;
        }

        if (mNeedsCacheUpdate)
        {
            // Builds the strips described by any pending LineSpecs, so new lines appear on the
            // first frame after a load finishes.
            UpdateRenderCache();
        }

        foreach (var bcg in GetOrderedBcgs())
        {
            var lineStyle = mStyles.GeomapLines(bcg.ToBcg());

            var symb = mStyles.GeomapSymbols(bcg.ToBcg());

            var textStyle = mStyles.GeomapText(bcg.ToBcg());

            // Filter 0 is drawn whatever the map filter settings say; filters 1 to 40 are drawn
            // only when switched on.
            for (var filter = 0; filter <= 40; filter++)
            {
                if (filter != 0 && !DisplaySettings.MapFilters.IsSet(filter.ToMapFilter()))
                {
                    continue;
                }

                var symbols = mElements[filter][bcg][false].OfType<SymbolElement>().Where(e => e.Location != null);
                var text = mElements[filter][bcg][false].OfType<TextElement>();

                // TDM-only elements are added to the lists only in top-down mode; otherwise only
                // the false bucket is drawn.
                if (DisplaySettings.TopDownModeEnabled)
                {
                    symbols = symbols.Concat(mElements[filter][bcg][true].OfType<SymbolElement>().Where(e => e.Location != null));
                    text = text.Concat(mElements[filter][bcg][true].OfType<TextElement>());

                    mLines[filter][bcg][true].ForEach(e => Engine.Render(e, new LineStripRenderOptions(
                        lineStyle.ForegroundColor)));
                }

                mLines[filter][bcg][false].ForEach(e => Engine.Render(e, new LineStripRenderOptions(
                    lineStyle.ForegroundColor)));

                // Symbols that share a style and size go to the engine in one call with all their
                // locations. For example, five waypoints of one style and size make one
                // RenderSymbol call.
                foreach (var s in symbols.GroupBy(s => new { s.Style, s.Size }))
                {
                    Engine.RenderSymbol(GetSymbol(s.Key.Style), [.. s.Select(s => s.Location)], ZIndex,
                        FontType.EramGeomapSymbols, symb.ForegroundColor, fontSize: s.Key.Size);
                }

                foreach (var t in text)
                {
                    // Each text line becomes a fragment; opaque text gets the situation display
                    // background colour behind it, other text gets the default.
                    var textFragments = t.Lines.Select(l => new TextFragment(l, textStyle.ForegroundColor, t.Opaque ? mStyles.SituationDisplayBackground.BackgroundColor : default, underlined: t.Underline)).ToList();
                    var pt = Engine.GeoPointToPoint(t.Location);
                    // YOffset is negated, so it counts in the opposite direction to the point's y
                    // axis, while XOffset is added as given.
                    pt.Offset(t.XOffset, -t.YOffset);

                    Engine.RenderText(new TextBlock(textFragments, TEXT_LINE_SPACING), pt, ZIndex, FontType.EramText, t.Size);
                }
            }
        }
    }

    private List<int> GetOrderedBcgs()
    {
        // BCGs 1 to 40 are sorted by the value the settings hold for each; OrderBy is stable, so
        // ties keep numeric order.
        return [.. Enumerable.Range(1, 40).OrderBy(b => DisplaySettings.Bcgs[b.ToBcg()])];
    }

    private async Task UpdateCache()
    {
        // The lock makes loads run one at a time, so a second map change cannot clear the tables
        // while an earlier load is still filling them.
        using (await mUpdateCacheLock.LockAsync())
        {
            // A load queued behind the lock after Dispose does nothing.
            if (mIsDisposed)
            {
                return;
            }

            mNeedsCacheUpdate = true;
            try
            {
                await UpdateCacheInternal();
            }
            catch (Exception ex)
            {
                // A map that fails part way keeps what was read before the failure, and Render
                // draws again.
                Log.Error(ex, "Error loading geo map {GeoMap}", DisplaySettings.ActiveGeoMap);
                mLoadingGeoMap = false;
            }
        }
    }

    private async Task UpdateCacheInternal()
    {
        mLoadingGeoMap = true;

        // A missing or unknown active map name is replaced by the first configured map, or by null
        // when the facility has none.
        if (DisplaySettings.ActiveGeoMap == null || !mDisplayContext.Facility.EramConfiguration.GeoMaps.Exists(m => m.Name == DisplaySettings.ActiveGeoMap))
        {
            DisplaySettings.ActiveGeoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.FirstOrDefault()?.Name;
        }

        // Frees the current strips in the engine before mLines is cleared; on the first load
        // mLines is empty and this is skipped.
        DeconstructLines();

        await Task.Run(async () =>
        {
            mLineSpecs.Clear();

            mLines.Clear();
            mElements.Clear();

            var lineElements = new Dictionary<int, Dictionary<int, List<LineElement>>>();

            for (int filter = 0; filter <= 40; filter++)
            {
                mLines.Add(filter, []);
                mElements.Add(filter, []);
                lineElements.Add(filter, []);

                for (int bcg = 1; bcg <= 40; bcg++)
                {
                    mLines[filter].Add(bcg, []);
                    mLines[filter][bcg].Add(false, []);
                    mLines[filter][bcg].Add(true, []);

                    mElements[filter].Add(bcg, []);
                    mElements[filter][bcg].Add(false, []);
                    mElements[filter][bcg].Add(true, []);

                    lineElements[filter].Add(bcg, []);
                }
            }

            var geoMap = mDisplayContext.Facility.EramConfiguration.GeoMaps.Find(m => m.Name == DisplaySettings.ActiveGeoMap);

            if (geoMap != null)
            {
                // An element whose filter or BCG falls outside 0 to 40 or 1 to 40 makes the
                // indexer throw, which ends the load in UpdateCache's catch.
                foreach (var element in await mGeoMapLoader.Load(mDisplayContext.Artcc, geoMap))
                {
                    foreach (var filter in element.Filters)
                    {
                        if (element is LineElement le)
                        {
                            // Lines with fewer than two points are dropped here, so no LineSpec
                            // holds a group containing them.
                            if (le.Points.Count < 2)
                            {
                                Log.Warning("Skipping line with less than 2 points in filter {Filter} BCG {Bcg}", filter, le.Bcg);
                            }
                            else
                            {
                                lineElements[filter][le.Bcg].Add(le);
                            }
                        }
                        else
                        {
                            // Symbols and text go straight into mElements; only lines wait to be
                            // built into strips at render time.
                            mElements[filter][element.Bcg][element.TdmOnly].Add(element);
                        }
                    }
                }

                // Iterate in reverse to draw lines in correct order
                for (var filter = 40; filter >= 0; filter--)
                {
                    for (var bcg = 40; bcg >= 1; bcg--)
                    {
                        if (lineElements[filter][bcg].Count > 0)
                        {
                            GenerateLineSpec(lineElements[filter][bcg], filter, bcg);
                        }
                    }
                }

            }
        });

        mLoadingGeoMap = false;

    }

    private void UpdateRenderCache()
    {
        // After disposal, pending specs are dropped instead of creating engine strips that nothing
        // would free.
        if (mIsDisposed)
        {
            mLineSpecs.Clear();
            return;
        }

        foreach (var lineSpec in mLineSpecs)
        {
            try
            {
                var lineStrip = Engine.ConstructMultiLineStrip(lineSpec.Points, lineSpec.ZIndex, lineSpec.Thickness, lineSpec.Style);

                // A failed construction skips only that one group; the other specs are still
                // built.
                mLines[lineSpec.Filter][lineSpec.Bcg][lineSpec.TdmOnly].Add(lineStrip);

            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Skipping GeoMap element group Filter: {Filter} BCG: {BCG} due to construction exception.", lineSpec.Filter, lineSpec.Bcg);
            }
        }

        mLineSpecs.Clear();
    }

    private static int GetSymbol(SymbolStyle symbolStyle)
    {
        // OtherWaypoints (a small plus) maps to engine symbol 15. Every other style passes its
        // enum value straight through.
        if (symbolStyle == SymbolStyle.OtherWaypoints)
        {
            return 15;
        }

        return (int)symbolStyle;
    }

    private void GenerateLineSpec(List<LineElement> lineElements, int filter, int bcg)
    {
        // Makes one spec per distinct thickness, style and TDM flag in this filter and BCG. For
        // example, two thin solid lines and one thick line give two specs and later two multi-line
        // strips.
        foreach (var lineElement in lineElements
            .GroupBy(e => new { e.Thickness, e.Style, e.TdmOnly }))
        {
            var thickness = lineElement.Key.Thickness;

            var style = lineElement.Key.Style;

            var tdmOnly = lineElement.Key.TdmOnly;

            mLineSpecs.Add(new LineSpec(filter, bcg, tdmOnly, [.. lineElement.Select(l => l.Points)], ZIndex, thickness, style));
        }
    }

    private void DeconstructLines()
    {
        if (mLines.Count == 0)
        {
            return;
        }

        for (var filter = 40; filter >= 0; filter--)
        {
            for (var bcg = 40; bcg >= 1; bcg--)
            {
                mLines[filter][bcg][false].ForEach(Engine.Deconstruct);
                mLines[filter][bcg][true].ForEach(Engine.Deconstruct);
            }
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Unregistering stops further ActiveGeoMapChanged events from starting loads on a
            // disposed view.
            EventBus.Unregister(this);

            DeconstructLines();
        }

        // Set even when disposing is false, so a second Dispose call does nothing.
        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
