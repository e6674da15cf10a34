/*
 * Holds the latest ERAM radar targets in a dictionary keyed by aircraft ID. Targets are created
 * and updated through an entity subscription opened when a client session starts, and the
 * dictionary is cleared on disconnect. Besides the GetAll and Get lookups, it answers event-bus
 * requests for known aircraft IDs. On the primary display only, it also answers requests for a
 * target's context, converting the stored altitude from hundreds of feet to feet. Dispose
 * unregisters and cancels the subscription.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// ERAM implementation of <see cref="IRadarTargetRepository"/>.
/// </summary>
public class RadarTargetRepository : IRadarTargetRepository, IDisposable
{
    private bool mIsDisposed;
    private EntitySubscription? mSubscription;

    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly EramDisplayContext mDisplayContext;

    private readonly Dictionary<string, EramTarget> mTargets = [];

    /// <summary>
    /// Creates a new instance of <see cref="RadarTargetRepository"/>.
    /// </summary>
    /// <param name="sessionManager"></param>
    /// <param name="entitySubscriptionManager"></param>
    /// <param name="displayContext"></param>
    public RadarTargetRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager, EramDisplayContext displayContext)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mDisplayContext = displayContext;
        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted evt)
    {
        // The topic is keyed by the session's facility ID. The false and true flags mark the two
        // update callbacks, and the previous subscription is passed back as replaceOrReuse.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities(
            Topic.EramTargets(mSessionManager.CurrentSession.Artcc.Facility.Id),
            (EramTargetDto target) => ReceiveTarget(target, false),
            (EramTargetDto target) => ReceiveTarget(target, true),
            DeleteTarget,
            replaceOrReuse: mSubscription);
    }

    public void HandleEvent(Disconnected evt)
    {
        mTargets.Clear();
    }

    public void HandleEvent(KnownAircraftIdsRequested evt)
    {
        foreach (string aircraftId in mTargets.Keys)
        {
            // The ground target repository adds its keys to the same list, so the request gathers
            // IDs from both.
            evt.AircraftIds.Add(aircraftId);
        }
    }

    public void HandleEvent(TargetContextRequested evt)
    {
        if (!mDisplayContext.Settings.IsPrimary)
        {
            return;
        }

        EramTarget? target = Get(evt.AircraftId);
        if (target is null)
        {
            return;
        }

        // An existing context keeps its values; only a missing track or altitude is filled.
        // Altitude goes from hundreds of feet to feet, so 350 becomes 35000.
        if (evt.Context is not null)
        {
            if (evt.Context.TrueGroundTrack is null && target.GroundTrack is not null)
            {
                evt.Context = evt.Context with { TrueGroundTrack = target.GroundTrack.Value };
            }

            if (evt.Context.Altitude is null && target.AdjustedAltitude is not null)
            {
                evt.Context = evt.Context with { Altitude = target.AdjustedAltitude.Value * 100 };
            }
        }
        else
        {
            // A null AdjustedAltitude stays null after the multiplication, so the context altitude
            // is null too.
            evt.Context = new(
                target.AircraftId,
                target.Location,
                target.GroundTrack,
                target.AdjustedAltitude * 100,
                null,
                null);
        }
    }

    private void ReceiveTarget(EramTargetDto dto, bool isNonCriticalUpdate)
    {
        if (mTargets.TryGetValue(dto.AircraftId, out EramTarget? target))
        {
            target.Update(dto);
        }
        else
        {
            // A new target is created only from a non-flagged update; a flagged one for an unknown
            // aircraft is dropped.
            if (!isNonCriticalUpdate)
            {
                mTargets[dto.AircraftId] = new EramTarget(dto);
            }
        }
    }

    private void DeleteTarget(string aircraftId)
    {
        mTargets.Remove(aircraftId);
    }

    /// <inheritdoc />
    public IEnumerable<EramTarget> GetAll() => mTargets.Values;

    /// <inheritdoc />
    public EramTarget? Get(string aircraftId) => mTargets.GetValueOrDefault(aircraftId);

    protected virtual void Dispose(bool disposing)
    {
        // Only the first call does work; with disposing false it just sets the flag.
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
