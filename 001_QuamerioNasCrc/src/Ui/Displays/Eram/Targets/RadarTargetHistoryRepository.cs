/*
 * Mirrors the facility's ERAM target history entries in a dictionary keyed by entry ID. The
 * dictionary is filled by an entity subscription opened on each client session start and emptied
 * on disconnect. GetAll exposes the live values, and Dispose unregisters from the event bus and
 * cancels the subscription.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// ERAM implementation of <see cref="IRadarTargetHistoryRepository"/>.
/// </summary>
public class RadarTargetHistoryRepository : IRadarTargetHistoryRepository, IDisposable
{
    private bool mIsDisposed;
    private EntitySubscription? mSubscription;

    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;

    private readonly Dictionary<string, EramTargetHistoryEntryDto> mEntries = [];

    /// <summary>
    /// Creates a new instance of <see cref="RadarTargetHistoryRepository"/>.
    /// </summary>
    /// <param name="sessionManager"></param>
    /// <param name="entitySubscriptionManager"></param>
    public RadarTargetHistoryRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted evt)
    {
        // The same ReceiveEntry handles both kinds of update, so an unseen ID is added either way;
        // the topic uses the session's facility ID.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramTargetHistoryEntryDto>(
            Topic.EramTargetHistories(mSessionManager.CurrentSession.Artcc.Facility.Id),
            ReceiveEntry,
            ReceiveEntry,
            DeleteEntry,
            replaceOrReuse: mSubscription);
    }

    public void HandleEvent(Disconnected evt)
    {
        // The subscription is kept so it can be passed back when the next session starts.
        mEntries.Clear();
    }

    private void ReceiveEntry(EramTargetHistoryEntryDto dto)
    {
        // The indexer overwrites an entry with the same ID, so a repeated DTO replaces the stored
        // one rather than throwing.
        mEntries[dto.Id] = dto;
    }

    private void DeleteEntry(string id)
    {
        mEntries.Remove(id);
    }

    /// <inheritdoc />
    public IEnumerable<EramTargetHistoryEntryDto> GetAll() => mEntries.Values;

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes a second Dispose call a no-op.
        if (!mIsDisposed)
        {
            if (disposing)
            {
                EventBus.Unregister(this);

                if (mSubscription is not null)
                {
                    mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
                }
            }

            mIsDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
