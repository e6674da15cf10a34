using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

/// <summary>
/// The implementation of CRDA mode tools. Contains the logic that qualifies a real track into a
/// CRDA ghost track. The functionality here reperesents the FDIO CRDA qualification procedure,
/// so this is not a generalized "ghost track" function on its own, although it could be used as
/// such provided that the runway parameters contain airport-specific approach parameters that
/// restrict aircraft by their approach charts.
/// </summary>
public class CrdaManager : ICrdaManager, IDisposable
{
    private const int MAX_QUALIFICATION_SPEED = 350;

    public bool IsCrdaInhibited { get; private set; }
    
    private double MagVar => mDisplayContext.MagVar;

    private StarsConfiguration StarsConfiguration => mDisplayContext.RadarFacility.StarsConfiguration;

    public CrdaManager(StarsDisplayContext displayContext, IGhostTrackRepository ghostTrackRepository)
    {
        mDisplayContext = displayContext;
        mGhostTrackRepository = ghostTrackRepository;
        Initialize();
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <inheritdoc cref="ILifecycle"/>
    public void HandleEvent(DisplaySignedOut a)
    {
        mGhostTrackRepository.Clear();
    }

    /// <inheritdoc cref="EventHandler{TEvent}"/>
    public void HandleEvent(StarsTrackUpdated evt)
    {
        // If CRDA is inhibited, then don't do any checking.  Any pre-existing ghost tracsk will
        // be cleaned up when they check themselves for validity.  I suppose we could just clean
        // the repo up completely right here but I want to keep all of the "rendering" in the
        // GhostTrackSymbolProvider.
        if (!IsCrdaInhibited)
            CheckCrdaStatus(evt.Track);
    }

    /// <inheritdoc cref="EventHandler{TEvent}"/>
    public void HandleEvent(StarsTrackDeleted evt)
    {
        // If this track was a parent for a CRDA ghost track, delete the ghost track too.
        mGhostTrackRepository.Delete(evt.TrackId);
    }

    /// <inheritdoc cref="EventHandler{TEvent}"/>
    public void HandleEvent(StarsFacilityChanged a)
    {
        // A facility change wipes all modes and statuses, and it clears the inhibit flag as well.
        // Ghost tracks already in the repository are not cleared here.
        Initialize();
    }

    private void Initialize()
    {
        mRpcModes.Clear();
        mRpcRunwayStatuses.Clear();
        mQualificationRegions.Clear();
        IsCrdaInhibited = false;

        foreach (var rpc in mDisplayContext.RadarFacility.StarsConfiguration.Rpcs)
        {
            // Every configured RPC starts disabled, and both of its runways get a fresh status and
            // region. The getters index these dictionaries directly and would throw for a runway
            // not set up here.
            mRpcModes[rpc] = CrdaMode.Disabled;
            mRpcRunwayStatuses[rpc.MasterRunway] = new RpcRunwayStatus();
            mRpcRunwayStatuses[rpc.SlaveRunway] = new RpcRunwayStatus();
            mQualificationRegions[rpc.MasterRunway] = CalculateQualificationRegion(rpc.MasterRunway);
            mQualificationRegions[rpc.SlaveRunway] = CalculateQualificationRegion(rpc.SlaveRunway);
        }
    }

    /// <summary>
    /// Calculates a qualification region.
    /// </summary>
    private GeoRegion CalculateQualificationRegion(RpcRunway rpcRunway)
    {
        var scalingFactor = GeoCalc.LongitudeScalingFactor(rpcRunway.TargetReferencePoint);
        var headingFromTargetPoint = NavCalc.ReciprocalHeading(rpcRunway.TargetReferenceLineHeading);
        // The region starts NearSideDistance out from the target point, along the reciprocal of
        // the approach course, which is toward the arriving aircraft.
        var nearSideRefPoint =
            rpcRunway.TargetReferencePoint.AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.NearSideDistance),
                headingFromTargetPoint, scalingFactor, MagVar);
        var farSideRefPoint =
            nearSideRefPoint.AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.RegionLength),
                headingFromTargetPoint, scalingFactor, MagVar);

        // The four corners run near-left, far-left, far-right, near-right, so the polygon is
        // traced in order and never crosses itself. The region is a trapezoid whose near and far
        // half-widths may differ.
        var region = new GeoRegion
        {
            Points =
            {
                nearSideRefPoint.AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.NearSideHalfWidth),
                    NavCalc.NormalizeHeading(headingFromTargetPoint - 90.0), scalingFactor, MagVar),
                farSideRefPoint.AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.FarSideHalfWidth),
                    NavCalc.NormalizeHeading(headingFromTargetPoint - 90.0), scalingFactor, MagVar),
                farSideRefPoint.AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.FarSideHalfWidth),
                    NavCalc.NormalizeHeading(headingFromTargetPoint + 90.0), scalingFactor, MagVar),
                nearSideRefPoint.AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.NearSideHalfWidth),
                    NavCalc.NormalizeHeading(headingFromTargetPoint + 90.0), scalingFactor, MagVar)
            }
        };

        return region;
    }

    public CrdaMode GetRpcMode(Rpc rpc) => mRpcModes[rpc];
    
    public RpcRunwayStatus GetRpcRunwayStatus(RpcRunway rpcRunway) => mRpcRunwayStatuses[rpcRunway];

    public GeoRegion GetQualificationRegion(RpcRunway rpcRunway) => mQualificationRegions[rpcRunway];
    
    public void ToggleCrdaInhibited()
    {
        // Lifting the inhibit does not re-enable any RPC. Every RPC was disabled when the inhibit
        // was set, so each one has to be re-enabled on its own.
        if (IsCrdaInhibited)
        {
            // Nothing else to do here.  We can allow ghost tracks to appear again immediately.
            IsCrdaInhibited = false;
        }
        else
        {
            // Deny creation of any new ghost tracks
            IsCrdaInhibited = true;
            // Delete all ghost tracks that may be visible
            mGhostTrackRepository.Clear();
            // Disable all RPCs
            foreach (var rpc in mDisplayContext.RadarFacility.StarsConfiguration.Rpcs)
            {
                DisableRpc(rpc);
            }
        }
    }

    /// <summary>
    /// Toggles the state of a force-ghost-tracks mode which can be used to force tracks to
    /// become ghost tracks if they appear in a RPC qualification area, removing any requirements
    /// for altitude, heading, distance to go, scratchpad patterns, and so on. This is useful
    /// for FDIO controllers hand-flying aircraft. This mode overrides the methods which can
    /// induce or disable magenta-colored ghost tracks and forces all ghost tracks to display
    /// in yellow by virtue of the fact that they are legitimate ghost tracks.
    /// </summary>
    public void ToggleForceCrdaGhostTracks()
    {
        mForceCrdaGhostTracks = !mForceCrdaGhostTracks;
    }

    public void SetRpcMode(Rpc rpc, CrdaMode mode)
    {
        var wasDisabled = mRpcModes[rpc] == CrdaMode.Disabled;

        switch (mode)
        {
            case CrdaMode.Disabled:
                DisableRpc(rpc);
                break;
            case CrdaMode.Stagger:
            case CrdaMode.Tie:
                mRpcModes[rpc] = mode;
                break;
        }

        // If the RPC wasn't previously active and now it's enabled, then we'll enable ghosting of master runway tracks
        if (wasDisabled && mRpcModes[rpc] != CrdaMode.Disabled)
        {
            mRpcRunwayStatuses[rpc.MasterRunway].GhostingEnabled = true;
        }
    }

    private void DisableRpc(Rpc rpc)
    {
        mRpcModes[rpc] = CrdaMode.Disabled;
        mRpcRunwayStatuses[rpc.MasterRunway].GhostingEnabled = false;
        mRpcRunwayStatuses[rpc.SlaveRunway].GhostingEnabled = false;
        mRpcRunwayStatuses[rpc.MasterRunway].DisplayQualRegion = false;
        mRpcRunwayStatuses[rpc.MasterRunway].DisplayCourseLines = false;
        mRpcRunwayStatuses[rpc.SlaveRunway].DisplayQualRegion = false;
        mRpcRunwayStatuses[rpc.SlaveRunway].DisplayCourseLines = false;
        // Delete any ghost tracks which are paired to this RPC
        mGhostTrackRepository.DeleteByRpc(rpc);
    }

    public bool EnableDisableGhosting(string airportId, string runwayId, bool? toggle)
    {
        // FindRpc is called with activeOnly set to false, so ghosting can be enabled on an RPC
        // that is still disabled.
        var rpc = FindRpc(airportId, runwayId, false) ?? throw new StarsIllegalParameterException("Unknown RPC.");
        RpcRunway rpcRunway;

        if (rpc.MasterRunway.RunwayId == runwayId) rpcRunway = rpc.MasterRunway;
        else if (rpc.SlaveRunway.RunwayId == runwayId) rpcRunway = rpc.SlaveRunway;
        else throw new StarsIllegalParameterException("Unknown RPC runway.");

        // A null toggle flips the current state, true forces it on, and false forces it off. The
        // method returns the resulting state.
        if (!toggle.HasValue) // If toggle is null, just invert the current status
            mRpcRunwayStatuses[rpcRunway].GhostingEnabled = !mRpcRunwayStatuses[rpcRunway].GhostingEnabled;
        else if (toggle.Value) // If toggle is true, turn it on
            mRpcRunwayStatuses[rpcRunway].GhostingEnabled = true;
        else // If toggle is false, turn it off
            mRpcRunwayStatuses[rpcRunway].GhostingEnabled = false;

        // If we just turned ghosting off, delete all ghost tracks paired to this RPC runway
        if (!mRpcRunwayStatuses[rpcRunway].GhostingEnabled)
        {
            mGhostTrackRepository.DeleteByRpcRunway(rpcRunway);
        }

        // If the RPC mode is currently disabled and we just enabled ghost tracks, then set the
        // mode to STAGGER as that is the default mode.
        if (mRpcModes[rpc] == CrdaMode.Disabled && mRpcRunwayStatuses[rpcRunway].GhostingEnabled)
        {
            mRpcModes[rpc] = CrdaMode.Stagger;
        }

        // Turning off ghosting on both runways disables the whole RPC, and that also clears its
        // display options and its ghost tracks.
        if (!mRpcRunwayStatuses[rpc.MasterRunway].GhostingEnabled &&
            !mRpcRunwayStatuses[rpc.SlaveRunway].GhostingEnabled)
        {
            DisableRpc(rpc);
        }

        return mRpcRunwayStatuses[rpcRunway].GhostingEnabled;
    }

    private Rpc? FindRpc(string airportId, string runwayId, bool activeOnly)
    {
        foreach (var rpc in StarsConfiguration.Rpcs)
        {
            if (rpc.AirportId != airportId)
                continue;

            if (rpc.MasterRunway.RunwayId != runwayId && rpc.SlaveRunway.RunwayId != runwayId)
                continue;

            // With activeOnly set, disabled RPCs are skipped, so an airport and runway that match
            // only a disabled RPC come back as null.
            if (activeOnly && mRpcModes[rpc] == CrdaMode.Disabled)
                continue;

            return rpc;
        }

        return null;
    }

    public void ToggleCrdaCourseLines(string airportId, string runwayId)
    {
        var rpc = FindRpc(airportId, runwayId, true) ?? throw new StarsIllegalParameterException("Unknown RPC.");

        if (mRpcModes[rpc] == CrdaMode.Disabled)
        {
            // shouldn't need this check because of the `activeOnly` above, but belt-and-suspenders
            throw new StarsIllegalFunctionException("RPC is not enabled.");
        }

        RpcRunway rpcRunway;

        if (rpc.MasterRunway.RunwayId == runwayId) rpcRunway = rpc.MasterRunway;
        else if (rpc.SlaveRunway.RunwayId == runwayId) rpcRunway = rpc.SlaveRunway;
        else throw new StarsIllegalParameterException("Unknown RPC runway.");

        mRpcRunwayStatuses[rpcRunway].DisplayCourseLines = !mRpcRunwayStatuses[rpcRunway].DisplayCourseLines;
    }
    
    public void ToggleCrdaQualRegion(string airportId, string runwayId)
    {
        var rpc = FindRpc(airportId, runwayId, true) ?? throw new StarsIllegalParameterException("Unknown RPC.");

        if (mRpcModes[rpc] == CrdaMode.Disabled)
        {
            // shouldn't need this check because of the `activeOnly` above, but belt-and-suspenders
            throw new StarsIllegalFunctionException("RPC is not enabled.");
        }

        RpcRunway rpcRunway;

        if (rpc.MasterRunway.RunwayId == runwayId) rpcRunway = rpc.MasterRunway;
        else if (rpc.SlaveRunway.RunwayId == runwayId) rpcRunway = rpc.SlaveRunway;
        else throw new StarsIllegalParameterException("Unknown RPC runway.");

        mRpcRunwayStatuses[rpcRunway].DisplayQualRegion = !mRpcRunwayStatuses[rpcRunway].DisplayQualRegion;
    }

    public void SetCrdaLeaderDirection(string airportId, string runwayId, LeaderDirection leaderDir)
    {
        var rpc = FindRpc(airportId, runwayId, true) ?? throw new StarsIllegalParameterException("Unknown RPC.");
        
        if (mRpcModes[rpc] == CrdaMode.Disabled)
        {
            // shouldn't need this check because of the `activeOnly` above, but belt-and-suspenders
            throw new StarsIllegalFunctionException("RPC is not enabled.");
        }
        
        RpcRunway rpcRunway;

        if (rpc.MasterRunway.RunwayId == runwayId) rpcRunway = rpc.MasterRunway;
        else if (rpc.SlaveRunway.RunwayId == runwayId) rpcRunway = rpc.SlaveRunway;
        else throw new StarsIllegalParameterException("Unknown RPC runway.");
        
        mRpcRunwayStatuses[rpcRunway].LeaderDirection = leaderDir;
    }
    
    /// <summary>
    /// Examines a track to determine if it meets the CRDA qualification criteria for each RPC
    /// that is or has the potential to be qualified (i.e. both "ends" of the RPC are not disabled),
    /// creating a ghost track for each RPC for which the track qualifies, or removing any
    /// existing ghost tracks for tracks that no longer qualify.
    /// </summary>
    public void CheckCrdaStatus(Track track)
    {
        // Track must be a radar track to qualify
        if (!track.IsAssociated || track.AdjustedAltitude == null || track.GroundTrack == null ||
            track.GroundSpeed == null || track.IsCoastPhase2)
        {
            mGhostTrackRepository.Delete(track.Id);
            return;
        }

        GhostTrack? qualified = null;

        // Tracks faster than 350 knots never form a ghost. Below this limit qualified stays null
        // and any existing ghost is deleted further down.
        if (track.GroundSpeed <= MAX_QUALIFICATION_SPEED)
        {
            var qualifyingRpcRunways = new List<RpcRunway>();

            // If the ghost track is allowed to form from this track, then we'll check each
            // configured RPC to see if this track qualifies.
            foreach (var rpc in StarsConfiguration.Rpcs.Where(r => mRpcModes[r] != CrdaMode.Disabled))
            {
                // Check master runway first
                if (mRpcRunwayStatuses[rpc.MasterRunway].GhostingEnabled || track.IsGhostingEnabled)
                {
                    if (mQualificationRegions[rpc.MasterRunway].Contains(track.Location))
                    {
                        // The per-track force flag and the global force mode both skip the
                        // altitude, heading and scratchpad checks. Only containment in the region
                        // still applies.
                        if (track.ForceGhostQualification || mForceCrdaGhostTracks ||
                            CrdaAltitudeAndHeadingQualify(track, rpc.MasterRunway))
                        {
                            qualifyingRpcRunways.Add(rpc.MasterRunway);
                            // Once the master runway qualifies, the slave runway of the same RPC
                            // is skipped, so a single RPC adds at most one candidate runway.
                            continue;
                        }
                    }
                }

                if (mRpcRunwayStatuses[rpc.SlaveRunway].GhostingEnabled || track.IsGhostingEnabled)
                {
                    if (mQualificationRegions[rpc.SlaveRunway].Contains(track.Location))
                    {
                        if (track.ForceGhostQualification || mForceCrdaGhostTracks ||
                            CrdaAltitudeAndHeadingQualify(track, rpc.SlaveRunway))
                        {
                            qualifyingRpcRunways.Add(rpc.SlaveRunway);
                        }
                    }
                }
            }
        
            if (qualifyingRpcRunways.Count != 0)
            {
                // Find the RPC runway for which this aircraft is most closely aligned with for the CRDA
                var qualifyingRpcRunway = qualifyingRpcRunways.OrderBy(r =>
                    NavCalc.HeadingDelta(track.GroundTrack.Value + MagVar,
                        r.TargetReferenceLineHeading)).First();

                var scalingFactor = GeoCalc.LongitudeScalingFactor(qualifyingRpcRunway.TargetReferencePoint);
                
                // Find the RPC pair that contains this runway
                var rpc = StarsConfiguration.Rpcs.Where(r =>
                    r.MasterRunway == qualifyingRpcRunway || r.SlaveRunway == qualifyingRpcRunway).First();

                // Calculate distance and bearing from reference point (they are supposed to represent the projected
                // position on the normal PRM path at the target location)
                var distanceFromRefPoint =
                    qualifyingRpcRunway.TargetReferencePoint.DistanceTo(track.Location, scalingFactor);

                if (mRpcModes[rpc] == CrdaMode.Tie)
                {
                    // Add some additional distance for TIE mode offset
                    distanceFromRefPoint += qualifyingRpcRunway.TieModeOffset * (1.0 / 60.0);
                }

                // This is the track's angular offset from the reference line, measured from the
                // reciprocal of the target heading. Adding it to the image reciprocal heading
                // mirrors the same lateral offset onto the paired course.
                var bearing = qualifyingRpcRunway.TargetReferencePoint.BearingTo(track.Location, scalingFactor,
                                  MagVar) -
                              NavCalc.ReciprocalHeading(qualifyingRpcRunway.TargetReferenceLineHeading);

                var headingFromRefPoint =
                    NavCalc.NormalizeHeading(NavCalc.ReciprocalHeading(qualifyingRpcRunway.ImageReferenceLineHeading) +
                                             bearing);

                // Apply as a radial from the image reference point
                var ghostLocation = qualifyingRpcRunway.ImageReferencePoint.AddVector(distanceFromRefPoint,
                    headingFromRefPoint, scalingFactor, MagVar);

                qualified = new GhostTrack(track,
                    ghostLocation,
                    mRpcModes[rpc] == CrdaMode.Stagger ? rpc.PositionSymbolStagger : rpc.PositionSymbolTie,
                    qualifyingRpcRunway);
            }
        }

        if (qualified is null)
        {
            mGhostTrackRepository.Delete(track.Id);
        }
        else
        {
            // If the existing ghost track for this parent track already exists, update it instead.
            var existing = mGhostTrackRepository.Get(track.Id);

            if (existing is not null)
            {
                // Carry forward properties that just control the visual presentation of the data block.  They
                // aren't used to position the symbols.
                qualified.IsFdb = existing.IsFdb;
                qualified.ScreenLocation = existing.ScreenLocation;
                qualified.IsSuppressed = existing.IsSuppressed;
                mGhostTrackRepository.Update(qualified);
            }
            else
                mGhostTrackRepository.Add(qualified);
        }
    }

    /// <summary>
    /// Checks whether the given track qualifies for the provided rpc runway based on its
    /// heading, altitude, scratchpads and glide path.
    /// </summary>
    private bool CrdaAltitudeAndHeadingQualify(Track track, RpcRunway rpcRunway)
    {
        // Check heading alignment
        if (track.GroundTrack != null &&
            NavCalc.HeadingDelta(track.GroundTrack.Value + MagVar, rpcRunway.TargetReferenceLineHeading) >
            rpcRunway.HeadingTolerance)
        {
            return false;
        }

        // Check altitude
        if (track.AdjustedAltitude == null ||
            track.AdjustedAltitude > rpcRunway.DescentPointAltitude + rpcRunway.AbovePathTolerance ||
            track.AdjustedAltitude < rpcRunway.TargetReferencePointAltitude - rpcRunway.BelowPathTolerance)
        {
            return false;
        }

        // Check scratchpad patterns
        if (rpcRunway.ScratchpadPatterns.Count > 0)
        {
            if (track.Scratchpad1 == null)
                return false;

            if (!rpcRunway.ScratchpadPatterns.Any(p =>
                    track.Scratchpad1.Contains(p, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }
        }

        if (rpcRunway.SecondaryScratchpadPatterns.Count > 0)
        {
            if (track.Scratchpad2 == null)
                return false;

            if (!rpcRunway.SecondaryScratchpadPatterns.Any(p =>
                    track.Scratchpad2.Contains(p, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }
        }

        // Check altitude against glide path
        var distToGo = rpcRunway.TargetReferencePoint.GreatCircleDistanceTo(track.Location);

        // At or beyond the descent point, a track only has to be no lower than the descent
        // altitude minus the tolerance. There is no upper check here beyond the coarse band above.
        if (distToGo >= rpcRunway.DescentPointDistance)
        {
            return track.AdjustedAltitude.Value >=
                   rpcRunway.DescentPointAltitude - rpcRunway.BelowPathTolerance;
        }

        // Otherwise, track must be within the descent path window
        var ratio = distToGo / rpcRunway.DescentPointDistance;
        // This interpolates linearly between the target altitude and the descent altitude.
        // Example: target 1000, descent 3000 at 10 and a track at 5 gives a ratio of 0.5 and a
        // path altitude of 2000.
        var targetAltitudeAtRunway = rpcRunway.TargetReferencePointAltitude +
                                     (rpcRunway.DescentPointAltitude - rpcRunway.TargetReferencePointAltitude) *
                                     ratio;

        if (track.AdjustedAltitude.Value >
            targetAltitudeAtRunway + rpcRunway.AbovePathTolerance)
        {
            return false;
        }

        if (track.AdjustedAltitude.Value <
            targetAltitudeAtRunway - rpcRunway.BelowPathTolerance)
        {
            return false;
        }

        return true;
    }

    private readonly Dictionary<Rpc, CrdaMode> mRpcModes = new();
    private readonly Dictionary<RpcRunway, RpcRunwayStatus> mRpcRunwayStatuses = new();
    private readonly Dictionary<RpcRunway, GeoRegion> mQualificationRegions = new();
    private readonly StarsDisplayContext mDisplayContext;
    private readonly IGhostTrackRepository mGhostTrackRepository;
    private bool mIsDisposed;
    private bool mForceCrdaGhostTracks;

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
