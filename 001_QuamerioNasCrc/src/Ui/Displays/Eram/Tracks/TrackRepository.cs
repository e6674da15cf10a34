/*
 * Keeps the current tracks keyed by aircraft id, creating or updating them from incoming track
 * data. It also answers target context requests with data from those tracks. The repository
 * registers with the event bus when built and unregisters on Dispose. Requests are answered only
 * on the primary display. There, fields missing from an existing context are filled from the
 * track, and a proposed altitude is added only when the current sector owns the track.
 */
using System;
using System.Collections.Generic;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

public class TrackRepository : ITrackRepository, IDisposable
{
  private bool mIsDisposed;
  private readonly EramDisplayContext mDisplayContext;
  private readonly ISessionManager mSessionManager;
  private readonly Dictionary<string, Track> mTracks = new();

  public TrackRepository(EramDisplayContext displayContext, ISessionManager sessionManager)
  {
    mDisplayContext = displayContext;
    mSessionManager = sessionManager;
    EventBus.Register(this);
  }

  public void HandleEvent(TargetContextRequested evt)
  {
    if (!mDisplayContext.Settings.IsPrimary)
    {
      return;
    }

    var track = Get(evt.AircraftId);
    if (track is null)
    {
      return;
    }

    var session = mSessionManager.CurrentSession;
    // With no ERAM configuration the sector id becomes an empty string, so the ownership match
    // uses that.
    var currentSector =
      new SectorSpec(session.PrimaryFacility.Id, null, session.PrimaryPosition.EramConfiguration?.SectorId ?? "");
    var isTracking = track.Owner.Matches(currentSector);
    // The local interim altitude wins, then the procedure altitude, then the interim altitude. The
    // result is null when this sector is not tracking.
    int? proposedAltitude = isTracking ? track.LocalInterimAltitude ?? track.ProcedureAltitude ?? track.InterimAltitude : null;
    if (evt.Context is not null)
    {
      if (evt.Context.TrueGroundTrack is null)
      {
        if (track.GroundTrack is not null)
        {
          evt.Context = evt.Context with { TrueGroundTrack = track.GroundTrack.Value };
        }
      }

      if (evt.Context.Altitude is null && track.Altitude is not null)
      {
        // Track altitude is scaled by 100, so 350 becomes 35000.
        evt.Context = evt.Context with { Altitude = track.Altitude.Value * 100 };
      }

      if (isTracking)
      {
        // This replaces any temporary altitude already in the context, even with null when no
        // altitude is available.
        evt.Context = evt.Context with { TemporaryAltitude = proposedAltitude * 100 };
      }
    }
    else
    {
      evt.Context = new TargetContext(track.AircraftId, track.Location, track.GroundTrack, track.Altitude * 100,
        proposedAltitude * 100, null);
    }
  }

  public IEnumerable<Track> GetAll() => mTracks.Values;

  public Track? Get(string aircraftId) => mTracks.GetValueOrDefault(aircraftId);

  public void Add(EramTrackDto track)
  {
    // A known aircraft id keeps its Track instance and updates it in place instead of adding a
    // duplicate key.
    if (mTracks.TryGetValue(track.AircraftId, out var existing))
    {
      existing.Update(track);
      return;
    }

    mTracks.Add(track.AircraftId, new(track));
  }

  public void Delete(string aircraftId) => mTracks.Remove(aircraftId);

  public void Clear() => mTracks.Clear();

  protected virtual void Dispose(bool disposing)
  {
    if (mIsDisposed)
    {
      return;
    }

    // Unregistering happens only on the Dispose() path, and the flag makes repeated calls do
    // nothing.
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
