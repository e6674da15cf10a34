/*
 * Keeps a local list of Saab tracks in step with a server entity subscription and gives each
 * displayed track data-block traits per window. Registering on the display's event scope lets
 * DisplayLoaded open the subscription: full and non-critical updates both go through ReceiveTrack,
 * and deletions go through DeleteTrack. Disconnected empties the list. Lookups read the same list,
 * and Dispose unregisters, cancels any subscription and clears the list.
 */
using System;
using System.Collections.Generic;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

/// <summary>
/// Holds the latest statuses of Saab tracks
/// </summary>
public class SaabSaidTrackRepository : ISaabSaidTrackRepository, IDisposable
{
    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private bool mIsDisposed;

    private EntitySubscription mTracksSubscription;
    private PrefSets.PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    private readonly List<SaabSaidTrack> mTracks = new();

    public SaabSaidTrackRepository(
        SaabSaidDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Receives track updates from the server and updates the local copies
    /// </summary>
    public async void HandleEvent(DisplayLoaded evt)
    {
        // The subscription opens only once the display has loaded, and the handle is kept so
        // Dispose can cancel it. Because the method is async void, it returns to the caller before
        // the handle is set.
        mTracksSubscription = await mEntitySubscriptionManager.SubscribeToEntities<SaabSaidTrackDto>(
            Topic.SaabSaidTracks(mDisplayContext.Facility.Id),
            track => ReceiveTrack(track, false),
            track => ReceiveTrack(track, true),
            DeleteTrack);
    }

    /// <summary>
    /// Clears all targets upon disconnect from server
    /// </summary>
    public void HandleEvent(Disconnected evt)
    {
        mTracks.Clear();
    }

    private void ReceiveTrack(SaabSaidTrackDto dto, bool isNonCriticalUpdate)
    {
        var track = mTracks.Find(t => t.Id == dto.Id);
        if (track == null)
        {
            // A non-critical update for an unknown track is dropped, so only a full update creates
            // a track.
            if (isNonCriticalUpdate)
            {
                return;
            }
            track = new(dto);
            mTracks.Add(track);
        }

        track.Update(dto);

        // Traits are recalculated only for displayed tracks that have a location; other tracks
        // keep the traits they already had.
        if (!dto.Status.IsDisplayed() || track.Location == null)
        {
            return;
        }

        foreach (var window in CurrentPrefSet.Windows)
        {
            var traitAreaCovered = false;
            // The first trait area that contains the track wins, and traits are written only when
            // they differ.
            foreach (var traitArea in window.DataBlockTraitAreas)
            {
                if (traitArea.Area.Contains(track.Location))
                {
                    if (track.GetDbTraits(window.Id) != traitArea.Traits)
                    {
                        track.SetDbTraits(window.Id, traitArea.Traits);
                    }
                    traitAreaCovered = true;
                    break;
                }
            }
            // A track outside every area of a window has its traits for that window reset to null.
            if (!traitAreaCovered && track.GetDbTraits(window.Id) != null)
            {
                track.SetDbTraits(window.Id, null);
            }
        }
    }

    private void DeleteTrack(string trackId)
    {
        mTracks.RemoveAll(t => t.Id == trackId);
    }

    public IEnumerable<SaabSaidTrack> GetAll()
    {
        return mTracks;
    }

    public SaabSaidTrack? GetById(string id)
    {
        return mTracks.Find(t => t.Id == id);
    }

    public SaabSaidTrack GetByCorrelatedAircraftId(string aircraftId)
    {
        // Only tracks whose status marks them as correlated can match; the result is null when
        // none do.
        return mTracks.Find(t => t.Status.IsCorrelatedWithTarget() && t.AircraftId == aircraftId);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!mIsDisposed)
        {
            if (disposing)
            {
                EventBus.Unregister(this);

                if (mTracksSubscription != null)
                {
                    mEntitySubscriptionManager.CancelEntitySubscription(mTracksSubscription);
                }

                mTracks.Clear();
            }

            mIsDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
