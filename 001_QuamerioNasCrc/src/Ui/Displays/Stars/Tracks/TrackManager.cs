/*
 * Keeps the local collection of STARS tracks for one display in step with a server subscription
 * and derives the per-display state that the track data blocks use. After DisplaySignedIn, the
 * entity subscription feeds ReceiveTrack and DeleteTrack. ReceiveTrack compares the stored track
 * with the incoming DTO to detect handoff, pointout and special-code changes before the stored
 * track is overwritten. It then recomputes ownership flags, category, flight type, distances, the
 * WHO indicator and the owner symbol, and publishes StarsTrackUpdated on the display's event
 * scope. The class also keeps an optional minimum-separation pair, projecting both tracks forward
 * to find their closest approach. Shared-state edits go out to the network hub and come back
 * through later DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Serilog;
using Quamerio.Nas.Common;
using StarsTpaType = Quamerio.Nas.Messaging.Entities.StarsTpaType;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
using Quamerio.Nas.Data.Navigation;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

public partial class TrackManager : ITrackManager, IDisposable {
    /// <summary>
    /// Set by the first Dispose call so that a second call does nothing.
    /// </summary>
    private bool mIsDisposed;
    /// <summary>
    /// Null until Subscribe completes; sign-out and Dispose cancel it when it is present.
    /// </summary>
    private EntitySubscription? mSubscription;
    /// <summary>
    /// Radius around an internal airport, in the units GreatCircleDistanceTo returns, within which
    /// a newly seen track is checked for the WHO indicator.
    /// </summary>
    private const double AirportDepartureDistanceThreshold = 3;
    /// <summary>
    /// Length of the audible alert window that starts when a track changes to a special-purpose
    /// beacon code.
    /// </summary>
    private const int AudibleSpcAlertDurationSeconds = 10;
    private readonly GeneralSettings mGeneralSettings;
    private readonly ISoundManager mSoundManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly INavDataRepository mNavDataRepository;
    private readonly IAircraftSpecRepository mAircraftSpecRepository;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly ITrackRepository mTrackRepository;
    private readonly ILineNumberRepository mLineNumberRepository;
    private readonly IAudibleAlertManager mAudibleAlertManager;
    private readonly ISessionManager mSessionManager;
    private readonly IArtccRepository mArtccRepository;
    private readonly IAircraftCwtRepository mAircraftCwtRepository;
    private readonly INetworkClient mNetworkClient;

    /// <summary>
    /// Pair of tracks chosen for minimum-separation display. Null when no pair is set or when the
    /// last projection found unusable ground track or speed.
    /// </summary>
    public MinimumSeparationData? MinimumSeparationData { get; private set; }

    /// <summary>
    /// These properties read the display context on every access, so they follow any change to the
    /// sector or the consolidated TCPs without being cached here.
    /// </summary>
    private SectorSpec OurSector => mDisplayContext.OurSector;
    private Tcp OurTcp => mDisplayContext.OurTcp;
    private IReadOnlyCollection<Tcp> OurTcps => mDisplayContext.ConsolidatedTcps;
    private IReadOnlyCollection<string> OurTcpsAsStrings => mDisplayContext.ConsolidatedTcpsAsStrings;
    private StarsConfiguration StarsConfiguration => mDisplayContext.RadarFacility.StarsConfiguration;
    /// <summary>
    /// Internal airports resolved once in the constructor. Ids that the nav data cannot resolve are
    /// left out, so this list can hold fewer entries than the configuration.
    /// </summary>
    private readonly List<Airport> mInternalAirports = [];

    public TrackManager(GeneralSettings generalSettings, ISoundManager soundManager,
        IEntitySubscriptionManager entitySubscriptionManager, IFlightPlanRepository flightPlanRepository,
        INavDataRepository navDataRepository, IAircraftSpecRepository aircraftSpecRepository,
        StarsDisplayContext displayContext, ITrackRepository trackRepository,
        ILineNumberRepository lineNumberRepository, IAudibleAlertManager audibleAlertManager,
        ISessionManager sessionManager, IArtccRepository artccRepository,
        IAircraftCwtRepository aircraftCwtRepository, INetworkClient networkClient) {
        mGeneralSettings = generalSettings;
        mSoundManager = soundManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mFlightPlanRepository = flightPlanRepository;
        mNavDataRepository = navDataRepository;
        mAircraftSpecRepository = aircraftSpecRepository;
        mDisplayContext = displayContext;
        mTrackRepository = trackRepository;
        mLineNumberRepository = lineNumberRepository;
        mAudibleAlertManager = audibleAlertManager;
        mSessionManager = sessionManager;
        mArtccRepository = artccRepository;
        mAircraftCwtRepository = aircraftCwtRepository;
        mNetworkClient = networkClient;

        // Resolves the configured internal airports before registering for events, so
        // UpdateWhoIndicator never sees a partly built list.
        foreach (var internalAirportId in StarsConfiguration.InternalAirports) {
            var airport = mNavDataRepository.GetAirport(internalAirportId);
            if (airport is not null) mInternalAirports.Add(airport);
        }

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplaySignedIn _) => await Subscribe();

    /// <summary>
    /// Clears every local track even when there was no subscription to cancel.
    /// </summary>
    public async void HandleEvent(DisplaySignedOut _) {
        if (mSubscription is not null) await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);

        mTrackRepository.Clear();
    }

    /// <summary>
    /// A new or changed flight plan is applied to every track with that aircraft id. This is the
    /// only path that refreshes category and flight type after a track's first update.
    /// </summary>
    public void HandleEvent(FlightPlanReceived evt) {
        foreach (var track in mTrackRepository.FindByAircraftId(evt.FlightPlan.AircraftId))
            ProcessFlightPlan(track, evt.FlightPlan);
    }

    /// <summary>
    /// Marks the special code as acknowledged only on this display, then asks the alert manager to
    /// re-evaluate the audible alert.
    /// </summary>
    public void HandleEvent(StarsSpcAcknowledgedLocally evt) {
        var track = mTrackRepository.Get(evt.TrackId);
        if (track is null) return;

        track.IsSpcAcknowledgedLocally = true;
        mAudibleAlertManager.SoundOrSilenceAlert();
    }

    /// <summary>
    /// Setting the cached cones to null on every track means none keeps cones built from the old
    /// cone settings.
    /// </summary>
    public void HandleEvent(StarsAtpaAlertConeChanged evt) {
        foreach (var track in mTrackRepository.GetAll()) track.DisplayTpaAlertCones = null;
    }

    public void HandleEvent(StarsAtpaMonitorConeChanged evt) {
        foreach (var track in mTrackRepository.GetAll()) track.DisplayTpaMonitorCones = null;
    }

    private void ProcessFlightPlan(Track track, FlightPlan flightPlan) {
        UpdateCategory(track, flightPlan);
        UpdateFlightType(track, flightPlan);
        UpdateDistances(track, flightPlan);
        UpdateWhoIndicator(track, flightPlan);
    }

    /// <summary>
    /// Full updates and non-critical updates share ReceiveTrack and differ only by the flag.
    /// Deletions go to DeleteTrack.
    /// </summary>
    private async Task Subscribe() {
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<StarsTrackDto>(
            Topic.StarsTracks(mDisplayContext.RadarFacility.Id),
            track => { ReceiveTrack(track, false); }, track => { ReceiveTrack(track, true); }, DeleteTrack);
    }

    /// <summary>
    /// Applies only the shared state stored under our TCP id. Nullable fields change the track only
    /// when they are present. IsQueriedUntil is copied as is, so a missing value clears it.
    /// </summary>
    private void UpdateSharedState(Track track, StarsTrackDto dto) {
        var sharedState = dto.SharedState.GetValueOrDefault(OurTcp.Id);
        if (sharedState is null) return;

        if (sharedState.ForceFdb is not null) track.ForceFdb = sharedState.ForceFdb.Value;
        if (sharedState.IsHighlighted is not null) track.IsHighlighted = sharedState.IsHighlighted.Value;
        track.IsQueriedUntil = sharedState.IsQueriedUntil;
        if (sharedState.LeaderDirection is not null) track.AssignedLeaderDirection = sharedState.LeaderDirection.Value;
        if (sharedState.WasPreviouslyOwned is not null)
            track.WasPreviouslyOwned = sharedState.WasPreviouslyOwned.Value;

        if (sharedState.TpaType is not null) track.TpaType = sharedState.TpaType.Value;
        if (sharedState.TpaSize is not null) track.TpaSize = sharedState.TpaSize.Value;
        if (sharedState.IsRecentlyAcceptedIncomingPointout is not null)
            track.IsRecentlyAcceptedIncomingPointout = sharedState.IsRecentlyAcceptedIncomingPointout.Value;
    }

    /// <summary>
    /// Old and new values must be compared before existingTrack.Update overwrites them, so
    /// ProcessTrackStateChanges and the sounds run first. A non-critical update for an unknown
    /// track is dropped, so only full updates create tracks.
    /// </summary>
    private void ReceiveTrack(StarsTrackDto dto, bool isNonCriticalUpdate) {
        var existingTrack = mTrackRepository.Get(dto.Id);

        var soundOrSilenceAlert = false;

        if (existingTrack is not null) {
            ProcessTrackStateChanges(existingTrack, dto, out soundOrSilenceAlert);

            if (mGeneralSettings.PlayHandoffPointoutSounds && mDisplayContext.IsActive)
                PlayHandoffAndPointoutSounds(existingTrack, dto);
        }

        if (existingTrack is not null) existingTrack.Update(dto);
        else if (!isNonCriticalUpdate) {
            existingTrack = new Track(dto);
            mTrackRepository.Add(existingTrack);
        }
        else return;

        UpdateSharedState(existingTrack, dto);

        // These flags are recomputed on every update because the owner, the ATPA TCP lists and the
        // consolidated TCPs can all change. A null TCP list counts as not ours.
        existingTrack.IsOurTrack = existingTrack.Owner is not null && existingTrack.Owner.Matches(OurSector);
        existingTrack.IsOurAtpaAlertTcp = existingTrack.AtpaAlertTcps is not null &&
                                          existingTrack.AtpaAlertTcps.Intersect(OurTcpsAsStrings).Any();
        existingTrack.IsOurAtpaMonitorTcp = existingTrack.AtpaMonitorTcps is not null &&
                                            existingTrack.AtpaMonitorTcps.Intersect(OurTcpsAsStrings).Any();
        existingTrack.IsForcedPointout = existingTrack.ForcedPointoutsTo.Contains(OurTcp);

        var flightPlan = mFlightPlanRepository.Get(existingTrack.AircraftId);
        // When UpdateCount is 1, category and flight type are set from the current plan.
        // Afterwards they change only through FlightPlanReceived.
        if (existingTrack.UpdateCount == 1) {
            UpdateCategory(existingTrack, flightPlan);
            UpdateFlightType(existingTrack, flightPlan);
        }

        UpdateDistances(existingTrack, flightPlan);
        UpdateWhoIndicator(existingTrack, flightPlan);
        UpdateOwnerPositionSymbol(existingTrack);

        // Expires a data-block query whose time has passed, so the flag does not outlive its
        // deadline even when no shared-state update arrives.
        if (existingTrack.IsQueriedUntil is not null &&
            existingTrack.IsQueriedUntil < DateTime.UtcNow)
            existingTrack.IsQueriedUntil = null;

        // Re-projects the closest approach whenever either track of the selected pair moves.
        if (MinimumSeparationData is not null && MinimumSeparationData.Involves(existingTrack))
            UpdateMinSepData();

        if (soundOrSilenceAlert) mAudibleAlertManager.SoundOrSilenceAlert();

        EventBus.Publish(this, new StarsTrackUpdated(existingTrack), mDisplayContext.EventScope);
    }

    /// <summary>
    /// Sets soundOrSilenceAlert when a beacon code changes or a special-code acknowledgement is
    /// withdrawn, and stamps handoff or pointout acceptance times. The three time branches are
    /// exclusive, so one update sets at most one of them.
    /// </summary>
    private void ProcessTrackStateChanges(Track existingTrack, StarsTrackDto incomingTrack,
        out bool soundOrSilenceAlert) {
        soundOrSilenceAlert = false;

        if (incomingTrack.BeaconCode != existingTrack.BeaconCode) {
            existingTrack.IsSpcAcknowledgedLocally = false;

            soundOrSilenceAlert = true;

            // Only a change to a special-purpose code opens the audible window. Changing away from
            // one clears the local acknowledgement but sets no window.
            if (incomingTrack.BeaconCode?.IsStarsSpecialPurposeCode() == true)
                existingTrack.SoundSpcAlertUntil = DateTime.UtcNow.AddSeconds(AudibleSpcAlertDurationSeconds);
        }

        if (existingTrack.IsSpcAcknowledged && !incomingTrack.IsSpcAcknowledged) soundOrSilenceAlert = true;

        // Handoff counts as accepted when we owned the track and either an outstanding handoff
        // ended with someone else owning it, or our pending pointout ended with its recipient now
        // owning the track in our facility.
        if ((existingTrack.Owner?.Matches(OurSector) == true && incomingTrack.Owner is not null &&
             existingTrack.HandoffPeer is not null && incomingTrack.HandoffPeer is null &&
             !incomingTrack.Owner.Matches(OurSector)) ||
            (existingTrack.Owner?.Matches(OurSector) == true && existingTrack.Pointout is not null &&
             incomingTrack.Owner is not null && !incomingTrack.Owner.Matches(OurSector) &&
             incomingTrack.HandoffPeer is null && incomingTrack.Pointout is null &&
             incomingTrack.Owner.FacilityId is not null &&
             incomingTrack.Owner.Matches(OurSector.FacilityId!, existingTrack.Pointout.Recipient))) {
            existingTrack.HandoffAcceptedAt = DateTime.UtcNow;
        }
        else if (existingTrack.Owner?.Matches(OurSector) == true && incomingTrack.Owner is not null &&
                 !incomingTrack.Owner.Matches(OurSector) &&
                 existingTrack.HandoffPeer is null && incomingTrack.HandoffPeer is null &&
                 mDisplayContext.ConsolidatedToOurself) {
            Log.Information("Track Previously Owned: {0}", existingTrack.AircraftId);
            existingTrack.HandoffAcceptedAt = null;
        }
        else if (existingTrack.Owner?.Matches(OurSector) == true && existingTrack.Pointout?.IsPending == true &&
                 incomingTrack.Owner?.Matches(OurSector) == true && incomingTrack.Pointout?.IsAccepted == true) {
            existingTrack.OutgoingPointoutAcceptedAt = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Because of the else-if chain, at most one sound plays per update. An owner whose callsign
    /// equals the session's own callsign never triggers the handoff sounds.
    /// </summary>
    private void PlayHandoffAndPointoutSounds(Track existingTrack, StarsTrackDto incomingTrack) {
        if (existingTrack.HandoffPeer is null && incomingTrack.HandoffPeer is not null &&
            incomingTrack.HandoffPeer.Matches(OurSector, OurTcps) && incomingTrack.Owner is not null &&
            incomingTrack.Owner.Callsign != mSessionManager.CurrentSession.Callsign) {
            mSoundManager.Play(SoundEvent.HandoffRequest);
        }
        else if (existingTrack.HandoffPeer is not null && incomingTrack.HandoffPeer is null &&
                 existingTrack.Owner is not null && incomingTrack.Owner is not null &&
                 existingTrack.Owner.Matches(OurSector, OurTcps) &&
                 !incomingTrack.Owner.Matches(OurSector, OurTcps) &&
                 incomingTrack.Owner.Callsign != mSessionManager.CurrentSession.Callsign) {
            mSoundManager.Play(SoundEvent.HandoffAccepted);
        }
        else if (incomingTrack.Pointout is not null && !incomingTrack.Pointout.IsAccepted &&
                 OurTcps.Contains(incomingTrack.Pointout.Recipient) &&
                 (existingTrack.Pointout?.IsAccepted ?? true)) {
            mSoundManager.Play(SoundEvent.Pointout);
        }
    }

    /// <summary>
    /// Drops the separation pair if it used this track, then re-evaluates alerts because the
    /// deleted track may have been the one sounding.
    /// </summary>
    private void DeleteTrack(string id) {
        mTrackRepository.Delete(id);

        if (MinimumSeparationData is not null && MinimumSeparationData.Involves(id))
            ClearMinimumSeparationTracks();

        mAudibleAlertManager.SoundOrSilenceAlert();

        EventBus.Publish(this, new StarsTrackDeleted(id), mDisplayContext.EventScope);
    }

    /// <summary>
    /// Category is reset first, so every early return leaves null. With RECAT enabled the result is
    /// the CWT code with "^" added for RNAV routes. Otherwise a letter comes from the type prefix,
    /// then from the wake category. A plain non-heavy non-RNAV type gets null.
    /// </summary>
    private void UpdateCategory(Track track, FlightPlan? flightPlan) {
        track.Category = null;

        if (flightPlan is null) return;

        var isRnav = false;
        if (!string.IsNullOrEmpty(flightPlan.Route)) {
            // Runs of dots become spaces so that word boundaries separate route elements, for
            // example "ABC..J60" becomes "ABC J60".
            var route = DotRegex().Replace(flightPlan.Route, " ");

            foreach (var rnavPattern in StarsConfiguration.RnavPatterns) {
                // Each "#" in a configured pattern stands for one or more digits, and word
                // boundaries stop partial matches. For example "Q#" becomes \bQ\d+\b, which
                // matches "Q42" but not "XQ42".
                var pattern = rnavPattern.Replace("#", "\\d+");
                pattern = "\\b" + pattern + "\\b";

                var isMatch = Regex.IsMatch(route, pattern);
                if (!isMatch) continue;
                isRnav = true;
                break;
            }
        }

        var spec = mAircraftSpecRepository.Get(flightPlan.AircraftType);
        // A type without an aircraft spec gets no category even when RECAT is enabled and a CWT
        // entry exists.
        if (spec is null) return;

        if (StarsConfiguration.RecatEnabled) {
            var cwt = mAircraftCwtRepository.Get(flightPlan.AircraftType);

            if (cwt is null) return;

            track.Category = cwt.CwtCode;

            if (!isRnav) return;

            track.Category += "^";
        }
        else {
            var isHeavy = spec.WakeTurbulenceCategory == "H" || spec.WakeTurbulenceCategory == "J";

            // Prefix checks come before the wake check, so these types get their own letters
            // whatever their wake category is.
            if (flightPlan.AircraftType.StartsWith("B75")) {
                track.Category = isRnav ? "L" : "F";
                return;
            }

            if (flightPlan.AircraftType.StartsWith("A38")) {
                track.Category = isRnav ? "M" : "J";
                return;
            }

            if (isHeavy) {
                track.Category = isRnav ? "B" : "H";
                return;
            }

            track.Category = isRnav ? "R" : null;
        }
    }

    /// <summary>
    /// Overflight is used both when there is no plan and when neither end is an internal airport.
    /// Departure and Arrival are set as flags, so a flight between two internal airports carries
    /// both.
    /// </summary>
    private void UpdateFlightType(Track track, FlightPlan? flightPlan) {
        track.IsPrimaryArrival = false;

        if (flightPlan is null) {
            track.FlightType = StarsFlightType.Overflight;
            return;
        }

        var departureAirport = string.IsNullOrEmpty(flightPlan.Departure)
            ? null
            : mNavDataRepository.GetAirport(flightPlan.Departure);
        var destinationAirport = string.IsNullOrEmpty(flightPlan.Destination)
            ? null
            : mNavDataRepository.GetAirport(flightPlan.Destination);

        track.FlightType = StarsFlightType.None;

        if ((departureAirport is null || departureAirport.FaaId is null ||
             !StarsConfiguration.InternalAirports.Contains(departureAirport.FaaId)) &&
            (destinationAirport is null || destinationAirport.FaaId is null ||
             !StarsConfiguration.InternalAirports.Contains(destinationAirport.FaaId))) {
            track.FlightType = StarsFlightType.Overflight;
            return;
        }

        if (departureAirport is not null && departureAirport.FaaId is not null &&
            StarsConfiguration.InternalAirports.Contains(departureAirport.FaaId))
            track.FlightType = track.FlightType.Set(StarsFlightType.Departure);

        if (destinationAirport is not null && destinationAirport.FaaId is not null &&
            StarsConfiguration.InternalAirports.Contains(destinationAirport.FaaId)) {
            track.FlightType = track.FlightType.Set(StarsFlightType.Arrival);

            // Only the first tower list configuration counts as primary. With none configured,
            // IsPrimaryArrival stays false.
            var primaryTowerList = mDisplayContext.Area.TowerListConfigurations.FirstOrDefault();
            if (primaryTowerList is not null)
                track.IsPrimaryArrival = destinationAirport.FaaId == primaryTowerList.AirportId;
        }
    }

    /// <summary>
    /// Missing airports give null distances rather than zero, so later checks can tell a missing
    /// distance from a measured one.
    /// </summary>
    private void UpdateDistances(Track track, FlightPlan? flightPlan) {
        if (flightPlan is null) {
            track.DistanceFromDepartureAirport = null;
            track.DistanceToDestinationAirport = null;
            return;
        }

        var departureAirport = string.IsNullOrEmpty(flightPlan.Departure)
            ? null
            : mNavDataRepository.GetAirport(flightPlan.Departure);
        track.DistanceFromDepartureAirport = departureAirport?.Location.GreatCircleDistanceTo(track.Location);

        var destinationAirport = string.IsNullOrEmpty(flightPlan.Destination)
            ? null
            : mNavDataRepository.GetAirport(flightPlan.Destination);
        track.DistanceToDestinationAirport = destinationAirport?.Location.GreatCircleDistanceTo(track.Location);
    }

    /// <summary>
    /// On the first update the indicator is set only near an internal airport, and it shows a
    /// discrete code that differs from the plan's assigned code. Later, the empty branch keeps the
    /// current value while the track is unassociated with such a code. Any other later update
    /// clears it.
    /// </summary>
    private void UpdateWhoIndicator(Track track, FlightPlan? flightPlan) {
        if (track.UpdateCount == 1) {
            var isNearInternalAirport =
                mInternalAirports.Exists(a =>
                    a.Location.GreatCircleDistanceTo(track.Location) <= AirportDepartureDistanceThreshold);
            if (isNearInternalAirport)
                track.ShowWhoIndicator = track.BeaconCode?.IsDiscrete() == true &&
                                         track.BeaconCode != flightPlan?.AssignedBeaconCode;
        }
        else if (track is { IsAssociated: false, BeaconCode: not null } &&
                 track.BeaconCode.Value.IsDiscrete() &&
                 track.BeaconCode != flightPlan?.AssignedBeaconCode) {
            // no-op
        }
        else track.ShowWhoIndicator = false;
    }

    /// <summary>
    /// Same-facility owners show the first character of their sector id, or '?' when it is null.
    /// Other facilities with a subset use the first digit of their configured handoff number, or
    /// 'C' when none is configured.
    /// </summary>
    private void UpdateOwnerPositionSymbol(Track track) {
        if (track.Owner is null) {
            track.OwnerPositionSymbol = null;
        }
        else if (track.Owner is { IsNasPosition: true, FacilityId: not null, Subset: not null }) {
            if (track.Owner.FacilityId == OurSector.FacilityId)
                track.OwnerPositionSymbol = track.Owner.SectorId?[0] ?? '?';
            else {
                var handoffId = StarsConfiguration.StarsHandoffIds.Find(i =>
                    i.FacilityId == track.Owner.FacilityId);
                track.OwnerPositionSymbol = handoffId?.HandoffNumber.ToString()[0] ?? 'C';
            }
        }
        else if (track.Owner is { IsNasPosition: true, FacilityId: not null, Subset: null }) {
            var owningArtcc = mArtccRepository.GetArtccSummary(track.Owner.FacilityId);
            if (owningArtcc is not null) {
                var fallback = mDisplayContext.Artcc.Id != "ZOB" &&
                               mDisplayContext.RadarFacility.NeighboringFacilityIds.Contains("ZOB");
                track.OwnerPositionSymbol =
                    fallback || owningArtcc.Id != mDisplayContext.Artcc.Id ? owningArtcc.NasId[0] : 'C';
            }
            else {
                track.OwnerPositionSymbol = 'C';
            }
        }
        else {
            track.OwnerPositionSymbol = 'C';
        }
    }

    /// <summary>
    /// Four digits are read as a beacon code and one or two digits as a line number. Anything else
    /// is read as an aircraft id. Returns null when nothing matches and throws when more than one
    /// track matches.
    /// </summary>
    public Track? LookupAssociatedTrack(string search) {
        var tracks = new List<Track>();

        if (BeaconCodeRegex().IsMatch(search))
            tracks.AddRange(
                mTrackRepository.GetAll().Where(t => {
                    // An associated track matches through its assigned code or its own code. Each
                    // track is tested once by Where, so a track matching both is added only once.
                    // Codes are zero-padded to four digits, so 42 compares as "0042".
                    if (t.IsAssociated) {
                        var fp = mFlightPlanRepository.Get(t.AircraftId);
                        if (fp is not null && fp.AssignedBeaconCode is not null &&
                            fp.AssignedBeaconCode.Value.ToString("0000").Equals(search))
                            return true;
                    }

                    return t.BeaconCode is not null && t.BeaconCode.Value.ToString("0000").Equals(search);
                }));
        else if (LineNumberRegex().IsMatch(search)) {
            var aircraftId = mLineNumberRepository.GetAircraftId(int.Parse(search));
            if (aircraftId is not null) {
                var track = mTrackRepository.GetAssociated(aircraftId);
                if (track is not null) tracks.Add(track);
            }
        }
        else {
            var track = mTrackRepository.GetAssociated(search);
            if (track is not null) tracks.Add(track);
        }

        if (tracks.Count == 0) return null;
        if (tracks.Count > 1) throw new StarsDuplicateTrackException("Duplicate track.");

        return tracks[0];
    }

    /// <summary>
    /// Sets the pair and computes the projection at once, so the pair may already be cleared again
    /// when this returns.
    /// </summary>
    public void SetMinimumSeparationTracks(Track trackA, Track trackB) {
        MinimumSeparationData = new MinimumSeparationData(trackA, trackB);
        UpdateMinSepData();
    }

    public void ClearMinimumSeparationTracks() => MinimumSeparationData = null;

    /// <summary>
    /// Clears the pair when either track lacks ground track or speed, or when a track lies outside
    /// 0 to 360 or a speed lies outside 1 to 10000. The projection then steps both tracks forward
    /// together while the distance between them keeps shrinking.
    /// </summary>
    private void UpdateMinSepData() {
        if (MinimumSeparationData is null) return;

        if (MinimumSeparationData.TrackA.GroundTrack is null ||
            MinimumSeparationData.TrackB.GroundTrack is null) {
            ClearMinimumSeparationTracks();
            return;
        }

        if (MinimumSeparationData.TrackA.GroundSpeed is null ||
            MinimumSeparationData.TrackB.GroundSpeed is null) {
            ClearMinimumSeparationTracks();
            return;
        }

        if (MinimumSeparationData.TrackA.GroundTrack < 0 ||
            MinimumSeparationData.TrackA.GroundTrack > 360 ||
            MinimumSeparationData.TrackB.GroundTrack < 0 ||
            MinimumSeparationData.TrackB.GroundTrack > 360 ||
            MinimumSeparationData.TrackA.GroundSpeed < 1 ||
            MinimumSeparationData.TrackA.GroundSpeed > 10000 ||
            MinimumSeparationData.TrackB.GroundSpeed < 1 ||
            MinimumSeparationData.TrackB.GroundSpeed > 10000) {
            ClearMinimumSeparationTracks();
            return;
        }

        var pointA = MinimumSeparationData.TrackA.Location;
        var pointB = MinimumSeparationData.TrackB.Location;

        MinimumSeparationData.Converging = false;

        int iterations;
        // 760 steps of 5 seconds limit the projection to 3800 seconds ahead. One longitude scaling
        // factor, taken at the start of A, is used for every step.
        const int maxIterations = 760;
        var scalingFactor = GeoCalc.LongitudeScalingFactor(pointA);
        for (iterations = 1; iterations <= maxIterations; iterations++) {
            var currentDistance = pointA.DistanceTo(pointB, scalingFactor);

            // The division by 60 turns nautical miles into degrees, the unit DistanceTo works in,
            // as the later DegreesToNauticalMiles calls show. For example 360 kt gives 0.1 nm/s
            // times 5 = 0.5 nm per step, divided by 60 = 0.00833 degrees.
            var vector =
                MinimumSeparationData.TrackA.GroundSpeed.Value / 3600 / 60 *
                5; // convert kts to nm/s; 5 seconds of movement per step
            var testPointA =
                pointA.AddVector(vector, MinimumSeparationData.TrackA.GroundTrack.Value, scalingFactor);
            vector = MinimumSeparationData.TrackB.GroundSpeed.Value / 3600 / 60 *
                     5; // convert kts to nm/s; 5 seconds of movement per step
            var testPointB =
                pointB.AddVector(vector, MinimumSeparationData.TrackB.GroundTrack.Value, scalingFactor);
            var newDistance = testPointA.DistanceTo(testPointB, scalingFactor);

            // Stops once the distance stops shrinking. On the first step it also stops if the gain
            // is under 0.0001, so nearly parallel tracks count as not converging.
            if (!(newDistance < currentDistance) || (currentDistance - newDistance < 0.0001 &&
                                                     !MinimumSeparationData.Converging)) break;

            pointA = testPointA;
            pointB = testPointB;
            MinimumSeparationData.PointA = pointA;
            MinimumSeparationData.PointB = pointB;
            MinimumSeparationData.Distance = GeoCalc.DegreesToNauticalMiles(newDistance);
            MinimumSeparationData.Converging = true;
        }

        // With no converging step, the pair shows the current distance between the tracks at their
        // present positions.
        if (!MinimumSeparationData.Converging) {
            MinimumSeparationData.Distance =
                GeoCalc.DegreesToNauticalMiles(
                    MinimumSeparationData.TrackA.Location.DistanceTo(
                        MinimumSeparationData.TrackB.Location, scalingFactor));
            MinimumSeparationData.PointA = MinimumSeparationData.TrackA.Location;
            MinimumSeparationData.PointB = MinimumSeparationData.TrackB.Location;
        }
    }

    /// <summary>
    /// Does nothing unless the display is active. Each argument left null is filled from the
    /// track's current value, so the command always carries the full state.
    /// IsRecentlyAcceptedIncomingPointout is always taken from the track. The local track is not
    /// changed here and takes the new values from later DTOs.
    /// </summary>
    public async Task UpdateTrackSharedState(Track track, bool? forceFdb = null, bool? isHighlighted = null,
        LeaderDirection? assignedLeaderDirection = null, DateTime? isQueriedUntil = null,
        bool? wasPreviouslyOwned = null, StarsTpaType? tpaType = null, double? tpaSize = null) {
        if (!mDisplayContext.IsActive) return;

        var facilityId = OurSector.FacilityId!;
        var tcp = OurTcp.Id;
        var id = track.Id;
        var aircraftId = track.AircraftId;

        var command = new UpdateStarsSharedTrackStateDto(facilityId, tcp, id, aircraftId,
            forceFdb ?? track.ForceFdb,
            isHighlighted ?? track.IsHighlighted,
            assignedLeaderDirection ?? track.AssignedLeaderDirection,
            isQueriedUntil ?? track.IsQueriedUntil,
            wasPreviouslyOwned ?? track.WasPreviouslyOwned,
            (Quamerio.Nas.Common.StarsTpaType)(tpaType ?? track.TpaType),
            tpaSize ?? track.TpaSize,
            track.IsRecentlyAcceptedIncomingPointout);
        await mNetworkClient.Hub.UpdateStarsSharedTrackState(command);
    }

    /// <summary>
    /// Unregisters from the event bus and starts cancelling the subscription without awaiting it.
    /// Only the disposing path releases anything.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (mIsDisposed) return;
        if (disposing) {
            EventBus.Unregister(this);

            if (mSubscription is not null) mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }

        mIsDisposed = true;
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Matches one or more consecutive dots.
    /// </summary>
    [GeneratedRegex(@"\.+")]
    private static partial Regex DotRegex();

    /// <summary>
    /// One or two digits only, so three-digit input falls through to the aircraft-id lookup.
    /// </summary>
    [GeneratedRegex(@"^\d{1,2}$")]
    private static partial Regex LineNumberRegex();

    /// <summary>
    /// Exactly four digits. LookupAssociatedTrack tests this before the line-number pattern.
    /// </summary>
    [GeneratedRegex(@"^\d\d\d\d$")]
    private static partial Regex BeaconCodeRegex();
}
