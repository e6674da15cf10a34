/*
 * Keeps the conflict alerts for this display's radar facility in a repository and derives each
 * track's conflict status from them. On sign-in it subscribes to the facility's conflict topic,
 * with Receive handling both adds and updates and Delete handling removals. Sign-out cancels the
 * subscription and empties the repository. Every change re-evaluates the audible alert, and the
 * Track objects for each conflict are looked up when needed and cached on the conflict.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

/// <summary>
/// A track's conflict status from the conflicts it takes part in. The conflicts come from the
/// facility's short-term conflict topic while the display is signed in.
/// </summary>
public class ShortTermConflictManager : IShortTermConflictManager, IDisposable
{
    private readonly IShortTermConflictRepository mRepository;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly IAudibleAlertManager mAudibleAlertManager;
    private readonly ITrackRepository mTrackRepository;
    /// <summary>
    /// Set on sign-in; sign-out and Dispose cancel it when present.
    /// </summary>
    private EntitySubscription? mSubscription;

    public ShortTermConflictManager(IShortTermConflictRepository repository, StarsDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager, IAudibleAlertManager audibleAlertManager,
        ITrackRepository trackRepository)
    {
        mTrackRepository = trackRepository;
        mRepository = repository;
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mAudibleAlertManager = audibleAlertManager;
        EventBus.Register(this, displayContext.EventScope);
    }

    /// <summary>
    /// Receive is passed twice, so adds and updates are handled the same way.
    /// </summary>
    public async void HandleEvent(DisplaySignedIn _) =>
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<StarsShortTermConflictDto>(
            new Topic(TopicCategory.StarsShortTermConflicts, mDisplayContext.RadarFacility.Id), Receive, Receive, Delete);

    public async void HandleEvent(DisplaySignedOut _)
    {
        if (mSubscription is not null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }

        // Clearing the repository leaves no conflicts, and the alert is re-evaluated against that.
        mRepository.Clear();
        mAudibleAlertManager.SoundOrSilenceAlert();
    }

    /// <summary>
    /// A conflict already acknowledged here stays acknowledged when it is updated.
    /// </summary>
    private void Receive(StarsShortTermConflictDto dto)
    {
        // The stored copy is checked before it is replaced. A conflict acknowledged locally stays
        // acknowledged even if the server's update says false. The new object does not carry the
        // cached TrackA or TrackB.
        var wasAcknowledged = mRepository.GetAll().Any(c => c.Id == dto.Id && c.IsAcknowledged);
        mRepository.Add(new ShortTermConflict(dto.Id, dto.TrackIdA, dto.TrackIdB)
        {
            IsAcknowledged = dto.IsAcknowledged || wasAcknowledged
        });
        mAudibleAlertManager.SoundOrSilenceAlert();
    }

    private void Delete(string id)
    {
        mRepository.Delete(id);
        mAudibleAlertManager.SoundOrSilenceAlert();
    }

    public ConflictStatus GetConflictStatus(Track track)
    {
        var conflicts = ConflictsOf(track);
        if (conflicts.Count == 0)
        {
            return ConflictStatus.None;
        }

        // Flags combine: with two conflicts of which one is acknowledged, the status is InConflict
        // only; if both are acknowledged and one involves our track, all three flags are set.
        var status = ConflictStatus.InConflict;
        if (conflicts.All(c => c.IsAcknowledged))
        {
            status |= ConflictStatus.Acknowledged;
        }

        // A track not found in the repository stays null and counts as not ours.
        if (conflicts.Any(c => c.TrackA?.IsOurTrack == true || c.TrackB?.IsOurTrack == true))
        {
            status |= ConflictStatus.InvolvesOwnedTrack;
        }

        return status;
    }

    public bool HasUnacknowledgedConflict(Track track) => ConflictsOf(track).Any(c => !c.IsAcknowledged);

    /// <summary>
    /// Only the local copies are marked; Receive later keeps them acknowledged through
    /// wasAcknowledged.
    /// </summary>
    public void AcknowledgeConflicts(Track track)
    {
        foreach (var conflict in ConflictsOf(track))
        {
            conflict.IsAcknowledged = true;
        }
    }

    private List<ShortTermConflict> ConflictsOf(Track track)
    {
        // Matches the track's Id on either side of the pair.
        var conflicts = mRepository.GetAll().Where(c => c.TrackIdA == track.Id || c.TrackIdB == track.Id).ToList();
        foreach (var conflict in conflicts)
        {
            // ??= keeps a found track; a lookup that returned null is retried on the next call.
            conflict.TrackA ??= mTrackRepository.Get(conflict.TrackIdA);
            conflict.TrackB ??= mTrackRepository.Get(conflict.TrackIdB);
        }

        return conflicts;
    }

    public void Dispose()
    {
        EventBus.Unregister(this);
        if (mSubscription is not null)
        {
            // The cancellation is started but not awaited.
            _ = mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }

        GC.SuppressFinalize(this);
    }
}
