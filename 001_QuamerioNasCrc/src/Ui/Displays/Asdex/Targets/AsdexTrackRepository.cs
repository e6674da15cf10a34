/*
 * Keeps the airport's tracks in a list fed by an entity subscription started when the display
 * loads, updating an existing track by id or adding a new one. After each update of a displayed
 * track it works out, per window of the current pref set, which data block traits apply, so the
 * renderer can read them from the track. It clears on disconnect, and Dispose unregisters, cancels
 * the subscription and clears the list, only on its first call.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

/// <summary>
/// The tracks of the display's airport from the server's track feed. Each shown track takes the
/// data block traits of the first trait area of a window it lies in.
/// </summary>
public class AsdexTrackRepository : IAsdexTrackRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly List<AsdexTrack> mTracks = [];
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    public AsdexTrackRepository(AsdexDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded _)
    {
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<AsdexTrackDto>(
            Topic.AsdexTracks(mDisplayContext.Facility.Id), ReceiveTrack, ReceiveTrack, DeleteTrack, mSubscription);
    }

    public void HandleEvent(Disconnected _) => mTracks.Clear();

    private void ReceiveTrack(AsdexTrackDto dto)
    {
        // Tracks are keyed by Id, unlike targets, which are keyed by aircraft id.
        var track = GetById(dto.Id);
        if (track == null)
        {
            track = new AsdexTrack(dto);
            mTracks.Add(track);
        }
        else
        {
            track.Update(dto);
        }

        // Tracks whose status isn't displayed are still stored, but their traits are left as they
        // were.
        if (!dto.Status.IsDisplayed())
        {
            return;
        }

        foreach (var window in mDisplayContext.Settings.CurrentPrefSet.Windows)
        {
            // Per window, the first trait area containing the track wins; outside every area the
            // traits become null.
            var traits = window.DataBlockTraitAreas.FirstOrDefault(a => a.Area.Contains(track.Location))?.Traits;
            // Compared by reference, so only a move into another area or out of one counts.
            // SetDbTraits also drops the window's show/hide override, so calling it on every
            // update would wipe a user's choice each time.
            if (track.GetDbTraits(window.Id) != traits)
            {
                track.SetDbTraits(window.Id, traits);
            }
        }
    }

    private void DeleteTrack(string id) => mTracks.RemoveAll(t => t.Id == id);

    public IEnumerable<AsdexTrack> GetAll() => mTracks;

    public AsdexTrack? GetById(string id) => mTracks.Find(t => t.Id == id);

    /// <summary>
    /// Only a track whose status is correlated with a target matches; if several do, the first in
    /// list order wins.
    /// </summary>
    public AsdexTrack? GetByCorrelatedAircraftId(string aircraftId) =>
        mTracks.Find(t => t.AircraftId == aircraftId && t.Status.IsCorrelatedWithTarget());

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }

            // Clearing here also drops every track's per-window overrides along with the tracks.
            mTracks.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
