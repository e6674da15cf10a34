/*
 * Draws NEXRAD precipitation areas by keeping one engine polygon per precipitation level, each
 * built from the repository regions of that level. Initialize builds the polygons once. A
 * NexradDataUpdated event only sets a flag, and the next Render rebuilds all three polygons before
 * drawing. The NexradLevels setting controls what is drawn: 0 draws nothing, 1 draws Extreme only,
 * 2 adds Heavy with a checkered shader, and 3 adds Moderate. Dispose unregisters from the event
 * bus and releases the engine polygons.
 */
using System.Linq;
using System.Numerics;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ViewNexrad : IView, IDisposable
{
    /// <summary>
    /// Sent to the checkered shader as the checker width. The offset is reduced modulo twice this
    /// value, which is one full two-square period of the pattern.
    /// </summary>
    private const int HEAVY_CHECKER_WIDTH = 4;

    private readonly EramDisplayContext mDisplayContext;
    private readonly INexradRepository mRepository;
    private readonly IStyleManager mStyles;

    private DisplayEngine Engine => mDisplayContext.Engine;
    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    /// <summary>
    /// This is evaluated each time it is read, so each polygon keeps the z-index that was current
    /// when BuildPolygon constructed it.
    /// </summary>
    private double ZIndex => DisplayPrecedenceManager.DisplayPrecedence.NexradWeather.GetZIndex(DisplaySettings);

    public ViewNexrad(EramDisplayContext displayContext, INexradRepository repository, IStyleManager styleManager)
    {
        mDisplayContext = displayContext;
        mRepository = repository;
        mStyles = styleManager;

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public Task Initialize()
    {
        RefreshData();
        return Task.CompletedTask;
    }

    private readonly Dictionary<PrecipitationLevel, Polygon> mPolygons = new();
    private bool mIsDisposed;
    private bool mNeedsUpdate;

    /// <summary>
    /// The rebuild is deferred to Render. Render returns early when NexradLevels is 0, so an update
    /// stays pending until some level is displayed again.
    /// </summary>
    public void HandleEvent(NexradDataUpdated evt) => mNeedsUpdate = true;

    public void RefreshData()
    {
        BuildPolygon(PrecipitationLevel.Moderate);
        BuildPolygon(PrecipitationLevel.Heavy);
        BuildPolygon(PrecipitationLevel.Extreme);
    }

    /// <summary>
    /// The old polygon is released from the engine before its entry is dropped, so each level holds
    /// at most one constructed polygon. If no regions match the level, the entry stays absent and
    /// Render skips that level.
    /// </summary>
    private void BuildPolygon(PrecipitationLevel level)
    {
        // Remove the existing polygon if it exists
        var existingPolygon = mPolygons.GetValueOrDefault(level);
        if (existingPolygon != null)
        {
            Engine.Deconstruct(existingPolygon);
        }

        mPolygons.Remove(level);

        // create a new polygon
        var regions = mRepository.EramPrecipitationRegions.Where(r => r.Level == level).Select(r => r.Region).ToList();
        if (regions.Count == 0)
        {
            return;
        }

        mPolygons[level] = Engine.ConstructPolygon(regions, ZIndex);
    }

    public void Render()
    {
        if (DisplaySettings.NexradLevels == 0)
        {
            return;
        }

        // Render nexrad items
        if (mNeedsUpdate)
        {
            // The flag is cleared before rebuilding, so one update event causes exactly one
            // rebuild.
            mNeedsUpdate = false;
            RefreshData();
        }

        if (DisplaySettings.NexradLevels == 3)
        {
            var polygon3 = mPolygons.GetValueOrDefault(PrecipitationLevel.Moderate);
            if (polygon3 != null)
            {
                Engine.Render(polygon3, new PolygonRenderOptions(mStyles.NexradLowIntensity.ForegroundColor));
            }
        }

        if (DisplaySettings.NexradLevels >= 2)
        {
            var polygon2 = mPolygons.GetValueOrDefault(PrecipitationLevel.Heavy);
            if (polygon2 != null)
            {
                // Places the projected geographic origin into the checker phase so the pattern
                // follows the map rather than the screen. C# remainder keeps the dividend's sign,
                // so with width 4 the period is 8; an origin at X=21 gives -21 % 8 = -5, and at
                // Y=21 gives 5.
                var offset = (System.Drawing.PointF)Engine.GeoPointToPoint(GeoPoint.Zero);
                Engine.Render(polygon2,
                    new PolygonRenderOptions(mStyles.NexradMediumIntensity.ForegroundColor)
                    {
                        Shader = Shader.Checkered,
                        ShaderUniforms = new Dictionary<ShaderUniform, object>
                        {
                            {ShaderUniform.Offset, new Vector2(-offset.X % (HEAVY_CHECKER_WIDTH * 2), offset.Y % (HEAVY_CHECKER_WIDTH * 2))},
                            {ShaderUniform.CheckerWidth, HEAVY_CHECKER_WIDTH}
                        }
                    });
            }
        }

        if (DisplaySettings.NexradLevels >= 1)
        {
            var polygon1 = mPolygons.GetValueOrDefault(PrecipitationLevel.Extreme);
            if (polygon1 != null)
            {
                Engine.Render(polygon1, new PolygonRenderOptions(mStyles.NexradHighIntensity.ForegroundColor));
            }
        }
    }

    /// <summary>
    /// Standard dispose pattern. The guard makes repeated calls harmless, and engine polygons are
    /// released only on the explicit Dispose path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);

            foreach (var level in mPolygons.Keys)
            {
                Engine.Deconstruct(mPolygons[level]);
            }
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
