/*
 * Builds scope markers from the display settings and draws them at annotation precedence. Each
 * visible marker id is resolved first as a fix, then as an airport, into a waypoint marker, and
 * each visible runway centreline becomes a line ending at its threshold. RegenerateMarkers
 * rebuilds the cached list from scratch in Initialize and on each ScopeMarkersUpdated event, and
 * Render only draws that cache.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Eram.ScopeMarkers;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

public class ViewScopeMarkers : IView, IDisposable
{
    /// <summary>
    /// Cache rebuilt wholesale by RegenerateMarkers; Render never changes it.
    /// </summary>
    private readonly List<IScopeMarker> mMarkers = [];
    private bool mIsDisposed;

    private readonly EramDisplayContext mDisplayContext;
    private readonly INavDataRepository mNavDataRepository;
    private readonly IScopeMarkerFactory mScopeMarkerFactory;
    
    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    double ZIndex => DisplayPrecedenceManager.DisplayPrecedence.Annotations.GetZIndex(DisplaySettings);

    public ViewScopeMarkers(EramDisplayContext displayContext, INavDataRepository navDataRepository, IScopeMarkerFactory scopeMarkerFactory)
    {
        mDisplayContext = displayContext;
        mNavDataRepository = navDataRepository;
        mScopeMarkerFactory = scopeMarkerFactory;
        
        // Registered in the constructor, so an update event can rebuild the list even before
        // Initialize; Dispose unregisters.
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public void HandleEvent(ScopeMarkersUpdated a)
    {
        RegenerateMarkers();
    }

    public Task Initialize()
    {
        RegenerateMarkers();
        return Task.CompletedTask;
    }

    private void RegenerateMarkers()
    {
        // Clearing first makes ids removed from the settings disappear; a duplicated id yields
        // duplicate markers.
        mMarkers.Clear();

        foreach (var markerId in DisplaySettings.VisibleMarkers)
        {

            GeoPoint location = null;
            // Default kept for airports; a fix overrides it by id length.
            var symbolStyle = SymbolStyle.Airport;

            // The display centre is passed along with the id when looking up the fix.
            var fix = mNavDataRepository.GetClosestMatchingFix(markerId, DisplaySettings.Center);
            if (fix is not null)
            {
                location = fix.Location;
                // The symbol depends only on id length: 2 characters give a LOB square, 5 give a
                // user-defined (fix) symbol, and any other length gives a VOR symbol.
                symbolStyle = fix.Id.Length switch
                {
                    2 => SymbolStyle.Ndb,
                    5 => SymbolStyle.OtherWaypoints,
                    _ => SymbolStyle.Vor
                };
            }
            else
            {
                var airport = mNavDataRepository.GetAirport(markerId);

                // Airport markers keep SymbolStyle.Airport; an id that matches neither a fix nor an
                // airport is skipped.
                location = airport?.Location;
            }

            // Ids that match neither a fix nor an airport produce no marker.
            if (location is not null)
            {
                mMarkers.Add(mScopeMarkerFactory.CreateScopeMarkerWaypoint(markerId, location, symbolStyle, mDisplayContext));
            }
        }

        foreach (var ci in DisplaySettings.VisibleCenterlines)
        {
            // A centreline is skipped when its airport or runway id is not found.
            var airport = mNavDataRepository.GetAirport(ci.AirportId);
            if (airport is not null)
            {
                var runway = airport.Runways.Find(r => r.Id == ci.RunwayId);
                if (runway is not null)
                {
                    var threshold = runway.StartLocation;

                    // Longitude scaling at the threshold is used when projecting the line's far
                    // end.
                    double longScalingFactor = GeoCalc.LongitudeScalingFactor(threshold);

                    var reciprocalHeading = NavCalc.ReciprocalHeading(runway.TrueHeading);
                    // The line starts 20 nautical miles out along the reciprocal heading. For
                    // example, a runway with true heading 90 gives 270, so the line runs from 20
                    // nm west of the threshold to the threshold.
                    var lineOrigin = threshold.AddVector(GeoCalc.NauticalMilesToDegrees(20), reciprocalHeading, longScalingFactor);
                    mMarkers.Add(mScopeMarkerFactory.CreateScopeMarkerCenterline(lineOrigin, threshold, mDisplayContext));
                }
            }
        }
    }

    public void Render()
    {
        foreach (var m in mMarkers)
        {
            // Every marker receives the same annotation z-index, read at render time.
            m.Render(ZIndex);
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
            // Only unregisters from the bus; the cached markers are left as they are.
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
