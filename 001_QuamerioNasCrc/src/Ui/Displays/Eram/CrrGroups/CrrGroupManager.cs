/*
 * Keeps a local set of CRR groups for the primary position's ERAM sector through an entity
 * subscription, and records each aircraft's great-circle distance to the CRR group named by its
 * full data block. Connecting and primary-position changes subscribe again, and disconnecting
 * empties the repository. Track and Fdb updates recompute the distance when the group is in the
 * repository and, for Fdb updates, when a track exists. Otherwise the entry is removed and
 * GetDistance returns null. Event bus registration happens in the constructor, and Dispose undoes
 * it and cancels the subscription.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Messaging;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;

public class CrrGroupManager : IDisposable, ICrrGroupManager
{
  private readonly EramDisplayContext mDisplayContext;
  private readonly ICrrGroupRepository mRepository;
  private readonly IDataBlockRepository mDataBlockRepository;
  private readonly ITrackRepository mTrackRepository;
  private readonly ISessionManager mSessionManager;
  private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
  /// <summary>
  /// Distance per aircraft id from its track to its CRR group's location. Adding or moving a group
  /// does not update these values until that aircraft's next track or data block update.
  /// </summary>
  private readonly Dictionary<string, double> mDistances = new();
  private int EventScope => mDisplayContext.EventScope;
  private bool mIsDisposed;
  private EntitySubscription? mSubscription;

  public CrrGroupManager(
    EramDisplayContext displayContext,
    ICrrGroupRepository crrGroupRepository,
    IDataBlockRepository dataBlockRepository,
    ITrackRepository trackRepository,
    ISessionManager sessionManager,
    IEntitySubscriptionManager entitySubscriptionManager)
  {
    mDisplayContext             = displayContext;
    mRepository                 = crrGroupRepository;
    mDataBlockRepository        = dataBlockRepository;
    mSessionManager             = sessionManager;
    mTrackRepository            = trackRepository;
    mEntitySubscriptionManager  = entitySubscriptionManager;

    EventBus.Register(this, EventScope);
  }

  public async void HandleEvent(ConnectionInitiated _) => await Subscribe();
  public void HandleEvent(Disconnected _) => mRepository.Clear();

  public async void HandleEvent(ActivePositionChanged evt)
  {
    if (!evt.IsPrimary)
    {
      return;
    }

    // Cleared before resubscribing so that groups from the previous sector do not remain.
    mRepository.Clear();

    await Subscribe();
  }

  public void HandleEvent(EramTrackUpdated evt)
  {
    // Only the aircraft's first data block is considered, and a block that is not an Fdb counts as
    // none.
    var db = mDataBlockRepository.GetByAircraftId(evt.Track.AircraftId).FirstOrDefault() as Fdb;

    if (db == null)
    {
      mDistances.Remove(evt.Track.AircraftId);
      return;
    }

    if (db.CrrGroup == null)
    {
      mDistances.Remove(db.AircraftId);
      return;
    }

    var crrGroup = mRepository.Find(db.CrrGroup);

    if (crrGroup == null)
    {
      mDistances.Remove(db.AircraftId);
      return;
    }

    mDistances[db.AircraftId] = crrGroup.Location.GreatCircleDistanceTo(evt.Track.Location);
  }

  public void HandleEvent(EramFdbUpdated evt)
  {
    if (evt.DataBlock.CrrGroup == null)
    {
      mDistances.Remove(evt.DataBlock.AircraftId);
      return;
    }

    var crrGroup = mRepository.Find(evt.DataBlock.CrrGroup);

    if (crrGroup == null)
    {
      mDistances.Remove(evt.DataBlock.AircraftId);
      return;
    }

    var track = mTrackRepository.Get(evt.DataBlock.AircraftId);

    if (track == null)
    {
      mDistances.Remove(evt.DataBlock.AircraftId);
      return;
    }

    mDistances[evt.DataBlock.AircraftId] = crrGroup.Location.GreatCircleDistanceTo(track.Location);
  }

  public void HandleEvent(EramTrackDeleted evt) => mDistances.Remove(evt.AircraftId);

  private async Task Subscribe()
  {
    // Without an ERAM configuration nothing is subscribed, and any existing subscription is left
    // as it is.
    if (mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration == null)
    {
      return;
    }

    // The previous subscription is handed over as replaceOrReuse, and the result is stored for the
    // next call and for Dispose.
    mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramCrrGroupDto>(
      Topic.EramCrrGroups(mSessionManager.CurrentSession.Artcc.Facility.Id, mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration.SectorId),
      ReceiveCrrGroup,
      deleteAction: DeleteCrrGroup,
      replaceOrReuse: mSubscription);
  }

  /// <summary>
  /// A received group replaces any stored group with the same label.
  /// </summary>
  private void ReceiveCrrGroup(EramCrrGroupDto crrGroup) => mRepository.Add(crrGroup);
  private void DeleteCrrGroup(string label) => mRepository.Delete(label);

  public double? GetDistance(string aircraftId)
  {
    // Null means no current distance, either because there is no group, no track, a non-Fdb block,
    // or a deleted track.
    return mDistances.TryGetValue(aircraftId, out var dist)
      ? dist
      : null;
  }

  public CrrColor? GetColor(string groupLabel)
  {
    var group = mRepository.Find(groupLabel);

    // Null when the label is not in the repository.
    return group?.Color;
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

      if (mSubscription != null)
      {
        mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
      }
    }

    mIsDisposed = true;
  }

  public void Dispose()
  {
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }
}
