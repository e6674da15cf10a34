/*
 * Keeps a list of scope markers for the names in the display settings' VisibleMarkers, resolved
 * through nav data, and draws them. The list is rebuilt from scratch in Initialize and whenever a
 * ScopeMarkersUpdated event arrives. The element receives those events through the event bus
 * registration made in the constructor, and Dispose removes that registration. Render only walks
 * the prebuilt list.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Stars.ScopeMarkers;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Manages and renders scope markers for the display.
/// </summary>
public class DisplayElementScopeMarkers : IDisplayElement, IDisposable
{
    private readonly StarsDisplayContext mDisplayContext;
    private readonly INavDataRepository mNavDataRepository;
    private readonly IScopeMarkerFactory mScopeMarkerFactory;

    private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;

    private readonly double mZCoord = -StarsDisplay.Z_DEPTH_VIDEO_MAPS;
    private readonly List<IScopeMarker> mMarkers = [];

    private bool mIsDisposed;

    /// <param name="displayContext">The display context.</param>
    /// <param name="navDataRepository">The navdata repository to use for lookups.</param>
    /// <param name="scopeMarkerFactory">The scope marker factory to use.</param>
    public DisplayElementScopeMarkers(StarsDisplayContext displayContext, INavDataRepository navDataRepository, IScopeMarkerFactory scopeMarkerFactory)
    {
        mDisplayContext = displayContext;
        mNavDataRepository = navDataRepository;
        mScopeMarkerFactory = scopeMarkerFactory;
        // This registration is paired with EventBus.Unregister in Dispose.
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public Task Initialize()
    {
        RegenerateMarkers();

        return Task.CompletedTask;
    }

    public void HandleEvent(ScopeMarkersUpdated e)
    {
        RegenerateMarkers();
    }

    private void RegenerateMarkers()
    {
        // Clearing first means a name that no longer resolves, or was removed from the settings,
        // drops out of the list.
        mMarkers.Clear();

        foreach (var name in DisplaySettings.VisibleMarkers)
        {
            Quamerio.Nas.Common.GeoPoint? location = null;
            var symbol = SymbolStyle.Airport;

            // Fixes are looked up before airports, choosing the matching fix closest to the
            // display center.
            var fix = mNavDataRepository.GetClosestMatchingFix(name, DisplaySettings.Center);
            if (fix is not null)
            {
                location = fix.Location;
                // The symbol follows the fix ID length: 2 characters gives NDB, 5 gives other
                // waypoints, and any other length gives VOR. Names that resolve only as airports
                // keep the Airport symbol.
                symbol = fix.Id.Length switch
                {
                    2 => SymbolStyle.Ndb,
                    5 => SymbolStyle.OtherWaypoints,
                    _ => SymbolStyle.Vor
                };
            }
            else
            {
                location = mNavDataRepository.GetAirport(name)?.Location;
            }

            // A name that matches neither a fix nor an airport is skipped without a marker.
            if (location is not null)
            {
                mMarkers.Add(mScopeMarkerFactory.CreateScopeMarkerWaypoint(name, location, symbol, mDisplayContext));
            }
        }
    }

    public void Render()
    {
        foreach (var scopeMarker in mMarkers)
        {
            // Every marker is drawn at the same video-map depth.
            scopeMarker.Render(mZCoord);
        }
    }

    /// <summary>
    /// Only the event bus registration is released, and the flag makes repeated calls do nothing.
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
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
