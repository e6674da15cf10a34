/*
 * Keeps the local set of ERAM tracks in step with the server's track entities and tells the
 * display about each change. Once a client session starts it subscribes to the facility's track
 * topic; full and non-critical updates both go through ReceiveTrack, removals through DeleteTrack,
 * and each EramTrackUpdated or EramTrackDeleted it publishes carries the display context's event
 * scope. Our sector, set on connection or when the primary position changes, gates the handoff and
 * pointout sounds. Each stored track also carries a precomputed velocity vector end point,
 * refreshed when its motion changes or when the vector length is set.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

public class TrackManager : ITrackManager, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// Null until SetOurSector runs, and null whenever the primary position has no ERAM
    /// configuration; while null, no handoff or pointout sound plays.
    /// </summary>
    private SectorSpec? mOurSector;
    private EntitySubscription? mSubscription;
    /// <summary>
    /// Zero by default, which makes every computed end point null until SetVelocityVectorLength is
    /// called.
    /// </summary>
    private int mVelocityVectorLength;

    private int EventScope => mEramDisplayContext.EventScope;
    private readonly EramDisplayContext mEramDisplayContext;
    private readonly GeneralSettings mGeneralSettings;
    private readonly ISessionManager mSessionManager;
    private readonly ISoundManager mSoundManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly ITrackRepository mRepository;

    public TrackManager(EramDisplayContext displayContext, GeneralSettings generalSettings,
        ISessionManager sessionManager, ISoundManager soundManager, IEntitySubscriptionManager entitySubscriptionManager,
        ITrackRepository repository)
    {
        mEramDisplayContext = displayContext;
        mGeneralSettings = generalSettings;
        mSessionManager = sessionManager;
        mSoundManager = soundManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mRepository = repository;

        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted a)
    {
        // The current subscription, if any, is handed back as replaceOrReuse when a later session
        // starts; the second callback marks its updates as non-critical.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramTrackDto>(
            Topic.EramTracks(mSessionManager.CurrentSession.Artcc.Facility.Id),
            track => ReceiveTrack(track),
            track => ReceiveTrack(track, true),
            DeleteTrack,
            replaceOrReuse: mSubscription);
    }

    public void HandleEvent(Disconnected a)
    {
        // Empties the repository without publishing EramTrackDeleted for the removed tracks.
        mRepository.Clear();
    }
    
    public void HandleEvent(ConnectionInitiated a)
    {
        SetOurSector();
    }
    
    public void HandleEvent(ActivePositionChanged evt)
    {
        if (evt.IsPrimary)
            SetOurSector();
    }

    public void SetVelocityVectorLength(int length)
    {
        mVelocityVectorLength = length;
        // ToList takes a snapshot first, then each stored track's end point is recomputed from its
        // own location, speed and course with the new length.
        mRepository.GetAll().ToList().ForEach(t => t.VelocityVectorEndPoint = CalculateVelocityVectorEndpoint(t));
    }

    private void SetOurSector()
    {
        if (mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration == null)
        {
            mOurSector = null;
            return;
        }

        mOurSector = new SectorSpec(mSessionManager.CurrentSession.PrimaryFacility.Id, null,
            mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration.SectorId);
    }

    private void ReceiveTrack(EramTrackDto dto, bool isNonCriticalUpdate = false)
    {
        var track = mRepository.Get(dto.AircraftId);

        if (track != null)
        {
            if (mGeneralSettings.PlayHandoffPointoutSounds && mOurSector != null)
            {
                // The stored track still holds the previous state, so each test compares old with
                // new, and only the first match plays. A request sounds when a handoff to our
                // sector newly appears and the owner is not our callsign; an accept sounds when a
                // handoff we owned ends with another owner; a pointout sounds for an
                // unacknowledged pointout to our sector whose Id was not in the old list.
                if (track.HandoffPeer is null && dto.HandoffPeer is not null && dto.HandoffPeer.Matches(mOurSector) && dto.Owner.Callsign != mSessionManager.CurrentSession.Callsign)
                {
                    mSoundManager.Play(SoundEvent.HandoffRequest);
                }
                else if (track.HandoffPeer != null && dto.HandoffPeer is null && track.Owner.Matches(mOurSector) && !dto.Owner.Matches(mOurSector) && dto.Owner.Callsign != mSessionManager.CurrentSession.Callsign)
                {
                    mSoundManager.Play(SoundEvent.HandoffAccepted);
                }
                else if (dto.Pointouts.Exists(po =>
                        !po.IsAcknowledged && po.To == mOurSector && !track.Pointouts.Exists(po2 => po2.Id == po.Id)))
                {
                    mSoundManager.Play(SoundEvent.Pointout);
                }
            }

            // Recomputed only when location, speed or a non-null course changed, so an unchanged
            // report keeps the old end point.
            if (VelocityVectorEndpointNeedsRecalculating(track, dto))
            {
                track.VelocityVectorEndPoint = CalculateVelocityVectorEndpoint(dto);
            }

            mRepository.Add(dto);
        }
        else
        {
            // A non-critical update for an unknown aircraft is dropped with no event, so only full
            // updates create tracks.
            if (isNonCriticalUpdate)
                return;

            mRepository.Add(dto);
            // Looked up again after Add so the end point is set on the Track the repository now
            // holds.
            track = mRepository.Get(dto.AircraftId)!;
            track.VelocityVectorEndPoint = CalculateVelocityVectorEndpoint(dto);
        }

        EventBus.Publish(this, new EramTrackUpdated(track), EventScope);
    }
    
    private void DeleteTrack(string aircraftId)
    {
        mRepository.Delete(aircraftId);
        EventBus.Publish(this, new EramTrackDeleted(aircraftId), EventScope);
    }

    private GeoPoint? CalculateVelocityVectorEndpoint(Track track) =>
        CalculateVelocityVectorEndpoint(track.Location, track.GroundSpeed, track.GroundTrack);

    private GeoPoint? CalculateVelocityVectorEndpoint(EramTrackDto dto) =>
        CalculateVelocityVectorEndpoint(dto.Location, dto.GroundSpeed, dto.GroundTrack);

    private GeoPoint? CalculateVelocityVectorEndpoint(GeoPoint location, int? groundSpeed, double? groundTrack)
    {
        // Returns null when the vector length is zero, the speed is null or zero, or the course is
        // unknown.
        if (mVelocityVectorLength is 0 || groundSpeed is null or 0 || groundTrack is null)
            return null;

        // Works out to groundSpeed × length / 3600 degrees; for example 480 with length 1 gives
        // 480 / 3600 / 60 × 1 × 60 ≈ 0.133 degrees, which AddVector lays along the course, scaled
        // for the location's longitude.
        var distanceDegrees = groundSpeed.Value / 3600.0 / 60 * mVelocityVectorLength * 60;
        var scalingFactor = GeoCalc.LongitudeScalingFactor(location);

        return location.AddVector(distanceDegrees, groundTrack.Value, scalingFactor);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the course test counts only when the new course is
    /// non-null; a missing old course is compared as NaN through Utils.DEquals.
    /// </summary>
    private static bool VelocityVectorEndpointNeedsRecalculating(Track track, EramTrackDto dto) =>
        dto.Location != track.Location ||
        dto.GroundSpeed != track.GroundSpeed ||
        dto.GroundTrack is not null &&
        !Nas.Common.Utils.DEquals(dto.GroundTrack.GetValueOrDefault(), track.GroundTrack ?? double.NaN);

    protected virtual void Dispose(bool disposing)
    {
        // Repeat calls return at once; unregistering from the event bus and cancelling the
        // subscription happen only on explicit disposal.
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
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
