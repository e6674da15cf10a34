/*
 * Keeps a local copy of the ARTCC's short-term conflicts, keyed by conflict id and fed by an
 * entity subscription on the current facility's conflict topic. The subscription starts in the
 * constructor if a session is already running, and otherwise on ClientSessionStarted. Server
 * updates overwrite their id's entry, deletes remove it, and Disconnected empties the map. Queries
 * scan every stored conflict. Dispose unregisters from the event bus and cancels the subscription,
 * and does nothing on a second call.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.ShortTermConflicts;

/// <summary>
/// The short-term conflicts of the ARTCC, each a pair of aircraft, as the server reports them.
/// </summary>
public class ShortTermConflictRepository : IShortTermConflictRepository, IDisposable
{
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    /// <summary>
    /// Keyed by conflict id, so a repeated update for one conflict replaces its entry instead of
    /// adding another.
    /// </summary>
    private readonly Dictionary<string, EramShortTermConflictDto> mConflicts = [];
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    public ShortTermConflictRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this);

        // Made with the first reduced data block, after the session started: subscribe at once.
        if (sessionManager.IsSessionStarted)
        {
            Subscribe();
        }
    }

    public void HandleEvent(ClientSessionStarted _) => Subscribe();

    /// <summary>
    /// async void, so callers do not wait: mSubscription is only set once the await completes.
    /// </summary>
    private async void Subscribe()
    {
        // The previous subscription, if any, is passed back as replaceOrReuse when a later session
        // starts.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramShortTermConflictDto>(
            new Topic(TopicCategory.EramShortTermConflicts, mSessionManager.CurrentSession.Artcc.Facility.Id),
            conflict => mConflicts[conflict.Id] = conflict,
            deleteAction: id => mConflicts.Remove(id),
            replaceOrReuse: mSubscription);
    }

    /// <summary>
    /// Only the map is cleared; the subscription object is kept.
    /// </summary>
    public void HandleEvent(Disconnected _) => mConflicts.Clear();

    public bool IsInConflict(string aircraftId) => mConflicts.Values.Any(c => c.Involves(aircraftId));

    /// <summary>
    /// Takes the other member of each pair. Distinct means two conflicts both pairing N1 with N2
    /// return N2 once. The result is an empty list when none apply.
    /// </summary>
    public IReadOnlyCollection<string> GetConflictPeers(string aircraftId) =>
        mConflicts.Values.Where(c => c.Involves(aircraftId))
            .Select(c => c.AircraftIdA == aircraftId ? c.AircraftIdB : c.AircraftIdA)
            .Distinct()
            .ToList();

    public void Dispose()
    {
        if (mIsDisposed)
            return;

        EventBus.Unregister(this);
        if (mSubscription != null)
            mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);

        mIsDisposed = true;
        GC.SuppressFinalize(this);
    }
}
