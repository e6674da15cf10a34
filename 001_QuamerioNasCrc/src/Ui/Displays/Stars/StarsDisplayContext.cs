/*
 * Holds the working state of one STARS radar display: the facility, area, position and TCP it
 * works, its sign-in and activity status, the chosen map group, its range-bearing lines and its
 * per-TCP leader directions. The constructor resolves all of these from the display settings. When
 * the stored area or position does not fit, it falls back to the first area or to the first
 * position in that area, and it writes the corrected ids back into the settings. Event handlers
 * react to connection, session and track events by changing position, signing in or out,
 * activating or deactivating. Centre, range, position and map-group changes are copied into the
 * settings and the current pref set, then published on the event bus in this display's event
 * scope. Dispose unregisters from the event bus, so no further events reach the context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tcps;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
using Quamerio.Nas.Data.Navigation;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public class StarsDisplayContext : IDisposable
{
    /// <summary>
    /// Lets Dispose run its unregister step only once, however many times it is called.
    /// </summary>
    private bool mIsDisposed;
    private readonly INavDataRepository mNavDataRepository;
    private readonly ISessionManager mSessionManager;

    public DisplayEngine Engine { get; set; }
    public Artcc Artcc { get; }
    public StarsDisplaySettings Settings { get; }
    public Facility PhysicalFacility { get; private set; }
    public Facility RadarFacility { get; private set; }
    public StarsArea Area { get; private set; }
    public Position Position { get; private set; }
    public string PrimaryAirportIcaoId { get; private set; }
    public double MagVar { get; private set; }
    public string AtisCode { get; set; }
    public bool IsSignedIn { get; private set; }
    public bool IsActive { get; private set; }
    public DateTime? SignedInAt { get; private set; }
    public SectorSpec OurSector { get; private set; }
    public Tcp OurTcp { get; private set; }
    public bool ConsolidatedToOurself { get; set; }

    /// <summary>
    /// Builds a new list on every read from the string form of each consolidated TCP. Later changes
    /// to ConsolidatedTcps are not reflected in a list already returned.
    /// </summary>
    public IReadOnlyCollection<string> ConsolidatedTcpsAsStrings
    {
        get
        {
            var tcps = new List<string>();
            tcps.AddRange(ConsolidatedTcps.Select(t => t.ToString()));
            return new ReadOnlyCollection<string>(tcps);
        }
    }

    public bool BasicallyConsolidated { get; set; }
    public bool ForceFdbForOverflights { get; set; }
    public bool LdbBeaconCodesInhibited { get; set; }
    public bool IsMsawInhibited { get; set; }
    public bool IsCaInhibited { get; set; }
    public object PendingRblAnchor { get; set; }
    public GeoPoint MouseLocation { get; set; }
    public Rectangle NonDcbRenderArea { get; set; }
    public ITcpRepository TcpRepository { get; set; }

    /// <summary>
    /// True only when all 15 RBL slots are filled, which is exactly the case where
    /// AddRangeBearingLine throws.
    /// </summary>
    public bool HaveMaxRangeBearingLines => Array.TrueForAll(RangeBearingLines, r => r != null);

    public int EventScope => Settings.EventScope;
    /// <summary>
    /// The constructor does not assign Engine, so these read-throughs need an engine set before
    /// they are used.
    /// </summary>
    public Size Size => Engine.Size;
    public Size RenderSize => Engine.RenderSize;

    public List<Airport> SsaAirports { get; } = [];
    public Dictionary<int, VideoMap> VideoMaps { get; } = [];
    public StarsMapGroup ActiveMapGroup { get; private set; } = new();
    public GeoPoint VisibilityCenter { get; private set; } = GeoPoint.Zero;
    /// <summary>
    /// Airspace is held only while the display is consolidated to itself.
    /// </summary>
    public bool HasAirspace => ConsolidatedToOurself;

    /// <summary>
    /// Ten general-information text lines, where a null entry stands for an empty line.
    /// </summary>
    public string[] GiTextLines { get; } = new string[10];

    /// <summary>
    /// Keyed by the TCP's string form, so SetLeaderDirection and GetLeaderDirection agree on the
    /// key. A TCP with no entry reads as LeaderDirection.Default.
    /// </summary>
    private readonly Dictionary<string, LeaderDirection> mLeaderDirectionByTcp = [];

    public List<Tcp> CondensedConsolidatedTcps { get; set; } = [];
    public List<Tcp> ConsolidatedTcps { get; set; } = [];
    /// <summary>
    /// Fifteen fixed slots, where null marks a free slot. A slot's index is the RBL ID that
    /// ClearRangeBearingLine takes.
    /// </summary>
    public RblData[] RangeBearingLines { get; } = new RblData[15];
    /// <summary>
    /// Read through Settings on every use, so a switch of pref set takes effect at once.
    /// </summary>
    private PrefSet CurrentPrefSet => Settings.CurrentPrefSet;

    public bool HasKeyboardFocus => Engine.HasKeyboardFocus;

    public StarsDisplayContext(StarsDisplaySettings displaySettings, INavDataRepository navDataRepository,
        ISessionManager sessionManager, ITcpRepository tcpRepository)
    {
        Settings = displaySettings;
        mNavDataRepository = navDataRepository;
        mSessionManager = sessionManager;
        TcpRepository = tcpRepository;

        Artcc = sessionManager.CurrentSession.Artcc;
        // The configured facility must exist in the ARTCC, or construction fails.
        PhysicalFacility = Artcc.FindFacility(Settings.FacilityId)
                           ?? throw new ApplicationException("Facility " + Settings.FacilityId +
                                                             " not found in ARTCC.");

        RadarFacility = Artcc.GetStarsFacility(PhysicalFacility)
                        ?? throw new ApplicationException("Neither " + Settings.FacilityId +
                                                          " nor its parent facility has a STARS configuration.");

        if (string.IsNullOrWhiteSpace(Settings.AreaId))
        {
            throw new ApplicationException("Area ID not set in STARS display " + Settings.Id + ".");
        }

        if (RadarFacility.StarsConfiguration.Areas.Count == 0)
        {
            throw new ApplicationException("STARS facility " + RadarFacility.Id + " has no areas.");
        }

        // TCPs must be built before the GetByUniqueId lookup below.
        TcpRepository.BuildTcps(RadarFacility);

        // An unknown or empty-match area id falls back to the first area. The check above
        // guarantees that index 0 exists.
        Area = RadarFacility.StarsConfiguration.Areas.Find(a => a.Id == Settings.AreaId)
               ?? RadarFacility.StarsConfiguration.Areas[0];
        LdbBeaconCodesInhibited = Area.LdbBeaconCodesInhibited;
        Settings.AreaId = Area.Id;

        // This guard ensures that the First call in the position fallback below always finds a
        // match.
        if (!PhysicalFacility.Positions.Exists(p => p.StarsConfiguration?.AreaId == Settings.AreaId))
        {
            throw new ApplicationException(
                $"Area {Settings.AreaId} in facility {PhysicalFacility.Id} has no positions.");
        }

        // If the saved position is missing or belongs to another area, the first position of the
        // chosen area is used and stored in the settings.
        if (!PhysicalFacility.Positions.Exists(p => p.Id == Settings.PositionId
                                                    && p.StarsConfiguration is not null
                                                    && p.StarsConfiguration.AreaId == Area.Id))
        {
            Settings.PositionId = PhysicalFacility.Positions.First(p => p.StarsConfiguration?.AreaId == Area.Id).Id;
        }

        // After the fallback above, this position is known to have a STARS configuration in the
        // current area.
        Position = PhysicalFacility.Positions.First(p => p.Id == Settings.PositionId);
        OurTcp = TcpRepository.GetByUniqueId(Position.StarsConfiguration.TcpId);
        OurSector = new SectorSpec(RadarFacility.Id, OurTcp.Subset, OurTcp.SectorId);

        if (Settings.IsPrimary)
        {
            mSessionManager.CurrentSession.SetPrimaryPosition(Position);
        }

        // Initialize sets VisibilityCenter and the default centre before the map group is chosen.
        // Registration comes last so that handlers only see a fully built context.
        Initialize();
        ActiveMapGroup = SelectMapGroup();
        PopulateVideoMaps();

        EventBus.Register(this, EventScope);
    }

    /// <summary>
    /// Acts only for a primary display whose session primary position is a STARS position. When the
    /// connection moves away from this display's position to another position in the same facility,
    /// the display follows it.
    /// </summary>
    public void HandleEvent(ConnectionInitiated evt)
    {
        if (!Settings.IsPrimary || mSessionManager.CurrentSession.PrimaryPosition.StarsConfiguration is null)
        {
            return;
        }

        if (evt.PreviousPosition?.Id == Settings.PositionId
            && mSessionManager.CurrentSession.PrimaryPosition.Id != Settings.PositionId
            && mSessionManager.CurrentSession.PrimaryFacility.Id == Settings.FacilityId)
        {
            string newAreaId = mSessionManager.CurrentSession.PrimaryPosition.StarsConfiguration.AreaId;
            // First throws if the new position's area is not among the radar facility's areas.
            StarsArea newArea = RadarFacility.StarsConfiguration.Areas.First(a => a.Id == newAreaId);
            ChangePosition(PhysicalFacility, newArea, mSessionManager.CurrentSession.PrimaryPosition);
        }
    }

    /// <summary>
    /// Follows an active-position change only when the old position is the one this display is on.
    /// Changes to non-STARS positions are ignored.
    /// </summary>
    public void HandleEvent(ActivePositionChanged evt)
    {
        if (evt.NewPosition.StarsConfiguration is null)
        {
            return;
        }

        if (evt.OldPosition.Id != Settings.PositionId)
        {
            return;
        }

        string newAreaId = evt.NewPosition.StarsConfiguration.AreaId;
        StarsArea newArea = RadarFacility.StarsConfiguration.Areas.First(a => a.Id == newAreaId);
        ChangePosition(PhysicalFacility, newArea, evt.NewPosition);
    }

    /// <summary>
    /// Primary displays always sign in on connect. Other displays sign in only when the session's
    /// primary display is non-radar and the session primary position is this display's position.
    /// </summary>
    public void HandleEvent(Connected _)
    {
        if (Settings.IsPrimary || (mSessionManager.CurrentSession.PrimaryDisplayType.IsNonRadar()
                                   && mSessionManager.CurrentSession.IsPrimaryPositionSet
                                   && mSessionManager.CurrentSession.PrimaryPosition.Id == Settings.PositionId))
        {
            SignIn();
        }
    }

    public void HandleEvent(Disconnected _)
    {
        if (IsSignedIn)
        {
            SignOut();
        }
    }

    /// <summary>
    /// The primary display works the session's position, so it is active while the server session is.
    /// </summary>
    public void HandleEvent(ServerSessionActivated _)
    {
        // Requires a prior sign-in, so a display that is not signed in never becomes active
        // through this event.
        if (Settings.IsPrimary && IsSignedIn)
        {
            Activate();
        }
    }

    public void HandleEvent(ServerSessionDeactivated _)
    {
        if (Settings.IsPrimary && IsActive)
        {
            Deactivate();
        }
    }

    public void HandleEvent(StarsTrackDeleted evt)
    {
        // Removes any range-bearing line anchored to the deleted track.
        ClearRangeBearingLines(evt.TrackId);
    }

    public void HandleEvent(SelectedPrefSetChanged _)
    {
        // An off-centre pref set restores its stored centre, or VisibilityCenter if none is
        // stored. Otherwise the display recentres on VisibilityCenter.
        GeoPoint center = CurrentPrefSet.DisplayOffCenter ? CurrentPrefSet.DisplayCenter ?? VisibilityCenter : VisibilityCenter;
        SetCenter(center);
        SetRange(CurrentPrefSet.Range);
    }

    private StarsMapGroup SelectMapGroup()
    {
        // First throws if the position's TCP id is not in the configuration. Map groups are
        // matched against the TCP's string form.
        var tcp = RadarFacility.StarsConfiguration.Tcps.First(t => t.Id == Position.StarsConfiguration.TcpId);
        // Falls back to the first group, then to an empty group, so the result is never null.
        return RadarFacility.StarsConfiguration.MapGroups.Find(g => g.Tcps.Contains(tcp.ToString()))
               ?? RadarFacility.StarsConfiguration.MapGroups.FirstOrDefault()
               ?? new StarsMapGroup();
    }

    /// <summary>
    /// Reruns on every position change, so it clears and rebuilds what it derives. The primary
    /// airport is the airport of the area's first tower list configuration.
    /// </summary>
    private void Initialize()
    {
        Airport primaryAirport = null;
        if (Area.TowerListConfigurations.Count > 0)
        {
            string primaryAirportId = Area.TowerListConfigurations[0].AirportId;
            primaryAirport = mNavDataRepository.GetAirport(primaryAirportId);
            if (primaryAirport is not null)
            {
                PrimaryAirportIcaoId = primaryAirport.IcaoId;
            }
        }

        // The centre is taken from the area's own visibility centre, then the primary airport's
        // location, then GeoPoint.Zero.
        VisibilityCenter = Area.VisibilityCenter ?? primaryAirport?.Location ?? GeoPoint.Zero;

        SsaAirports.Clear();

        foreach (string ssaApt in Area.SsaAirports)
        {
            // Airports the nav data cannot resolve are left out without logging.
            Airport airport = mNavDataRepository.GetAirport(ssaApt);
            if (airport is not null)
            {
                SsaAirports.Add(airport);
            }
        }

        MagVar = mNavDataRepository.GetMagneticVariation(VisibilityCenter);
        // Only fills the centre when the settings have none, so a saved centre survives later
        // position changes.
        Settings.Center ??= VisibilityCenter;
    }

    /// <summary>
    /// Keys maps by STARS ID. Records that are missing are logged, maps without a STARS ID are
    /// skipped, and on a duplicate STARS ID the first one wins. For example, maps A then B with
    /// STARS ID 5 keep A and log B.
    /// </summary>
    private void PopulateVideoMaps()
    {
        VideoMaps.Clear();
        foreach (string id in RadarFacility.StarsConfiguration.VideoMapIds)
        {
            VideoMap videoMap = Artcc.VideoMaps.Find(vm => vm.Id == id);

            if (videoMap is null)
            {
                Log.Error("{FacilityId} STARS video map {VideoMapId} record not found", RadarFacility.Id, id);
                continue;
            }

            if (!videoMap.StarsId.HasValue)
            {
                continue;
            }

            if (VideoMaps.ContainsKey(videoMap.StarsId.Value))
            {
                Log.Error(
                    "{FacilityId} STARS video map {VideoMapId} with STARS ID {StarsId} not added because another map with the same STARS ID has already been added",
                    RadarFacility.Id, id, videoMap.StarsId.Value);
                continue;
            }

            VideoMaps.Add(videoMap.StarsId.Value, videoMap);
        }
    }

    /// <summary>
    /// Stays within the current physical facility and throws for a position without STARS
    /// configuration.
    /// </summary>
    public void ChangePosition(Position position)
    {
        if (position.StarsConfiguration is null)
        {
            throw new ApplicationException("Tried to change to a non-STARS position.");
        }

        string newAreaId = position.StarsConfiguration.AreaId;
        StarsArea newArea = RadarFacility.StarsConfiguration.Areas.First(a => a.Id == newAreaId);
        ChangePosition(PhysicalFacility, newArea, position);
    }

    /// <summary>
    /// The sign-in time is reset on every call, whether or not anything changes.
    /// </summary>
    public void ChangePosition(Facility facility, StarsArea area, Position position)
    {
        bool facilityChanged = facility.Id != PhysicalFacility.Id;
        SignedInAt = DateTime.UtcNow;

        // On a facility change the video maps and TCPs are rebuilt before the TCP lookup below
        // uses them.
        if (facilityChanged)
        {
            PhysicalFacility = facility;
            Settings.FacilityId = facility.Id;
            RadarFacility = Artcc.GetStarsFacility(PhysicalFacility)
                            ?? throw new ApplicationException("Neither " + PhysicalFacility.Id +
                                                              " nor its parent facility has a STARS configuration.");
            PopulateVideoMaps();
            TcpRepository.BuildTcps(RadarFacility);
        }

        bool areaChanged = area.Id != Area.Id;
        if (areaChanged)
        {
            Area = area;
            Settings.AreaId = Area.Id;
            LdbBeaconCodesInhibited = Area.LdbBeaconCodesInhibited;
        }

        Position = position;
        Settings.PositionId = Position.Id;
        OurTcp = TcpRepository.GetByUniqueId(Position.StarsConfiguration.TcpId);
        OurSector = new SectorSpec(RadarFacility.Id, OurTcp.Subset, OurTcp.SectorId);
        // The display's own TCP is taken off the quick-look list.
        CurrentPrefSet.QuickLookedTcps.Remove(OurTcp);

        if (Settings.IsPrimary)
        {
            mSessionManager.CurrentSession.SetPrimaryPosition(Position);
        }

        // Runs after Area is updated, so VisibilityCenter and the SSA airports reflect the new
        // area.
        Initialize();

        if (facilityChanged)
        {
            EventBus.Publish(this, StarsFacilityChanged.Instance, EventScope);
        }

        // On an area change, range rings are reset to the new visibility centre and the display is
        // recentred.
        if (areaChanged)
        {
            EventBus.Publish(this, StarsAreaChanged.Instance, EventScope);
            CurrentPrefSet.RangeRingCenter = VisibilityCenter;
            CurrentPrefSet.RangeRingsOffCenter = false;
            EventBus.Publish(this, RangeRingsChanged.Instance, EventScope);
            SetCenter(VisibilityCenter);
        }

        EventBus.Publish(this, StarsPositionChanged.Instance, EventScope);

        // When a different group is chosen, selected maps outside it are dropped. For example,
        // selected 1, 2 and 7 with group maps 1 and 2 removes 7, and SelectedVideoMapsChanged
        // fires only because something was removed.
        StarsMapGroup newMapGroup = SelectMapGroup();
        if (newMapGroup != ActiveMapGroup)
        {
            ActiveMapGroup = newMapGroup;

            if (CurrentPrefSet.SelectedVideoMapIds.RemoveAll(i => !ActiveMapGroup.MapIds.Contains(i)) > 0)
            {
                EventBus.Publish(this, SelectedVideoMapsChanged.Instance, EventScope);
            }

            EventBus.Publish(this, ActiveMapGroupChanged.Instance, EventScope);
        }
    }

    public void SignIn()
    {
        // Sign-in state is set and published before activation is considered.
        IsSignedIn = true;
        SignedInAt = DateTime.UtcNow;
        EventBus.Publish(this, DisplaySignedIn.Instance, EventScope);

        // Becomes active only if the session counts no active STARS display for this position
        // yet.
        if (mSessionManager.CurrentSession.CountActiveStarsDisplaysByPositionId(Position.Id) == 0)
        {
            Activate();
        }
    }

    public void SignOut()
    {
        // Deactivation, which publishes PositionDeactivated, happens before RBLs are cleared and
        // DisplaySignedOut is published last.
        IsSignedIn = false;
        SignedInAt = null;

        if (IsActive)
        {
            Deactivate();
        }

        ClearRangeBearingLines();
        EventBus.Publish(this, DisplaySignedOut.Instance, EventScope);
    }

    public void Activate()
    {
        // Unlike Deactivate, this publishes no event.
        IsActive = true;
    }

    public void Deactivate()
    {
        IsActive = false;
        EventBus.Publish(this, PositionDeactivated.Instance, EventScope);
    }

    public void IncrementalZoom(double delta)
    {
        // The engine updates Settings.Range, and the new range is then copied into the pref set.
        Engine.IncrementalZoom(Settings, delta);
        CurrentPrefSet.Range = Settings.Range;
        EventBus.Publish(this, RangeChanged.Instance, Settings.EventScope);
    }

    public void ZoomToPoint(double delta, Point point)
    {
        Engine.ZoomToPoint(Settings, delta, point);
        // Zooming to a point can move the centre, so the off-centre flag is recomputed against
        // VisibilityCenter. The centre is stored only when it differs.
        CurrentPrefSet.DisplayOffCenter = !Settings.Center.Equals(VisibilityCenter);
        if (CurrentPrefSet.DisplayOffCenter)
        {
            CurrentPrefSet.DisplayCenter = Settings.Center;
        }

        EventBus.Publish(this, CenterChanged.Instance, Settings.EventScope);

        CurrentPrefSet.Range = Settings.Range;
        EventBus.Publish(this, RangeChanged.Instance, Settings.EventScope);
    }

    public void SetCenter(GeoPoint center)
    {
        // With no engine, the settings centre is left as it was, but the flags are still derived
        // and CenterChanged is still published.
        Engine?.SetCenter(Settings, center);
        CurrentPrefSet.DisplayOffCenter = !Settings.Center.Equals(VisibilityCenter);
        if (CurrentPrefSet.DisplayOffCenter)
        {
            CurrentPrefSet.DisplayCenter = Settings.Center;
        }

        EventBus.Publish(this, CenterChanged.Instance, Settings.EventScope);
    }

    public void SetRange(double range)
    {
        // With no engine, the pref set receives the unchanged Settings.Range.
        Engine?.SetRange(Settings, range);
        CurrentPrefSet.Range = Settings.Range;
        EventBus.Publish(this, RangeChanged.Instance, Settings.EventScope);
    }

    public void ClearGiText()
    {
        for (int i = 0; i < GiTextLines.Length; i++)
        {
            GiTextLines[i] = null;
        }
    }

    public void SetLeaderDirection(Tcp tcp, LeaderDirection direction)
    {
        mLeaderDirectionByTcp[tcp.ToString()] = direction;
    }

    public LeaderDirection GetLeaderDirection(string tcpString)
    {
        return mLeaderDirectionByTcp.GetValueOrDefault(tcpString, LeaderDirection.Default);
    }

    public void ClearTcpLeaderDirections()
    {
        mLeaderDirectionByTcp.Clear();
    }

    /// <summary>
    /// Marks only those track inhibits not already covered by a display-wide inhibit. For a track
    /// with both MSAW and CA inhibited on a display with CA inhibited, only msawSup holds, giving
    /// "*". With neither display-wide inhibit set, the result is "+".
    /// </summary>
    public string GetInhibitedIndicator(Track track)
    {
        string indicator = "";
        bool msawSup = track.IsMsawInhibited && !IsMsawInhibited;
        bool caSup = track.IsCaInhibited && !IsCaInhibited;
        if (msawSup && caSup)
        {
            indicator = "+";
        }
        else if (msawSup)
        {
            indicator = "*";
        }
        else if (caSup)
        {
            indicator += "\u0080";
        }

        return indicator;
    }

    /// <summary>
    /// Fills the lowest free slot, so with slots 0 and 1 in use a new line lands at index 2. Freed
    /// slots are reused before higher ones.
    /// </summary>
    public void AddRangeBearingLine(object itemA, object itemB)
    {
        for (int i = 0; i < RangeBearingLines.Length; i++)
        {
            if (RangeBearingLines[i] is not null)
            {
                continue;
            }
            RangeBearingLines[i] = new RblData(itemA, itemB);
            return;
        }
        throw new StarsCapacityException("Fifteen RBLs already displayed.");
    }

    public void ClearRangeBearingLines()
    {
        for (int i = 0; i < RangeBearingLines.Length; i++)
        {
            RangeBearingLines[i] = null;
        }
    }

    public void ClearRangeBearingLine(int index)
    {
        // An empty slot raises StarsRblIdException. An index outside 0 to 14 fails in the array
        // access itself.
        if (RangeBearingLines[index] is null)
        {
            throw new StarsRblIdException("Invalid RBL ID.");
        }

        RangeBearingLines[index] = null;
    }

    private void ClearRangeBearingLines(string trackId)
    {
        for (int i = 0; i < RangeBearingLines.Length; i++)
        {
            RblData rbl = RangeBearingLines[i];
            if (rbl is null)
            {
                continue;
            }

            // Clears a line when either end is a track with this id. Non-track ends are not
            // matched.
            if (rbl.ItemA is Track ta && ta.Id == trackId || rbl.ItemB is Track tb && tb.Id == trackId)
            {
                RangeBearingLines[i] = null;
            }
        }
    }

    /// <summary>
    /// Subtracts the DCB band from the side it sits on. Top and bottom use its height, left and
    /// right its width. For example, at 1000 by 800 with a 60-high top DCB, the area becomes (0,
    /// 60, 1000, 740). A DcbLocation outside these four cases leaves the previous rectangle.
    /// </summary>
    public void SetNonDcbRenderArea()
    {
        if (!Settings.IsDcbVisible)
        {
            NonDcbRenderArea = new Rectangle(Point.Empty, Size);
            return;
        }

        bool dcbHorizontal = CurrentPrefSet.DcbLocation.IsHorizontal();
        int dcbHeight = DcbButtonShape.FullHeight.Size(dcbHorizontal).Height;
        int dcbWidth = DcbButtonShape.FullHeight.Size(dcbHorizontal).Width;
        switch (CurrentPrefSet.DcbLocation)
        {
            case DcbLocation.Top:
                NonDcbRenderArea = new Rectangle(0, dcbHeight, Size.Width, Size.Height - dcbHeight);
                break;
            case DcbLocation.Bottom:
                NonDcbRenderArea = new Rectangle(0, 0, Size.Width, Size.Height - dcbHeight);
                break;
            case DcbLocation.Left:
                NonDcbRenderArea = new Rectangle(dcbWidth, 0, Size.Width - dcbWidth, Size.Height);
                break;
            case DcbLocation.Right:
                NonDcbRenderArea = new Rectangle(0, 0, Size.Width - dcbWidth, Size.Height);
                break;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }
        
        // Unregisters only on explicit disposal. The flag is set either way.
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
