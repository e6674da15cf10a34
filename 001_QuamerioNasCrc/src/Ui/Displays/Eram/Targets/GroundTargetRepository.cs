/*
 * Keeps the ARTCC's ground targets in memory, keyed by aircraft ID. The table is fed by an entity
 * subscription opened each time a client session starts, and it is emptied on disconnect. The same
 * table answers event-bus requests for known aircraft IDs and for target context, and it backs Get
 * and GetAll. Dispose unregisters from the event bus and cancels the subscription.
 */
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// ERAM implementation of <see cref="IGroundTargetRepository"/>.
/// </summary>
public class GroundTargetRepository : IGroundTargetRepository, IDisposable
{
    private bool mIsDisposed;
    private EntitySubscription? mSubscription;

    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly EramDisplayContext mDisplayContext;

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private readonly Dictionary<string, GroundTarget> mTargets = [];

    /// <summary>
    /// Creates a new instance of <see cref="GroundTargetRepository"/>.
    /// </summary>
    /// <param name="sessionManager"></param>
    /// <param name="entitySubscriptionManager"></param>
    /// <param name="displayContext"></param>
    public GroundTargetRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager, EramDisplayContext displayContext)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mDisplayContext = displayContext;
        // Registration lets the event bus deliver the HandleEvent overloads below; Dispose undoes
        // it.
        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted evt)
    {
        // The first callback passes false and the second true as the non-critical flag. The
        // previous subscription, null at first, is passed as replaceOrReuse, and mSubscription
        // changes only after the await completes.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities(
            Topic.GroundTargets(mSessionManager.CurrentSession.Artcc.Id),
            (GroundTargetDto target) => ReceiveTarget(target, false),
            (GroundTargetDto target) => ReceiveTarget(target, true),
            DeleteTarget,
            replaceOrReuse: mSubscription);
    }

    public void HandleEvent(Disconnected evt)
    {
        // Only the cached targets are dropped; the subscription stays in mSubscription for the
        // next session start.
        mTargets.Clear();
    }

    public void HandleEvent(KnownAircraftIdsRequested evt)
    {
        foreach (string aircraftId in mTargets.Keys)
        {
            evt.AircraftIds.Add(aircraftId);
        }
    }

    public void HandleEvent(TargetContextRequested evt)
    {
        // Only the primary display's repository answers, so secondary displays leave the request
        // untouched.
        if (!mDisplayContext.Settings.IsPrimary)
        {
            return;
        }

        GroundTarget? target = mTargets.GetValueOrDefault(evt.AircraftId);
        if (target is null)
        {
            return;
        }

        // A context set by another handler keeps its values and only gains a missing ground track;
        // otherwise a new one carries ID, location and track, with the last three values left
        // null.
        if (evt.Context is not null)
        {
            if (evt.Context.TrueGroundTrack is null && target.TrueGroundTrack is not null)
            {
                evt.Context = evt.Context with { TrueGroundTrack = target.TrueGroundTrack.Value };
            }
        }
        else
        {
            evt.Context = new(
                target.AircraftId,
                target.Location,
                target.TrueGroundTrack,
                null,
                null,
                null);
        }
    }

    private void ReceiveTarget(GroundTargetDto dto, bool isNonCriticalUpdate)
    {
        GroundTarget? target = mTargets.GetValueOrDefault(dto.AircraftId);
        if (target is not null)
        {
            target.Update(dto);
        }
        else
        {
            // An unknown aircraft is added only from a non-flagged update; a flagged update for it
            // is ignored until a non-flagged one arrives. Leader direction and length are read
            // from the display settings only at creation.
            if (!isNonCriticalUpdate)
            {
                target = new GroundTarget(
                    dto,
                    DisplaySettings.GroundTargetLeaderDirection,
                    DisplaySettings.GroundTargetLeaderLength);
                mTargets.Add(target.AircraftId, target);
            }
        }
    }

    private void DeleteTarget(string aircraftId)
    {
        mTargets.Remove(aircraftId);
    }

    /// <inheritdoc />
    public IReadOnlyCollection<GroundTarget> GetAll()
    {
        // ToArray hands back a copy, so callers can enumerate it while subscription callbacks
        // change the dictionary.
        return mTargets.Values.ToArray();
    }

    /// <inheritdoc />
    public GroundTarget? Get(string aircraftId)
    {
        return mTargets.GetValueOrDefault(aircraftId);
    }

    protected virtual void Dispose(bool disposing)
    {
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
