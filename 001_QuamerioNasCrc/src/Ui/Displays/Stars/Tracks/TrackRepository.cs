/*
 * Keeps the display's STARS tracks in a dictionary keyed by track Id and answers event-bus
 * requests for known aircraft ids and target context within the display's event scope. Lookups by
 * aircraft id scan all values, since the key is the track Id. Dispose unregisters from the event
 * bus.
 */
using System.Collections.Immutable;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

/// <summary>
/// Maintains list of STARS tracks
/// </summary>
public class TrackRepository : ITrackRepository
{
    private bool mIsDisposed;

    private readonly StarsDisplayContext mDisplayContext;
    private readonly Dictionary<string, Track> mTracks = new();

    /// <summary>
    /// Constructor
    /// </summary>
    public TrackRepository(StarsDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        // The registration lasts until Dispose unregisters it.
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <inheritdoc />
    public void HandleEvent(KnownAircraftIdsRequested evt)
    {
        // Each track adds its aircraft id, so ids shared by several tracks appear more than once.
        foreach (var track in mTracks.Values) {
            evt.AircraftIds.Add(track.AircraftId);
        }
    }

    /// <inheritdoc />
    public void HandleEvent(TargetContextRequested evt)
    {
        // When several correlated tracks share the id, each one after the first sees the context
        // left by the one before.
        foreach (var track in mTracks.Values.Where(t => t.IsCorrelated && t.AircraftId == evt.AircraftId)) {
            // A track with no owner counts as not ours, and only our own tracks contribute an
            // assigned altitude.
            var isOurTrack = track.Owner?.Matches(mDisplayContext.OurSector) ?? false;
            var assignedAltitude = isOurTrack ? track.AssignedAltitude : null;

            // ensure we have our best estimate of the ground track
            if (evt.Context is not null) {
                // An existing context keeps the values it already has; only a missing ground track
                // or altitude is filled in.
                if (!evt.Context.TrueGroundTrack.HasValue) {
                    if (track.GroundTrack.HasValue) {
                        evt.Context = evt.Context with { TrueGroundTrack = track.GroundTrack.Value };
                    }
                }
                // same for altitude
                if (!evt.Context.Altitude.HasValue) {
                    if (track.AdjustedAltitude.HasValue) {
                        // Altitudes are multiplied by 100, so an adjusted altitude of 35 becomes
                        // 3500.
                        evt.Context = evt.Context with { Altitude = track.AdjustedAltitude.Value * 100 };
                    }
                }
                if (isOurTrack) {
                    // For our track, TemporaryAltitude is always overwritten, and it becomes null
                    // when no altitude is assigned.
                    evt.Context = evt.Context with { TemporaryAltitude = assignedAltitude * 100 };
                }
            }
            else {
                // With no context yet, one is built from this track; null altitudes stay null
                // through the multiplication.
                evt.Context = new TargetContext(track.AircraftId, track.Location, track.GroundTrack,
                    track.AdjustedAltitude * 100, assignedAltitude * 100, null);
            }
        }
    }

    /// <inheritdoc />
    public bool Exists(string aircraftId) => mTracks.Values.Any(t => t.AircraftId == aircraftId);

    /// <inheritdoc />
    public Track? Get(string id) => mTracks.GetValueOrDefault(id);

    /// <inheritdoc />
    public Track? GetAssociated(string aircraftId)
        => mTracks.Values.SingleOrDefault(t =>
            t.IsAssociated && t.AircraftId == aircraftId);

    /// <inheritdoc />
    public IReadOnlyCollection<Track> GetAll() => [.. mTracks.Values];

    /// <inheritdoc />
    public IReadOnlyCollection<Track> FindByAircraftId(string aircraftId)
    {
        var result = new List<Track>();
        result.AddRange(mTracks.Values.Where(t => t.AircraftId == aircraftId));

        return result;
    }

    /// <inheritdoc />
    public void Add(Track track)
    {
        // Dictionary.Add throws if a track with the same Id is already present.
        mTracks.Add(track.Id, track);
    }

    /// <inheritdoc />
    public void Delete(string id)
    {
        // Removing an unknown id is a no-op.
        mTracks.Remove(id);
    }

    /// <inheritdoc />
    public void Clear()
    {
        mTracks.Clear();
    }

    protected virtual void Dispose(bool disposing)
    {
        // The guard lets Dispose be called more than once without unregistering twice.
        if (mIsDisposed) {
            return;
        }

        if (disposing) {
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
