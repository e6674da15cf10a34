using System.Timers;
using Avalonia.Threading;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Timer = System.Timers.Timer;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

/// <summary>
/// Manages synchronizing targets in a SAAB SAID display.
/// </summary>
public class SaabSaidTargetRepository : ISaabSaidTargetRepository, IDisposable
{
    // On the Saab, the max degree turn is 30, the limit for rotating is 45 knots
    private const double MAX_TURN_DEG = 30;
    /// <summary>
    /// At or below 45 knots, a turn is limited to 30 degrees per step. Above 45 knots, the heading
    /// snaps.
    /// </summary>
    private const int MAX_LIMITED_TURN_KNOTS = 45;

    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;

    private readonly List<SaabSaidTarget> mTargets = [];

    /// <summary>
    /// The timer polls every 100 ms, but a rotation step needs more than one second since the last
    /// one. This gives at most about one step per second, with a redraw requested on every tick.
    /// </summary>
    private readonly Timer mHeadingUpdateTimer = new() { Interval = 100 };

    private bool mIsDisposed;
    private EntitySubscription? mTargetsSubscription;

    public SaabSaidTargetRepository(
        SaabSaidDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mHeadingUpdateTimer.Elapsed += HeadingUpdateTimer_Tick;
        // The timer runs from construction. Until targets arrive, each tick only requests a
        // redraw.
        mHeadingUpdateTimer.Start();

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded a)
    {
        // The second callback handles critical updates and the third handles non-critical ones.
        // Only critical updates may create a target.
        mTargetsSubscription = await mEntitySubscriptionManager
            .SubscribeToEntities<SaabSaidTargetDto>(Topic.SaabSaidTargets(mDisplayContext.Facility.Id),
            track => ReceiveTarget(track, false), track => ReceiveTarget(track, true), DeleteTarget);
    }

    /// <summary>
    /// Handles a disconnected CrcBaseClient event. Clears tracks.
    /// </summary>
    /// <param name="a">The event arguments.</param>
    public void HandleEvent(Disconnected a)
    {
        // Clear tracks on disconnect
        mTargets.Clear();
    }

    /// <summary>
    /// Receives a request for the current aircraft IDs CID dictionary.
    /// </summary>
    /// <param name="evt">The event.</param>
    public void HandleEvent(KnownAircraftIdsRequested evt)
    {
        // Adds to the request's collection without clearing it first, so other handlers' entries
        // are kept.
        IEnumerable<string> aircraftIds = mTargets.Select(t => t.AircraftId);
        foreach (string aircraftId in aircraftIds)
        {
            evt.AircraftIds.Add(aircraftId);
        }
    }

    /// <summary>
    /// Receives a request to further populate the given <see cref="TargetContext"/> if possible.
    /// </summary>
    /// <param name="evt">The event.</param>
    public void HandleEvent(TargetContextRequested evt)
    {
        // This must be done only on the primary display.
        if (!mDisplayContext.Settings.IsPrimary)
        {
            return;
        }

        // Only fields that are still missing get filled. Values already set by other handlers are
        // kept.
        SaabSaidTarget? target = GetByAircraftId(evt.AircraftId);
        if (target == null)
        {
            return;
        }

        if (evt.Context != null)
        {
            if (evt.Context.TrueGroundTrack == null && target.TrueGroundTrack.HasValue)
            {
                // Always prefer to used the radar reported ground track if possible
                evt.Context = evt.Context with { TrueGroundTrack = target.TrueGroundTrack.Value };
            }

            if (evt.Context.AirportId == null)
            {
                // Always prefer to use the airport ID of the display
                evt.Context = evt.Context with { AirportId = mDisplayContext.Facility.Id };
            }
        }
        else
        {
            // Fill the target context with the tracked target's information
            evt.Context = new(
                target.AircraftId,
                target.Location,
                target.TrueGroundTrack,
                null,
                null,
                mDisplayContext.Facility.Id);
        }
    }

    private void HeadingUpdateTimer_Tick(object? sender, EventArgs e)
    {
        // The timer ticks on a pool thread, while updates, deletes and drawing use the targets on
        // the UI thread, so the tick's work moves there too.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => HeadingUpdateTimer_Tick(sender, e));
            return;
        }

        // A target qualifies when its heading differs from the requested one and more than one
        // second has passed since its last rotation. A LastRotateTime never set is old enough.
        DateTime now = DateTime.UtcNow;

        // For targets that needs to be rotated, do it
        mTargets.Where(t => !t.RequestedHeading.DEquals(t.TrueHeading) &&
            (now - t.LastRotateTime).TotalSeconds > 1).ToList().ForEach(RotateTarget);

        // A redraw is requested on every tick, even if nothing rotated.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Performs the rotation towards the requested heading. Called every second.
    /// </summary>
    /// <param name="target">The target to rotate.</param>
    private static void RotateTarget(SaabSaidTarget target)
    {
        // Delta is normalized into (-180, 180] so the turn takes the shorter way. For example,
        // requested 10 and true 350 gives -340, which becomes 20, so the target turns 20 degrees
        // right. A delta of exactly 180 turns right.
        double delta = target.RequestedHeading - target.TrueHeading;
        while (delta <= -180) delta += 360;

        while (delta > 180) delta -= 360;

        // The step is capped at 30 degrees. For example, 0 toward 90 goes to 30, then 60 on the
        // next step, then 90.
        double newHeading = target.TrueHeading + Math.Sign(delta) * Math.Min(Math.Abs(delta), MAX_TURN_DEG);

        // Apply rotation
        target.TrueHeading = NavCalc.NormalizeHeading(newHeading);
        // This timestamp gates the next step for both the timer and ReceiveTarget.
        target.LastRotateTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Receives a <see cref="SaabSaidTarget"/> from the server.
    /// </summary>
    /// <param name="dto">The DTO containing the target data.</param>
    /// <param name="isNonCriticalUpdate">Whether this is a non-critical update.</param>
    private void ReceiveTarget(SaabSaidTargetDto dto, bool isNonCriticalUpdate)
    {
        SaabSaidTarget? target = mTargets.Find(t => t.AircraftId == dto.AircraftId);

        if (target == null)
        {
            // An unknown target is created only from a critical update.
            if (isNonCriticalUpdate)
            {
                // We can't add a target without the track ID, so just ignore it
                // We will get a critical update with the CID
                return;
            }

            target = new SaabSaidTarget(dto);

            // Initialize the heading to the requested heading
            target.TrueHeading = target.RequestedHeading;

            mTargets.Add(target);
        }
        else
        {
            // Update refreshes RequestedHeading; TrueHeading is set below.
            target.Update(dto);

            // For targets faster than 45 kts, do not rotate. Snap it.
            if (dto.GroundSpeed > MAX_LIMITED_TURN_KNOTS)
            {
                // Snapping does not touch LastRotateTime, so a target slowing to 45 knots or less
                // can rotate on the next tick.
                target.TrueHeading = dto.TrueHeading;
            }
            else
            {
                // First, if the time is within rotate range, then perform the rotation
                if ((DateTime.UtcNow - target.LastRotateTime).TotalSeconds > 1)
                {
                    // If a step happened within the last second, the timer takes the next one.
                    RotateTarget(target);
                }
            }
        }
    }

    private void DeleteTarget(string aircraftId)
    {
        // Deleting an unknown aircraft ID does nothing.
        mTargets.RemoveAll(t => t.AircraftId == aircraftId);
    }

    public IEnumerable<SaabSaidTarget> GetAll()
    {
        // This is the live list, changed by subscription callbacks and the disconnect handler.
        return mTargets;
    }

    public SaabSaidTarget? GetByAircraftId(string aircraftId)
    {
        return mTargets.Find(t => t.AircraftId == aircraftId);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mTargetsSubscription is not null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mTargetsSubscription);
            }

            mTargets.Clear();

            // Detach the handler before disposing the timer so no further ticks publish to the
            // display scope.
            mHeadingUpdateTimer.Elapsed -= HeadingUpdateTimer_Tick;
            mHeadingUpdateTimer.Dispose();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
