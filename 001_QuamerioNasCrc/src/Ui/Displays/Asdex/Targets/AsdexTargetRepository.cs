/*
 * Keeps the airport's surface targets in a list fed by an entity subscription that starts when the
 * display loads. Added and updated DTOs both go to ReceiveTarget, which updates the target with
 * the same aircraft id or adds a new one, and deletes remove by aircraft id. Registered on the
 * display's event scope, it clears on disconnect and adds its aircraft ids to
 * KnownAircraftIdsRequested. Dispose unregisters, cancels the subscription and clears the list,
 * only on its first call.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

/// <summary>
/// The surface targets of the display's airport, kept from the server's target feed.
/// </summary>
public class AsdexTargetRepository : IAsdexTargetRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly List<AsdexTarget> mTargets = [];
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    public AsdexTargetRepository(AsdexDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded _)
    {
        // The topic is for this display's facility; the current subscription, null on first load,
        // is passed back to the manager along with the three handlers.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<AsdexTargetDto>(
            Topic.AsdexTargets(mDisplayContext.Facility.Id), ReceiveTarget, ReceiveTarget, DeleteTarget, mSubscription);
    }

    /// <summary>
    /// Only the list is cleared; the subscription field is kept for the next DisplayLoaded.
    /// </summary>
    public void HandleEvent(Disconnected _) => mTargets.Clear();

    public void HandleEvent(KnownAircraftIdsRequested evt) => mTargets.ForEach(t => evt.AircraftIds.Add(t.AircraftId));

    private void ReceiveTarget(AsdexTargetDto dto)
    {
        // Aircraft id is the key, so the list holds at most one target per aircraft.
        var target = GetByAircraftId(dto.AircraftId);
        if (target == null)
        {
            mTargets.Add(new AsdexTarget(dto));
        }
        else
        {
            target.Update(dto);
        }
    }

    private void DeleteTarget(string aircraftId) => mTargets.RemoveAll(t => t.AircraftId == aircraftId);

    /// <summary>
    /// Returns the list itself, not a copy.
    /// </summary>
    public IEnumerable<AsdexTarget> GetAll() => mTargets;

    public AsdexTarget? GetByAircraftId(string aircraftId) => mTargets.Find(t => t.AircraftId == aircraftId);

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        // Shared state is only torn down when called from Dispose, not from a finalizer path.
        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }

            mTargets.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
