/*
 * Keeps an in-memory set of ground targets, keyed by aircraft ID, for one display. The set is
 * filled from an entity subscription that starts when the display signs in; on sign-out the
 * subscription is cancelled and the set cleared. Incoming targets outside the area's surveillance
 * range around the visibility center are dropped or removed. Known targets are updated in place,
 * and new ones are added only from full updates, using the display's current leader direction and
 * length. It also answers event-bus requests by adding its IDs to known-aircraft lists and by
 * supplying or completing target context.
 */
using System;
using System.Collections.Generic;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.GroundTargets;

public class GroundTargetRepository : IGroundTargetRepository, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// ReceiveTarget and DeleteTarget are the only writers, apart from the clear on sign-out.
    /// </summary>
    private readonly Dictionary<string, GroundTarget> mTargets = new();

    private EntitySubscription? mSubscription;

    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly StarsDisplayContext mDisplayContext;

    private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;

    public GroundTargetRepository(
        ISessionManager sessionManager,
        IEntitySubscriptionManager entitySubscriptionManager,
        StarsDisplayContext displayContext)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mDisplayContext = displayContext;
        // Registers with the display's event scope so the HandleEvent overloads are reached;
        // Dispose unregisters.
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Because this is async void, the field is set only after the subscribe call completes, so a
    /// sign-out arriving first may find it still unset.
    /// </summary>
    public async void HandleEvent(DisplaySignedIn evt)
    {
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<GroundTargetDto>(
            Topic.GroundTargets(mSessionManager.CurrentSession.Artcc.Id),
            target => ReceiveTarget(target, false),
            target => ReceiveTarget(target, true),
            DeleteTarget,
            null);
    }

    public async void HandleEvent(DisplaySignedOut evt)
    {
        if (mSubscription != null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }
        mTargets.Clear();
    }

    public void HandleEvent(KnownAircraftIdsRequested evt)
    {
        foreach (string key in mTargets.Keys)
        {
            evt.AircraftIds.Add(key);
        }
    }

    public void HandleEvent(TargetContextRequested evt)
    {
        GroundTarget? target = mTargets.GetValueOrDefault(evt.AircraftId);
        if (target == null)
        {
            return;
        }

        // When another handler has already built a context, only a missing ground track is filled
        // in from this target. Otherwise a new context is built from the target's ID, location and
        // track.
        if (evt.Context != null)
        {
            if (!evt.Context.TrueGroundTrack.HasValue)
            {
                if (target.TrueGroundTrack.HasValue)
                {
                    evt.Context = evt.Context with { TrueGroundTrack = target.TrueGroundTrack.Value };
                }
            }
            return;
        }

        evt.Context = new TargetContext(target.AircraftId, target.Location, target.TrueGroundTrack, null, null, null);
    }

    private void ReceiveTarget(GroundTargetDto dto, bool isNonCriticalUpdate)
    {
        // The range check runs first, so a known target that moves out of range is removed rather
        // than updated.
        if (dto.Location.GreatCircleDistanceTo(mDisplayContext.VisibilityCenter) > mDisplayContext.Area.SurveillanceRange)
        {
            mTargets.Remove(dto.AircraftId);
            return;
        }

        GroundTarget? target = mTargets.GetValueOrDefault(dto.AircraftId);
        if (target != null)
        {
            target.Update(dto);
            return;
        }

        // A non-critical update for an unknown ID is ignored; only a full update can create a
        // target.
        if (isNonCriticalUpdate)
        {
            return;
        }

        target = new GroundTarget(dto, DisplaySettings.GroundTargetLeaderDirection, DisplaySettings.GroundTargetLeaderLength);
        mTargets.Add(target.AircraftId, target);
    }

    private void DeleteTarget(string aircraftId)
    {
        mTargets.Remove(aircraftId);
    }

    ///<inheritdoc/>
    public bool Exists(string aircraftId) => mTargets.ContainsKey(aircraftId);

    ///<inheritdoc/>
    public IReadOnlyCollection<GroundTarget> GetAll() => [.. mTargets.Values];

    ///<inheritdoc/>
    public GroundTarget? Get(string aircraftId) => mTargets.GetValueOrDefault(aircraftId);

    /// <summary>
    /// The subscription is cancelled here without awaiting the returned task.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed) return;

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }
        }

        mIsDisposed = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
