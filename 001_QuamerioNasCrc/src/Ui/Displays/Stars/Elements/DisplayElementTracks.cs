/*
 * Draws radar targets, history trails, prediction lines, TPA rings and cones, and data blocks for
 * every track on a STARS scope, and routes clicks and beacon-readout keys back to tracks. Each
 * Render rebuilds a per-track metadata cache first. The cache stores screen position, leader
 * direction, special codes, conflict status and the chosen data block format. The drawing passes
 * then read that cache and the text and symbol lists, which are flushed to the engine at the end.
 * A 500 ms timer steps a shared 12-phase counter that drives blinking and time-shared data block
 * fields. Initialize must run before the first frame, because it starts that timer and builds the
 * J-ring geometry.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.NasData;
using System;
using System.Collections.Generic;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Stars.Input.IInputManager;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Common;
using StarsTpaType = Quamerio.Nas.Messaging.Entities.StarsTpaType;
using Quamerio.Nas.Data;
using Quamerio.Nas.Data.Facilities;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;
using Quamerio.Nas.Data.Navigation;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prefs = Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets.PrefSet;
using Timer = System.Timers.Timer;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;
/// <summary>
/// Renders tracks and handles track input for one STARS display context, registered on that
/// context's event scope for position and hardware key events.
/// </summary>
public class DisplayElementTracks : IDisplayElement, IInputSink, IDisposable
{
    /// <summary>
    /// Timer period in milliseconds; twelve phases at this rate make a six-second time-share cycle,
    /// and the blink state flips every tick.
    /// </summary>
    private const int TIME_SHARE_INTERVAL = 500;

    /// <summary>
    /// Nominal target symbol diameter in nautical miles, turned into pixels by GetTargetSymbolSize
    /// and floored by the pixel minimum below.
    /// </summary>
    private const double TARGET_SYMBOL_SIZE_NM = 0.4;
    private const double MIN_TARGET_SYMBOL_SIZE_PIXELS = 14;

    /// <summary>
    /// Diameter in pixels of each history trail dot; it does not change with range.
    /// </summary>
    private const double HISTORY_POINT_SIZE = 8;

    /// <summary>
    /// Z offsets added to mZCoord. A higher value draws above a lower one, so SPC data blocks sit
    /// on top and history dots at the bottom. Adjacent layers are 0.1 apart so that per-dot history
    /// steps of 0.01 stay within their band.
    /// </summary>
    private const double SPC_DATABLOCK_Z_OFFSET = 0.95;
    private const double DATABLOCK_Z_OFFSET = 0.90;
    private const double TARGET_SYMBOL_Z_OFFSET = 0.80;
    private const double SPC_LEADER_LINE_Z_OFFSET = 0.70;
    private const double LEADER_LINE_Z_OFFSET = 0.60;
    private const double PTL_Z_OFFSET = 0.50;
    private const double TPA_LABEL_Z_OFFSET = 0.4;
    private const double TPA_LABEL_MASK_Z_OFFSET = 0.3;
    private const double TPA_GRAPHICS_Z_OFFSET = 0.2;
    private const double HISTORY_Z_OFFSET = 0.1;

    /// <summary>
    /// Drawn as a separate symbol layer behind each position symbol so the symbol stays legible
    /// over map graphics.
    /// </summary>
    private static readonly Color sColorOutline = Color.Black;
    private static readonly Color sColorPointOut = Color.Yellow;
    private static readonly Color sColorTargetSymbol = Color.FromArgb(30, 120, 255);
    private static readonly Color sColorOwnedDataBlock = Color.White;
    private static readonly Color sColorUnownedDataBlock = Color.LimeGreen;
    private static readonly Color sColorHighlightedDataBlock = Color.Cyan;
    private static readonly Color sColorPtls = Color.White;
    /// <summary>
    /// History dot colours from first to fifth point, each darker than the last;
    /// DrawTargetsAndHistories reuses the final colour for any point past the fifth.
    /// </summary>
    private static readonly List<Color> sColorHistoryTrails =
    [
        Color.FromArgb(30, 80, 200),
        Color.FromArgb(70, 70, 170),
        Color.FromArgb(50, 50, 130),
        Color.FromArgb(40, 40, 110),
        Color.FromArgb(30, 30, 90),
    ];

    private bool mIsDisposed;
    private readonly Timer mShareTimer = new() { Interval = TIME_SHARE_INTERVAL };
    /// <summary>
    /// Current time-share phase, cycling 1 to 12. Phases 5–6 and 11–12 swap alternate fields into
    /// the data block, and even phases are blink-off. It starts at 8, so the first tick moves it to
    /// 9.
    /// </summary>
    private int mDataBlockPhase = 8;
    /// <summary>
    /// Base depth for every layer, the negated input priority, so the offsets above stack within
    /// this element's depth band.
    /// </summary>
    private readonly double mZCoord;
    private bool mIsBlinkOff = false;
    private double mScaleFactor = 1;
    /// <summary>
    /// True while F1 or the hardware Beaconator key is held. It forces full data blocks, shows
    /// beacon codes in place of callsigns, and adds callsigns to ADS-B limited blocks.
    /// </summary>
    private bool mBeaconReadoutEnabled;
    /// <summary>
    /// Symbol diameter in pixels from the last DrawTargetsAndHistories pass, reused by
    /// GetClickedTrack for hit testing.
    /// </summary>
    private double mTargetSymbolSize;
    /// <summary>
    /// Unit-radius 120-sided polygon built once in Initialize and scaled per track to the TPA size
    /// when drawn as a J-ring.
    /// </summary>
    private LineStrip mUnitJRing;
    private Color mColorTpaGraphics;

    /// <summary>
    /// Also used, negated, as this element's base Z coordinate in the constructor.
    /// </summary>
    public int InputPriority => StarsDisplay.Z_DEPTH_TRACKS;

    private Prefs CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    private StarsArea Area => mDisplayContext.Area;
    private StarsConfiguration StarsConfiguration => mDisplayContext.RadarFacility.StarsConfiguration;
    private SectorSpec OurSector => mDisplayContext.OurSector;
    private IReadOnlyCollection<Tcp> OurTcps => mDisplayContext.ConsolidatedTcps;
    private DisplayEngine Engine => mDisplayContext.Engine;

    private readonly StarsDisplayContext mDisplayContext;
    private readonly ITrackRepository mTrackRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly INavDataRepository mNavDataRepository;
    private readonly IInputManager mInputManager;
    private readonly IShortTermConflictManager mShortTermConflictManager;
    private readonly IArtccRepository mArtccRepository;

    /// <summary>
    /// Guards Dispose, so the timer is stopped and the J-ring released only when Initialize
    /// actually created them.
    /// </summary>
    private bool mInitialzed = false;

    /// <summary>
    /// Stores the repositories and context, hooks the timer (not yet started), fixes the base depth
    /// and resolves the TPA colour before registering for events. SetColors throws if the
    /// position's colour set is unknown, so construction fails for such a set.
    /// </summary>
    public DisplayElementTracks(StarsDisplayContext displayContext, ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository, INavDataRepository navDataRepository, IInputManager inputManager,
        IShortTermConflictManager shortTermConflictManager, IArtccRepository artccRepository)
    {
        mDisplayContext = displayContext;
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mNavDataRepository = navDataRepository;
        mInputManager = inputManager;
        mShortTermConflictManager = shortTermConflictManager;
        mArtccRepository = artccRepository;

        mShareTimer.Elapsed += ShareTimer_Tick;
        mZCoord = InputPriority * -1;

        SetColors();

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Re-resolves the TPA graphics colour, since a new position may carry a different STARS colour
    /// set.
    /// </summary>
    public void HandleEvent(StarsPositionChanged evt)
    {
        SetColors();
    }

    /// <summary>
    /// Hardware Beaconator press enables beacon readout only when this display has keyboard focus,
    /// and repaints only on the transition so held-key repeats cost nothing.
    /// </summary>
    public void HandleEvent(StarsHardwareKeyPressed evt)
    {
        if (!mDisplayContext.HasKeyboardFocus)
            return;

        switch (evt.Key)
        {
            case StarsSpecialKey.Beaconator:
                if (mBeaconReadoutEnabled == false)
                {
                    mBeaconReadoutEnabled = true;
                    mDisplayContext.Engine.UpdateDisplay();
                }
                break;
        }
    }

    /// <summary>
    /// Release always clears the readout and repaints, so the display cannot be left stuck in
    /// readout mode even if the press was seen twice.
    /// </summary>
    public void HandleEvent(StarsHardwareKeyReleased evt)
    {
        if (!mDisplayContext.HasKeyboardFocus)
            return;

        switch (evt.Key)
        {
            case StarsSpecialKey.Beaconator:
                mBeaconReadoutEnabled = false;
                mDisplayContext.Engine.UpdateDisplay();
                break;
        }
    }

    /// <summary>
    /// Starts the blink/time-share timer and builds the reusable J-ring; it must run before Render
    /// draws a J-ring and before Dispose can release these resources.
    /// </summary>
    public Task Initialize()
    {
        mShareTimer.Start();

        mUnitJRing = Engine.ConstructLineStrip(
            RenderUtils.GenerateRegularPolygonGeoPoints(120, 1),
            mZCoord + TPA_GRAPHICS_Z_OFFSET,
            1,
            LineStyle.Solid
        );

        mInitialzed = true;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Maps the STARS colour set to the J-ring and registered cone colour; TDW and DOD share white,
    /// and any other set throws.
    /// </summary>
    private void SetColors()
    {
        mColorTpaGraphics = mDisplayContext.Position.StarsConfiguration.ColorSet switch
        {
            StarsColorSet.Tcw => Color.FromArgb(90, 180, 255),
            StarsColorSet.Tdw or StarsColorSet.Dod => Color.White,
            _ => throw new ApplicationException($"Unsupported STARS color set: {mDisplayContext.Position.StarsConfiguration.ColorSet}")
        };
    }

    /// <summary>
    /// Runs on the timer thread. It advances the phase, wrapping 12 back to 1, and sets blink-off
    /// on even phases. For example, 12 wraps to 1 (odd, so blink on), then 2 gives blink off, and
    /// so on every 500 ms.
    /// </summary>
    private void ShareTimer_Tick(object sender, EventArgs e)
    {
        mDataBlockPhase++;
        if (mDataBlockPhase > 12)
            mDataBlockPhase = 1;

        mIsBlinkOff = mDataBlockPhase % 2 == 0;
    }

    /// <summary>
    /// One frame: reset the collected text and symbol lists, refresh scaling, rebuild metadata,
    /// then draw layers. The metadata pass must come first because every later pass looks tracks up
    /// by Id in mTrackMetadata and also reads the DataBlockFormat and DataBlockIsFilteredOut values
    /// it writes onto each track.
    /// </summary>
    public void Render()
    {
        mDataBlocks.Clear();
        mSpcDataBlocks.Clear();
        mPositionSymbols.Clear();
        mPositionSymbolOutlines.Clear();

        // Longitude scaling follows the current display center; with no center set, the factor
        // from the previous frame (initially 1) is kept.
        if(mDisplayContext.Settings.Center != null)
        {
            mScaleFactor = mDisplayContext.Settings.Center.LongitudeScalingFactor();
        }

        var tracks = mTrackRepository.GetAll();

        UpdateMetadata(tracks);
        DrawTargetsAndHistories(tracks);
        DrawPtls(tracks);
        DrawTpaGraphics(tracks);
        BuildDataBlocks(tracks);

        // Data blocks are collected during BuildDataBlocks and emitted here in two batches, so SPC
        // blocks land at their higher depth above ordinary blocks.
        Engine.RenderText(mDataBlocks, mZCoord + DATABLOCK_Z_OFFSET, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        Engine.RenderText(mSpcDataBlocks, mZCoord + SPC_DATABLOCK_Z_OFFSET, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);

        // We need to render the outline symbols separately, under the other symbols
        Engine.RenderSymbol(mPositionSymbolOutlines, mZCoord + DATABLOCK_Z_OFFSET - .01, FontType.StarsOutline, CurrentPrefSet.CharSizePositionSymbols);
        Engine.RenderSymbol(mPositionSymbols, mZCoord + DATABLOCK_Z_OFFSET, FontType.Stars, CurrentPrefSet.CharSizePositionSymbols);
    }

    /// <summary>
    /// Track Id to metadata for the current frame; cleared and refilled on every Render and read by
    /// hit testing between frames.
    /// </summary>
    private readonly Dictionary<string, TrackMetadata> mTrackMetadata = [];

    /// <summary>
    /// Replaces the whole cache, so tracks that disappeared since the last frame leave no stale
    /// entries.
    /// </summary>
    private void UpdateMetadata(IEnumerable<Track> tracks)
    {
        mTrackMetadata.Clear();
        foreach (var track in tracks)
        {
            mTrackMetadata[track.Id] = GetMetadata(track);
        }
    }

    /// <summary>
    /// Draws a filled circle for each correlated target and dots for its history. Tracks in coast
    /// phase 2 get neither.
    /// </summary>
    private void DrawTargetsAndHistories(IEnumerable<Track> tracks)
    {
        // Copies the static palette so dimming for this frame never alters the shared colours; at
        // brightness 100 or more the copy is used unchanged.
        var historyTrailColors = sColorHistoryTrails.ToArray();
        if (CurrentPrefSet.BrightnessHst < 100)
        {
            for (int i = 0; i < historyTrailColors.Length; i++)
            {
                historyTrailColors[i] = RenderUtils.ApplyColorBrightness(historyTrailColors[i], CurrentPrefSet.BrightnessHst);
            }
        }

        var targetColor = RenderUtils.ApplyColorBrightness(sColorTargetSymbol, CurrentPrefSet.BrightnessPri);
        // Recomputed each frame from window size and range so it follows zoom, and saved for click
        // hit testing.
        mTargetSymbolSize = GetTargetSymbolSize();
        foreach (var track in tracks)
        {
            if (track.IsCoastPhase2)
                continue;

            var metadata = mTrackMetadata[track.Id];
            // Only correlated tracks get the blue target symbol, and a primary brightness of 0
            // hides it entirely.
            if(track.IsCorrelated && CurrentPrefSet.BrightnessPri > 0)
            {
                Engine.RenderCircle(metadata.ScreenLocation, mZCoord + TARGET_SYMBOL_Z_OFFSET, targetColor, mTargetSymbolSize / 2);
            }

            // History is drawn only for tracks with a data block. At most HistoryCount points are
            // taken, and each later dot steps 0.01 lower in depth so earlier points overlap later
            // ones.
            if(CurrentPrefSet.BrightnessHst > 0 && track.HasDataBlock)
            {
                int i = 0;
                foreach (var historyPoint in track.History.Take(CurrentPrefSet.HistoryCount).Select(h => h.Location))
                {
                    Engine.RenderCircle(Engine.GeoPointToPoint(historyPoint), mZCoord + HISTORY_Z_OFFSET - (i * 0.01), historyTrailColors[Math.Min(i, 4)], HISTORY_POINT_SIZE / 2);
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Converts the nominal 0.4 nm size to pixels. Range divided by half the shorter window side
    /// gives nm per pixel. For an 800 px short side at range 40: 40/400 = 0.1 nm/px, so 0.4/0.1 = 4
    /// px, raised to the 14 px floor. At range 10: 0.025 nm/px gives 16 px.
    /// </summary>
    private double GetTargetSymbolSize()
    {
        var windowSize = Math.Min(mDisplayContext.Size.Width, mDisplayContext.Size.Height);

        var rangeDiameter = this.CurrentPrefSet.Range / (windowSize / 2.0);

        return Math.Max(TARGET_SYMBOL_SIZE_NM / rangeDiameter, MIN_TARGET_SYMBOL_SIZE_PIXELS);
    }

    /// <summary>
    /// Draws predicted track lines from each track's position along its ground track, for
    /// associated tracks with a data block and known speed and track.
    /// </summary>
    private void DrawPtls(IEnumerable<Track> tracks)
    {
        if (CurrentPrefSet.BrightnessTls <= 0)
            return;

        var color = RenderUtils.ApplyColorBrightness(sColorPtls, CurrentPrefSet.BrightnessTls);

        // draw ptls
        foreach (var track in tracks)
        {
            if (!track.IsAssociated || !track.HasDataBlock)
                continue;

            if(track.GroundSpeed == null)
                continue;

            if(track.GroundTrack == null)
                continue;

            // A line is shown if the track asks for one, if the preference set shows all, or if it
            // is our track and own-track lines are enabled.
            if (!track.DisplayPtl && !CurrentPrefSet.PtlAll && (!track.IsOurTrack || CurrentPrefSet.PtlOwn == false))
                continue;

            // Reduces to GroundSpeed × PtlLength / 3600. For example, 240 kt and length 1 gives
            // 0.0667. That equals the 4 nm covered in one minute divided by 60, the same scaling
            // the TPA code passes to AddVector as TpaSize / 60.0.
            double distanceNm = ((double)track.GroundSpeed.Value / 3600 / 60) * (CurrentPrefSet.PtlLength * 60);

            var ptlEndpoint = track.Location.AddVector(distanceNm, (double)track.GroundTrack, mScaleFactor);
            Engine.RenderLine(track.Location, ptlEndpoint, mZCoord + PTL_Z_OFFSET, color, 2);
        }
    }

    /// <summary>
    /// True when we own the track, are its ATPA monitor TCP, or the track explicitly enables
    /// monitor cones or in-trail display; a null owner simply skips the first test.
    /// </summary>
    private bool CanShowTpaMonitorCone(Track track)
    {
        if (track.Owner != null && track.Owner.Matches(OurSector, OurTcps))
            return true;
        if (track.IsOurAtpaMonitorTcp)
            return true;
        if (track.DisplayTpaMonitorCones == true || track.DisplayTpaIntrail == true)
            return true;
        return false;
    }

    /// <summary>
    /// Broader than CanShowTpaMonitorCone: also true for our ATPA alert TCP and for tracks that
    /// explicitly enable alert cones.
    /// </summary>
    private bool CanShowTpaData(Track track)
    {
        if (track.Owner != null && track.Owner.Matches(OurSector, OurTcps))
            return true;
        if (track.IsOurAtpaAlertTcp || track.IsOurAtpaMonitorTcp)
            return true;
        if (track.DisplayTpaAlertCones == true || track.DisplayTpaMonitorCones == true || track.DisplayTpaIntrail == true)
            return true;
        return false;
    }

    /// <summary>
    /// Draws remote ATPA cones and local J-rings or cones. The remote cones need CanShowTpaData,
    /// but the local graphics do not. Everything is skipped when TLS brightness is 0, and coast
    /// phase 2 tracks are skipped.
    /// </summary>
    private void DrawTpaGraphics(IEnumerable<Track> tracks)
    {
        if (CurrentPrefSet.BrightnessTls <= 0)
            return;

        var registeredTpaColor = RenderUtils.ApplyColorBrightness(mColorTpaGraphics, CurrentPrefSet.BrightnessTls);
        var alertRemoteTpaColor = RenderUtils.ApplyColorBrightness(Color.FromArgb(255, 55, 0), CurrentPrefSet.BrightnessTls);
        var cautionTpaColor = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorCaution, CurrentPrefSet.BrightnessTls);

        foreach (var track in tracks)
        {
            if (track.IsCoastPhase2)
                continue;

            if (CanShowTpaData(track))
            {
                switch (track.RemoteTpaType)
                {
                    case StarsTpaType.AtpaMonitorCone:
                        // The && binds first: the monitor cone appears when the preference is on
                        // and this display may show it, or whenever the track explicitly requests
                        // monitor cones.
                        if (CurrentPrefSet.DisplayTpaMonitorCones && CanShowTpaMonitorCone(track) || track.DisplayTpaMonitorCones == true)
                            DrawAtpaCone(track, registeredTpaColor);
                        break;

                    case StarsTpaType.AtpaWarningCone:
                        // Warning and alert cones follow the preference unless the track has
                        // explicitly turned alert cones off; a null track setting counts as on.
                        if (CurrentPrefSet.DisplayTpaAlertCones && (track.DisplayTpaAlertCones == null || track.DisplayTpaAlertCones == true))
                            DrawAtpaCone(track, cautionTpaColor);
                        break;

                    case StarsTpaType.AtpaAlertCone:
                        if (CurrentPrefSet.DisplayTpaAlertCones && (track.DisplayTpaAlertCones == null || track.DisplayTpaAlertCones == true))
                            DrawAtpaCone(track, alertRemoteTpaColor);
                        break;
                }
            }
            // Local TPA graphics. A plain cone is suppressed whenever a remote TPA type is
            // present, so the ATPA cone drawn above takes its place.
            switch (track.TpaType)
            {
                case StarsTpaType.JRing:
                    DrawTpaJRing(track, registeredTpaColor);
                    break;
                case StarsTpaType.Cone:
                    if(track.RemoteTpaType == StarsTpaType.None)
                        DrawTpaCone(track, registeredTpaColor);
                    break;
            }
        }
    }

    /// <summary>
    /// Places the shared unit ring at the track, scaled by TpaSize, then optionally labels it with
    /// the size value.
    /// </summary>
    private void DrawTpaJRing(Track track, Color color)
    {
        Engine.RenderAtGeoPoint(
            mUnitJRing,
            track.Location,
            0,
            track.TpaSize,
            options: new LineStripRenderOptions(
                Color: color
            )
        );

        if (!(track.DisplayTpaSize ?? CurrentPrefSet.DisplayTpaSize))
        {
            return;
        }

        var metadata = mTrackMetadata[track.Id];
        // The label sits on the ring at the heading opposite the leader direction, so it stays
        // clear of the data block. Magnetic variation is passed here, unlike the cone label
        // calculations.
        var labelLocation = mDisplayContext.Engine.GeoPointToPoint(track.Location.AddVector(track.TpaSize / 60.0, NavCalc.ReciprocalHeading(metadata.LeaderDirection.GetHeading()), mScaleFactor, mDisplayContext.MagVar));

        var text = track.TpaSize.ToString();
        var fieldSize = Engine.MeasureText(text, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        var leaderLetterFieldMultipliers = metadata.LeaderDirection.JRingOffsetFactors();
        var leaderLetterFieldOffset = metadata.LeaderDirection.JRingOffsets();
        // Shifts the label by fixed pixel offsets plus fractions of the text size chosen per
        // leader direction, so the text hangs outward from the ring point.
        var location = new Point(
            labelLocation.X + leaderLetterFieldOffset.X + (int)(fieldSize.Width * leaderLetterFieldMultipliers.X),
            labelLocation.Y - leaderLetterFieldOffset.Y - (int)(fieldSize.Height * leaderLetterFieldMultipliers.Y)
        );

        Engine.RenderText(
            text,
            color,
            location,
            mZCoord + TPA_LABEL_Z_OFFSET,
            FontType.Stars,
            CurrentPrefSet.CharSizeDataBlocks
        );
    }

    /// <summary>
    /// Draws a closed triangle reaching TpaSize along the ground track, with a size label at half
    /// length. Without a ground track nothing is drawn.
    /// </summary>
    private void DrawTpaCone(Track track, Color color)
    {
        if(track.GroundTrack == null)
        {
            return;
        }

        // Calculate the end points of the radial lines for the cone using a 4 degree cone spread
        var coneP1 = track.Location.AddVector(track.TpaSize / 60.0, NavCalc.NormalizeHeading(track.GroundTrack.Value + 2), mScaleFactor);
        var coneP2 = track.Location.AddVector(track.TpaSize / 60.0, NavCalc.NormalizeHeading(track.GroundTrack.Value - 2), mScaleFactor);

        // Render cone radials
        List<GeoPoint> points = [track.Location, coneP1, coneP2];
        // The closing flag joins the last point back to the track position, forming the triangle
        // outline.
        Engine.RenderLineStrip(points, mZCoord + TPA_GRAPHICS_Z_OFFSET, color, 1, LineStyle.Solid, true);

        if (!(track.DisplayTpaSize ?? CurrentPrefSet.DisplayTpaSize))
        {
            return;
        }

        // Find midpoint for label location
        var labelLocation = mDisplayContext.Engine.GeoPointToPoint(track.Location.AddVector(track.TpaSize / 60.0 / 2, (double)track.GroundTrack, mScaleFactor));
        var text = track.TpaSize.ToString();
        var fieldSize = Engine.MeasureText(text, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        var location = new Point(
            labelLocation.X - (fieldSize.Width / 2),
            labelLocation.Y - (fieldSize.Height / 2)
        );

        // Black quad two pixels beyond the text on the top and left, drawn at a lower depth than
        // the label, blanks the cone lines behind the number.
        var maskRect = new Rectangle(location.X - 2, location.Y - 2, fieldSize.Width + 6, fieldSize.Height + 6);
        Engine.RenderQuad(maskRect, mZCoord + TPA_LABEL_MASK_Z_OFFSET, Color.Black, borderColor: Color.Empty);

        Engine.RenderText(
            text,
            color,
            location,
            mZCoord + TPA_LABEL_Z_OFFSET,
            FontType.Stars,
            CurrentPrefSet.CharSizeDataBlocks
        );
    }

    /// <summary>
    /// Draws an ATPA cone from the track toward its ATPA target, sized by the allowed separation.
    /// Nothing is drawn if either value is missing or the target track is no longer in the
    /// repository.
    /// </summary>
    private void DrawAtpaCone(Track track, Color color)
    {
        if (track.AtpaAllowedSeparation == null)
            return;

        if (track.AtpaTargetTrackId == null)
            return;

        double allowedSeparation = track.AtpaAllowedSeparation.Value;

        var target = mTrackRepository.Get(track.AtpaTargetTrackId);

        if (target == null)
            return;

        var bearingToTarget = NavCalc.BearingBetween(track.Location, target.Location, mScaleFactor);

        // Calculate the end points of the radial lines for the cone using a 4 degree cone spread
        var coneP1 = track.Location.AddVector(allowedSeparation / 60.0, NavCalc.NormalizeHeading(bearingToTarget + 2), mScaleFactor);
        // The middle point adds a centre radial on the target bearing, which the plain TPA cone
        // does not have.
        var coneMid = track.Location.AddVector(allowedSeparation / 60.0, NavCalc.NormalizeHeading(bearingToTarget), mScaleFactor);
        var coneP2 = track.Location.AddVector(allowedSeparation / 60.0, NavCalc.NormalizeHeading(bearingToTarget - 2), mScaleFactor);

        // Render cone radials
        List<GeoPoint> points = [track.Location, coneP1, coneMid, coneP2];
        Engine.RenderLineStrip(points, mZCoord + TPA_GRAPHICS_Z_OFFSET, color, 1, LineStyle.Solid, true);

        if (!(track.DisplayTpaSize ?? CurrentPrefSet.DisplayTpaSize))
        {
            return;
        }

        if (track.AtpaAllowedSeparation == null)
            return;

        // Find midpoint for label location
        var labelLocation = mDisplayContext.Engine.GeoPointToPoint(track.Location.AddVector((double)track.AtpaAllowedSeparation / 60.0 / 2, bearingToTarget, mScaleFactor));
        var text = track.AtpaAllowedSeparation.Value.ToString();
        var fieldSize = Engine.MeasureText(text, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        var location = new Point(
            labelLocation.X - (fieldSize.Width / 2),
            labelLocation.Y - (fieldSize.Height / 2)
        );

        var maskRect = new Rectangle(location.X - 2, location.Y - 2, fieldSize.Width + 6, fieldSize.Height + 6);
        Engine.RenderQuad(maskRect, mZCoord + TPA_LABEL_MASK_Z_OFFSET, Color.Black, borderColor: Color.Empty);

        Engine.RenderText(
            text,
            color,
            location,
            mZCoord + TPA_LABEL_Z_OFFSET,
            FontType.Stars,
            CurrentPrefSet.CharSizeDataBlocks
        );
    }

    /// <summary>
    /// Per-frame render batches, cleared at the start of Render, filled by the Build methods and
    /// AddPositionSymbol, and emitted at its end.
    /// </summary>
    private readonly List<TextElement> mDataBlocks = [];
    private readonly List<TextElement> mSpcDataBlocks = [];
    private readonly List<SymbolSpec> mPositionSymbols = [];
    private readonly List<SymbolSpec> mPositionSymbolOutlines = [];

    /// <summary>
    /// Dispatches on the format GetMetadata stored on the track earlier in the same frame; coast
    /// phase 2 tracks get no block, and an unknown format throws.
    /// </summary>
    private void BuildDataBlocks(IEnumerable<Track> tracks)
    {
        foreach (var track in tracks)
        {
            if (track.IsCoastPhase2)
                continue;

            switch (track.DataBlockFormat)
            {
                case DataBlockFormat.Limited:
                    BuildLdb(track);
                    break;
                case DataBlockFormat.Partial:
                    BuildPdb(track);
                    break;
                case DataBlockFormat.Full:
                    BuildFdb(track);
                    break;
                default:
                    throw new ApplicationException($"Unsupported data block format: {track.DataBlockFormat}");
            }
        }
    }

    /// <summary>
    /// Limited data block for unassociated tracks. The position symbol is added even when the block
    /// itself is filtered out by altitude.
    /// </summary>
    private void BuildLdb(Track track)
    {
        var metadata = mTrackMetadata[track.Id];
        var ldbBrightness = track.IsHighlighted ? CurrentPrefSet.BrightnessPos : CurrentPrefSet.BrightnessLdb;
        if(ldbBrightness > 0)
        {
            AddPositionSymbol(metadata.ScreenLocation, DetermineUnownedPositionSymbol(track), RenderUtils.ApplyColorBrightness(track.IsHighlighted ? sColorHighlightedDataBlock : sColorUnownedDataBlock, ldbBrightness));
        }

        if (track.DataBlockIsFilteredOut)
            return;

        var isSpcData = metadata.Spcs != StarsSpecialPurposeCodes.None;

        // Altitude field precedence: reported altitude, then "***" when Mode C is inhibited, then
        // "RDR" with no adjusted altitude, else the adjusted altitude. For example, 50 prints as
        // "050".
        string beaconCodeField;
        if (track.ReportedAltitude != null)
            beaconCodeField = track.ReportedAltitude.Value.ToString("000");
        else if (track.IsModeCInhibited)
            beaconCodeField = "***";
        else
            beaconCodeField = (track.AdjustedAltitude == null) ? "RDR" : track.AdjustedAltitude.Value.ToString("000");

        // Beacon code shows unless LDB codes are inhibited, but querying, identing, a per-track
        // request, WHO, readout mode or any SPC forces it.
        var showBeaconCodeAndSpcs =
            (
                !mDisplayContext.LdbBeaconCodesInhibited
                || track.IsQueried
                || track.IsIdenting
                || track.DisplayBeaconCode
                || track.ShowWhoIndicator
                || mBeaconReadoutEnabled
            )
            || isSpcData;

        var showGroundSpeed = track.GroundSpeed != null && (track.IsQueried || track.IsIdenting || track.ShowWhoIndicator);
        // Ground speed in tens of knots; 250 kt becomes 25 and prints as "25".
        var groundSpeed = (track.GroundSpeed ?? 0) / 10;

        var brightness = track.IsHighlighted ? CurrentPrefSet.BrightnessFdb : CurrentPrefSet.BrightnessLdb;
        var color = RenderUtils.ApplyColorBrightness(track.IsHighlighted ? sColorHighlightedDataBlock : sColorUnownedDataBlock, brightness);
        var charSize = Engine.GetCharSize(FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        var lineSpacing = GetLineSpacing();
        // Text top is placed half a character above the leader end so the first text row is
        // centred on it; an SPC row raises the block one more row.
        int leaderEndPointMod = charSize.Height / 2;

        List<TextFragment> symbols = [];

        if (isSpcData)
        {
            bool hasRenderedSpc = false;

            // Lists every flag set in the SPC mask in enum order, joined by "/". Alert codes use
            // the alert colour, others caution, and unacknowledged codes dim on blink-off phases.
            foreach (var spc in Enum.GetValues<StarsSpecialPurposeCodes>())
            {
                if (spc == StarsSpecialPurposeCodes.None)
                    continue;

                if (!metadata.Spcs.HasFlag(spc))
                    continue;

                var spcColor = spc.HasAlertCode() ? StarsDisplay.ColorAlert : StarsDisplay.ColorCaution;
                if (!metadata.SpcAcked && mIsBlinkOff)
                    spcColor = RenderUtils.ApplyColorBrightness(spcColor, 25);

                symbols.Add(new($"{(hasRenderedSpc ? "/" : "")}{spc}", spcColor));
                hasRenderedSpc = true;
            }

            // Empty black fragment that only ends the SPC row, so the following fragments start on
            // a new line.
            symbols.Add(new("", Color.Black, addNewLineToEnd: true));

            // preface spcs
            leaderEndPointMod += lineSpacing + charSize.Height;
        }

        // WHO yields to ID when both apply. The beacon code stays on the same row as whichever tag
        // follows, otherwise it ends its own row.
        var whoIndicator = track.ShowWhoIndicator && !track.IsIdenting;
        if (showBeaconCodeAndSpcs)
        {
            if (track.BeaconCode != null)
            {
                symbols.Add(new(track.BeaconCode.Value.ToString("0000"), color, addNewLineToEnd: !whoIndicator && !track.IsIdenting));
            }
        }

        if (whoIndicator)
        {
            symbols.Add(new("WHO", mIsBlinkOff ? RenderUtils.ApplyColorBrightness(color, 25) : color, addNewLineToEnd: true));
        }
        else if (track.IsIdenting)
        {
            symbols.Add(new("ID", mIsBlinkOff ? RenderUtils.ApplyColorBrightness(color, 25) : color, addNewLineToEnd: true));
        }

        // With the speed hidden this leaves a trailing space, which Trim removes. For example,
        // "050 25" or just "050".
        var groundSpeedFormatted = $"{beaconCodeField} {(showGroundSpeed ? groundSpeed.ToString("00") : "")}";
        symbols.Add(new(groundSpeedFormatted.Trim(), color, addNewLineToEnd: true));

        if (mBeaconReadoutEnabled && track.IsAdsb)
        {
            symbols.Add(new(track.AircraftId, color, addNewLineToEnd: true));
        }

        // Add the data block
        var ldrStartDistance = metadata.LeaderDirection.LeaderStartDistance();
        var ldrDirection = metadata.LeaderDirection.GetHeading();
        // Each leader length step is 15 pixels less 4, so length 2 gives 26 and length 0 draws no
        // line at all.
        var ldrLength = CurrentPrefSet.LeaderLength == 0 ? 0 : CurrentPrefSet.LeaderLength * 15 - 4;
        var ldrEndDistance = ldrStartDistance + ldrLength;

        // Screen Y grows downward, so the Y delta is subtracted to keep the heading's north
        // pointing up.
        NavCalc.GetDeltas(ldrStartDistance, ldrDirection, out var startXDist, out var startYDist);
        var leaderStart = new Point(metadata.ScreenLocation.X + (int)startXDist, metadata.ScreenLocation.Y - (int)startYDist);

        NavCalc.GetDeltas(ldrEndDistance, ldrDirection, out var endXDist, out var endYDist);
        var leaderEnd = new Point(metadata.ScreenLocation.X + (int)endXDist, metadata.ScreenLocation.Y - (int)endYDist);

        if (brightness > 0)
        {
            if (ldrLength > 0)
            {
                var leaderLineZCoord = mZCoord + (isSpcData ? SPC_LEADER_LINE_Z_OFFSET : LEADER_LINE_Z_OFFSET);
                Engine.RenderLine(leaderStart, leaderEnd, leaderLineZCoord, color);
            }

            // For leaders pointing left, rows are right-justified and the block is shifted left by
            // its width plus a 2 px gap, so its right edge meets the leader end.
            if (metadata.LeaderDirection.IsLeftSideStars())
            {
                TextJustifier.RightJustify(symbols);
                var lineWidth = Engine.MeasureText(symbols, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks, lineSpacing).Width;
                var location = new Point(leaderEnd.X - 2 - lineWidth, leaderEnd.Y - leaderEndPointMod - 1);
                var textElement = TextElement.Create(symbols, location, lineSpacing);
                if (isSpcData)
                {
                    mSpcDataBlocks.Add(textElement);
                }
                else
                {
                    mDataBlocks.Add(textElement);
                }
            }
            else
            {
                var location = new Point(leaderEnd.X + 2, leaderEnd.Y - leaderEndPointMod - 1);
                var textElement = TextElement.Create(symbols, location, lineSpacing);
                if (isSpcData)
                {
                    mSpcDataBlocks.Add(textElement);
                }
                else
                {
                    mDataBlocks.Add(textElement);
                }
            }
        }
    }

    /// <summary>
    /// Partial data block for associated tracks we do not control. Without a flight plan nothing is
    /// drawn, not even the position symbol.
    /// </summary>
    private void BuildPdb(Track track)
    {
        var flightPlan = mFlightPlanRepository.Get(track.AircraftId);

        if(flightPlan == null)
        {
            return;
        }

        var metadata = mTrackMetadata[track.Id];
        var ldbBrightness = track.IsHighlighted ? CurrentPrefSet.BrightnessPos : CurrentPrefSet.BrightnessLdb;

        if (ldbBrightness > 0)
        {
            // The symbol is taken from the owner's position symbol, and it is omitted when the
            // owner has none.
            if (track.OwnerPositionSymbol != null)
            {
                AddPositionSymbol(metadata.ScreenLocation, track.OwnerPositionSymbol.Value, RenderUtils.ApplyColorBrightness(track.IsHighlighted ? sColorHighlightedDataBlock : sColorUnownedDataBlock, ldbBrightness));
            }
        }

        if (track.DataBlockIsFilteredOut)
            return;

        DetermineHandoffInfo(track, out var externalHandoffString, out var handoffCharacter, out var isHandoffBlinking);
        var groundSpeed = (track.GroundSpeed ?? 0) / 10;
        // An identing track is pinned to phase 1, so it always shows the plain altitude layout and
        // never time-shares.
        var sharePhase = track.IsIdenting ? 1 : mDataBlockPhase;

        var arrivalAirport = mNavDataRepository.GetAirport(flightPlan.Destination);
        // Prefers the airport's FAA id and falls back to the raw destination string when no
        // airport is found.
        var arrivalAirportString = arrivalAirport?.FaaId ?? flightPlan.Destination;
        GetScratchpads(track, arrivalAirportString, out var spadZeroText, out var spadOneText);

        var boxEchoDisplay = handoffCharacter ?? "";
        string aircraftBoxAltitude, aircraftBoxScratchpad;
        // Main altitude box: "CST" while coasting, then reported altitude with "*", blank for
        // unsupported tracks, "RDR" without altitude, "***" when Mode C is inhibited, else the
        // adjusted altitude. The marker column otherwise shows the handoff character.
        if (track.IsCoasting)
        {
            aircraftBoxAltitude = "CST";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else if (track.ReportedAltitude != null)
        {
            aircraftBoxAltitude = track.ReportedAltitude.Value.ToString("000");
            aircraftBoxScratchpad = "*";
        }
        else if (track.IsUnsupported)
        {
            aircraftBoxAltitude = "";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else if (track.AdjustedAltitude == null)
        {
            aircraftBoxAltitude = "RDR";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else if (track.IsModeCInhibited)
        {
            aircraftBoxAltitude = "***";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else
        {
            aircraftBoxAltitude = track.AdjustedAltitude.Value.ToString("000");
            aircraftBoxScratchpad = boxEchoDisplay;
        }

        string outBoxText, scratchpadOneBoxText;
        // Field shown in phases 5–6. A conflict keeps the altitude, otherwise scratchpad 1 wins,
        // then scratchpad 2 marked "+", then altitude. For example, scratchpad 1 "ABC" shows "ABC"
        // in those phases while other phases show the altitude.
        if (metadata.ConflictStatus != ConflictStatus.None)
        {
            outBoxText = aircraftBoxAltitude;
            scratchpadOneBoxText = boxEchoDisplay;
        }
        else if (spadZeroText != null)
        {
            outBoxText = spadZeroText;
            scratchpadOneBoxText = boxEchoDisplay;
        }
        else if (spadOneText != null)
        {
            outBoxText = spadOneText;
            scratchpadOneBoxText = "+";
        }
        else if (track.ReportedAltitude != null)
        {
            outBoxText = aircraftBoxAltitude;
            scratchpadOneBoxText = "*";
        }
        else
        {
            outBoxText = aircraftBoxAltitude;
            scratchpadOneBoxText = boxEchoDisplay;
        }

        string altitudeBoxText, scratchpadZeroBoxText;
        // Field shown in phases 11–12. A conflict keeps the altitude, then an external handoff
        // string, then scratchpad 2 marked "+", then scratchpad 1, then altitude. The order
        // differs from the phase 5–6 box so both scratchpads can appear within one cycle.
        if (metadata.ConflictStatus != ConflictStatus.None)
        {
            altitudeBoxText = aircraftBoxAltitude;
            scratchpadZeroBoxText = boxEchoDisplay;
        }
        else if (externalHandoffString != null)
        {
            altitudeBoxText = externalHandoffString;
            scratchpadZeroBoxText = boxEchoDisplay;
        }
        else if (spadOneText != null)
        {
            altitudeBoxText = spadOneText;
            scratchpadZeroBoxText = "+";
        }
        else if (spadZeroText != null)
        {
            altitudeBoxText = spadZeroText;
            scratchpadZeroBoxText = boxEchoDisplay;
        }
        else if (track.ReportedAltitude != null)
        {
            altitudeBoxText = aircraftBoxAltitude;
            scratchpadZeroBoxText = "*";
        }
        else
        {
            altitudeBoxText = aircraftBoxAltitude;
            scratchpadZeroBoxText = boxEchoDisplay;
        }

        var blockSb = new StringBuilder();

        // Speed and category suffix; the area can suppress ground speed in partial blocks. "V"
        // marks a VFR plan, "E" an overflight, and a space otherwise.
        if (track.GroundSpeed != null && !Area.PdbGroundSpeedInhibited)
        {
            blockSb.Append(groundSpeed.ToString("00"));
        }

        if (!track.IsIdenting)
        {
            var vfrIndicatator = flightPlan.ParsedAltitude.IsVfr ? "V" : track.IsOverflight ? "E" : " ";
            blockSb.Append($"{vfrIndicatator}{track.Category}");
        }

        // Boxes pad to the scratchpad width so the marker and suffix columns stay aligned across
        // phases. For example, "50" would pad to "50 " at width 3.
        int width = StarsConfiguration.Allow4CharacterScratchpad ? 4 : 3;
        aircraftBoxAltitude = aircraftBoxAltitude.PadRight(width, ' ');
        outBoxText = outBoxText.PadRight(width, ' ');
        altitudeBoxText = altitudeBoxText.PadRight(width, ' ');
        // The ",1" alignment reserves one column for the marker and ",-5" left-pads the suffix to
        // five. While identing the suffix is left unpadded so "ID" can follow on the same row.
        string symbol =
            sharePhase switch
            {
                5 or 6 => $"{outBoxText}{scratchpadOneBoxText,1}{blockSb,-5}",
                11 or 12 => $"{altitudeBoxText}{scratchpadZeroBoxText,1}{blockSb,-5}",
                _ => track.IsIdenting ? $"{aircraftBoxAltitude}{aircraftBoxScratchpad,1}{blockSb}" : $"{aircraftBoxAltitude}{aircraftBoxScratchpad,1}{blockSb,-5}"
            };
        var displayString = symbol;

        if (!track.IsIdenting)
        {
            displayString = displayString.Trim();
        }

        // Highlighted blocks use full data block brightness, the rest limited data block
        // brightness, also gating whether the block is drawn.
        var brightness = track.IsHighlighted ? CurrentPrefSet.BrightnessFdb : CurrentPrefSet.BrightnessLdb;
        var color = RenderUtils.ApplyColorBrightness(track.IsHighlighted ? sColorHighlightedDataBlock : sColorUnownedDataBlock, brightness);

        List<TextFragment> symbols = [
            new(displayString, color, addNewLineToEnd: !track.IsIdenting),
        ];

        if (track.IsIdenting)
        {
            symbols.Add(new("ID", mIsBlinkOff ? RenderUtils.ApplyColorBrightness(color, 25) : color, addNewLineToEnd: true));
        }

        var ldrStartDistance = metadata.LeaderDirection.LeaderStartDistance();
        var ldrDirection = metadata.LeaderDirection.GetHeading();
        var ldrLength = CurrentPrefSet.LeaderLength == 0 ? 0 : CurrentPrefSet.LeaderLength * 15 - 4;
        var ldrEndDistance = ldrStartDistance + ldrLength;

        NavCalc.GetDeltas(ldrStartDistance, ldrDirection, out var startXDist, out var startYDist);
        var leaderStart = new Point(metadata.ScreenLocation.X + (int)startXDist, metadata.ScreenLocation.Y - (int)startYDist);

        NavCalc.GetDeltas(ldrEndDistance, ldrDirection, out var endXDist, out var endYDist);
        var leaderEnd = new Point(metadata.ScreenLocation.X + (int)endXDist, metadata.ScreenLocation.Y - (int)endYDist);

        if (brightness > 0)
        {
            var lineSpacing = GetLineSpacing();

            if (ldrLength > 0)
            {
                Engine.RenderLine(leaderStart, leaderEnd, mZCoord + LEADER_LINE_Z_OFFSET, color, 1, style: LineStyle.Solid);
            }

            // Same vertical centring rule as the limited block, without an SPC row adjustment,
            // since partial blocks do not list SPCs.
            var offset = Engine.GetCharSize(FontType.Stars, CurrentPrefSet.CharSizeDataBlocks).Height / 2;

            if (metadata.LeaderDirection.IsLeftSideStars())
            {
                TextJustifier.RightJustify(symbols);
                int lineWidth = Engine.MeasureText(symbols, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks, lineSpacing).Width;
                var location = new Point(leaderEnd.X - 2 - lineWidth, leaderEnd.Y - offset - 1);
                mDataBlocks.Add(TextElement.Create(symbols, location, lineSpacing)); ;
            }
            else
            {
                var location = new Point(leaderEnd.X + 2, leaderEnd.Y - offset - 1);
                mDataBlocks.Add(TextElement.Create(symbols, location, lineSpacing)); ;
            }
        }
    }

    /// <summary>
    /// Full data block for owned, forced, pointed-out, handed-off, quick-looked and similar tracks.
    /// Without a flight plan nothing is drawn.
    /// </summary>
    private void BuildFdb(Track track)
    {
        var flightPlan = mFlightPlanRepository.Get(track.AircraftId);

        if (flightPlan == null)
        {
            return;
        }

        var metadata = mTrackMetadata[track.Id];

        DetermineHandoffInfo(track, out var externalHandoffString, out var handoffCharacter, out var isHandoffBlinking);
        // A pending pointout to one of our TCPs blinks the block the same way an incoming handoff
        // does.
        if (track.Pointout != null && OurTcps.Contains(track.Pointout.Recipient) && track.Pointout.IsPending)
        {
            isHandoffBlinking = true;
        }

        var isPointedOut = track.IsForcedPointout || track.IsRecentlyAcceptedIncomingPointout || (track.Pointout != null && OurTcps.Contains(track.Pointout.Recipient) && track.Pointout.IsPending);
        // Position symbol brightness: the position setting for tracks we own, highlight, receive,
        // previously owned or that are pointed out, otherwise the other-tracks setting.
        var extraBrightness = track.IsOurTrack || track.IsHighlighted || track.IsIncomingHandoffTo(OurSector, OurTcps) || track.WasPreviouslyOwned || isPointedOut ? CurrentPrefSet.BrightnessPos : CurrentPrefSet.BrightnessOth;
        // Data block brightness by the same test, but choosing between the full data block and
        // other-tracks settings.
        var brightness = track.IsOurTrack || isPointedOut || track.IsHighlighted || track.IsIncomingHandoffTo(OurSector, OurTcps) || track.WasPreviouslyOwned ? CurrentPrefSet.BrightnessFdb : CurrentPrefSet.BrightnessOth;

        // Highlighted is cyan. Tracks that are ours in any sense or quick-looked with plus are
        // white, or yellow for a forced pointout. All others are green, or yellow when pointed
        // out.
        var baseFdbColor = (!track.IsHighlighted)
            ? (!(track.IsOurTrack || track.WasPreviouslyOwned || track.IsIncomingHandoffTo(OurSector, OurTcps) || CurrentPrefSet.QuickLookAllPlus || (track.Owner != null && CurrentPrefSet.QuickLookedTcpsPlus.Exists(tcp => track.Owner.Matches(mDisplayContext.RadarFacility.Id, tcp)))) ? (isPointedOut ? sColorPointOut : sColorUnownedDataBlock) : (track.IsForcedPointout ? sColorPointOut : sColorOwnedDataBlock))
            : sColorHighlightedDataBlock;
        var fullColorBrightness = RenderUtils.ApplyColorBrightness(baseFdbColor, brightness);

        // Handoff blinking dims the whole block to 25% on blink-off phases; other blink sources
        // below skip their own dimming in that case so it is not applied twice.
        if (isHandoffBlinking && mIsBlinkOff)
            fullColorBrightness = RenderUtils.ApplyColorBrightness(fullColorBrightness, 25);

        if (extraBrightness > 0 && track.OwnerPositionSymbol != null)
        {
            var baseColor = (track.IsOurTrack || track.WasPreviouslyOwned || track.IsIncomingHandoffTo(OurSector, OurTcps)) ? (track.IsHighlighted ? sColorHighlightedDataBlock : sColorOwnedDataBlock) : (isPointedOut ? sColorPointOut : (track.IsHighlighted ? sColorHighlightedDataBlock : sColorUnownedDataBlock));
            baseColor = RenderUtils.ApplyColorBrightness(baseColor, extraBrightness);

            if (isHandoffBlinking && mIsBlinkOff)
                baseColor = RenderUtils.ApplyColorBrightness(baseColor, 25);

            AddPositionSymbol(metadata.ScreenLocation, (char)track.OwnerPositionSymbol, baseColor);
        }

        if (track.DataBlockIsFilteredOut)
            return;

        var groundSpeed = (track.GroundSpeed ?? 0) / 10;
        var sharePhase = track.IsIdenting ? 1 : mDataBlockPhase;
        var isSpcData = metadata.Spcs != StarsSpecialPurposeCodes.None;
        var inhibitedString = mDisplayContext.GetInhibitedIndicator(track);
        // During beacon readout the four-digit code replaces the callsign; otherwise the callsign
        // gets its voice type tag appended.
        var aircraftIdOrBeaconCode = mBeaconReadoutEnabled && track.BeaconCode != null ? track.BeaconCode.Value.ToString("0000") : track.AircraftId + track.VoiceType.GetAircraftIdTag();
        // One trailing column holds the inhibit indicator, or a space that is later trimmed when
        // no pointout text follows.
        var aircraftIdField = $"{aircraftIdOrBeaconCode}{(string.IsNullOrEmpty(inhibitedString) ? " " : inhibitedString)}";

        var arrivalAirport = mNavDataRepository.GetAirport(flightPlan.Destination);
        var arrivalAirportString = arrivalAirport?.FaaId ?? flightPlan.Destination;
        GetScratchpads(track, arrivalAirportString, out var spadZeroText, out var spadOneText);

        var boxEchoDisplay = handoffCharacter ?? "";
        string aircraftBoxAltitude, aircraftBoxScratchpad;
        if (track.IsCoasting)
        {
            aircraftBoxAltitude = "CST";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else if (track.ReportedAltitude != null)
        {
            aircraftBoxAltitude = track.ReportedAltitude.Value.ToString("000");
            aircraftBoxScratchpad = "*";
        }
        else if (track.IsUnsupported)
        {
            aircraftBoxAltitude = "";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else if (track.AdjustedAltitude == null)
        {
            aircraftBoxAltitude = "RDR";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else if (track.IsModeCInhibited)
        {
            aircraftBoxAltitude = "***";
            aircraftBoxScratchpad = boxEchoDisplay;
        }
        else
        {
            aircraftBoxAltitude = track.AdjustedAltitude.Value.ToString("000");
            aircraftBoxScratchpad = boxEchoDisplay;
        }

        string outBoxText, scratchpadOneBoxText;
        if (metadata.ConflictStatus != ConflictStatus.None)
        {
            outBoxText = aircraftBoxAltitude;
            scratchpadOneBoxText = boxEchoDisplay;
        }
        else if (spadZeroText != null)
        {
            outBoxText = spadZeroText;
            scratchpadOneBoxText = boxEchoDisplay;
        }
        else if (spadOneText != null)
        {
            outBoxText = spadOneText;
            scratchpadOneBoxText = "+";
        }
        else if (track.ReportedAltitude != null)
        {
            outBoxText = aircraftBoxAltitude;
            scratchpadOneBoxText = "*";
        }
        else
        {
            outBoxText = aircraftBoxAltitude;
            scratchpadOneBoxText = boxEchoDisplay;
        }

        string altitudeBoxText, scratchpadZeroBoxText;
        if (metadata.ConflictStatus != ConflictStatus.None)
        {
            altitudeBoxText = aircraftBoxAltitude;
            scratchpadZeroBoxText = boxEchoDisplay;
        }
        else if (externalHandoffString != null)
        {
            altitudeBoxText = externalHandoffString;
            scratchpadZeroBoxText = boxEchoDisplay;
        }
        else if (spadOneText != null)
        {
            altitudeBoxText = spadOneText;
            scratchpadZeroBoxText = "+";
        }
        else if (spadZeroText != null)
        {
            altitudeBoxText = spadZeroText;
            scratchpadZeroBoxText = boxEchoDisplay;
        }
        else if (track.ReportedAltitude != null)
        {
            altitudeBoxText = aircraftBoxAltitude;
            scratchpadZeroBoxText = "*";
        }
        else
        {
            altitudeBoxText = aircraftBoxAltitude;
            scratchpadZeroBoxText = boxEchoDisplay;
        }

        var vfrIndicatator = flightPlan.ParsedAltitude.IsVfr ? "V" : track.IsOverflight ? "E" : " ";

        // Unlike the partial block, ground speed is always included here, followed by the VFR or
        // overflight marker and category unless identing.
        var blockSb = new StringBuilder(groundSpeed.ToString("00"));
        if (!track.IsIdenting)
        {
            blockSb.Append(vfrIndicatator);
            blockSb.Append(track.Category);
        }
        string blockText = blockSb.ToString();

        string censoredAircraftType;
        if (!string.IsNullOrEmpty(flightPlan.AircraftType))
        {
            // At most four characters of the aircraft type, so "ABCDE" shows "ABCD"; with no type
            // the speed suffix is shown instead.
            censoredAircraftType = flightPlan.AircraftType[..Math.Min(flightPlan.AircraftType.Length, 4)];
        }
        else
        {
            censoredAircraftType = blockText;
        }

        string displayAltitude;
        // Requested altitude appears when the track asks for it, or when the area enables it for
        // flight plans with an altitude that depart from an internal airport of this facility. For
        // example, 120 shows as "R120".
        if (track.DisplayRequestedAltitude || (Area.DisplayRequestedAltInFdb && flightPlan.ParsedAltitude.Altitude != null && !string.IsNullOrEmpty(flightPlan.Departure) && mNavDataRepository.GetAirport(flightPlan.Departure) is { FaaId: not null } departureAirport && StarsConfiguration.InternalAirports.Contains(departureAirport.FaaId)))
        {
            displayAltitude = $"R{flightPlan.ParsedAltitude.Altitude.GetValueOrDefault():000}";
        }
        else
        {
            displayAltitude = blockText;
        }

        int width = StarsConfiguration.Allow4CharacterScratchpad ? 4 : 3;
        aircraftBoxAltitude = aircraftBoxAltitude.PadRight(width, ' ');
        outBoxText = outBoxText.PadRight(width, ' ');
        altitudeBoxText = altitudeBoxText.PadRight(width, ' ');

        string symbol =
            sharePhase switch
            {
                5 or 6 => $"{outBoxText}{scratchpadOneBoxText,1}{censoredAircraftType,-5}",
                11 or 12 => $"{altitudeBoxText}{scratchpadZeroBoxText,1}{displayAltitude,-5}",
                _ => track.IsIdenting ? $"{aircraftBoxAltitude}{aircraftBoxScratchpad,1}{blockText}" : $"{aircraftBoxAltitude}{aircraftBoxScratchpad,1}{blockText,-5}"
            };

        // Fourth row, starting as six blank columns; entries added below are picked per share
        // phase by ValueForSharePhase.
        var fourthLine = new DatablockField("      ", fullColorBrightness);

        // The track's actual code is flagged only when the plan has an assigned code that differs
        // and the code is not a special-purpose code.
        var isUsingBeaconCodeInSecondRow = !metadata.BeaconCodeIsSpc && flightPlan.AssignedBeaconCode != null && track.BeaconCode != null && track.BeaconCode != flightPlan.AssignedBeaconCode;
        var isDuplicateBeacon = track.BeaconCode != null && track.IsDuplicateBeaconCode && !track.IsDuplicateBeaconInhibited;

        // In-trail separation needs TPA data permission, the preference, no explicit opt-out on
        // the track, and an ATPA target.
        var tpaDisplayAllowed = CanShowTpaData(track) && CurrentPrefSet.DisplayTpaIntrail && (track.DisplayTpaIntrail == null || track.DisplayTpaIntrail == true) && track.AtpaTargetTrackId != null;

        var alertRemoteTpaColor = RenderUtils.ApplyColorBrightness(Color.FromArgb(255, 55, 0), CurrentPrefSet.BrightnessTls);
        var cautionTpaColor = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorCaution, CurrentPrefSet.BrightnessTls);
        if (track.AtpaTargetTrackId != null && tpaDisplayAllowed)
        {
            var target = mTrackRepository.Get(track.AtpaTargetTrackId);
            if (target != null)
            {
                double separation = target.Location.GreatCircleDistanceTo(track.Location);
                // Separation to the target is shown with two decimals only below 100, coloured for
                // the remote warning or alert state. For example, 3.456 shows "3.46".
                if (separation < 100)
                {
                    string separationString = new($"{separation:N2}  ");
                    var separationColor = fullColorBrightness;
                    if (track.RemoteTpaType == StarsTpaType.AtpaWarningCone)
                        separationColor = cautionTpaColor;
                    if (track.RemoteTpaType == StarsTpaType.AtpaAlertCone)
                        separationColor = alertRemoteTpaColor;
                    fourthLine.AddValue(separationString, separationColor);
                }
            }
        }

        if (track.DisplayTpaAlertCones == false)
            fourthLine.AddValue("*TPA  ");

        // draw DB
        if (isDuplicateBeacon)
        {
            fourthLine.AddValue(new("DB    "));
        }

        // if we are told to display the assigned code, then put the assigned code into line 2.
        if (isUsingBeaconCodeInSecondRow)
        {
            fourthLine.AddValue(new($"{track.BeaconCode!.Value:0000}  "));
        }

        string scratchpadTwoField;
        bool isSecondLineBlinking;
        // Second-row field: the assigned beacon code, blinking, when the track squawks a different
        // one; else the assigned altitude, for example 110 as "A110"; else four blanks.
        if (isUsingBeaconCodeInSecondRow)
        {
            scratchpadTwoField = flightPlan.AssignedBeaconCode!.Value.ToString("0000") ?? "";
            isSecondLineBlinking = true;
        }
        else if (track.AssignedAltitude != null)
        {
            scratchpadTwoField = $"A{track.AssignedAltitude.Value:000}";
            isSecondLineBlinking = false;
        }
        else
        {
            scratchpadTwoField = "    ";
            isSecondLineBlinking = false;
        }

        var pointout = "";
        bool pointoutBlink = false;
        // Pointout text. An incoming pending pointout shows "PO". For an outgoing one from our
        // owned track, a rejection shows a blinking "UN", and acceptance blinks "PO" for 5
        // seconds. After that the acceptance time is cleared on the track. An outstanding pointout
        // shows "PO" plus the recipient.
        if (track.Pointout != null)
        {
            if (OurTcps.Contains(track.Pointout.Recipient))
            {
                pointout = track.Pointout.IsPending ? "PO" : "";
            }
            else if (track.Owner != null && track.Owner.Matches(OurSector, OurTcps))
            {
                if (track.Pointout.IsRejected)
                {
                    pointout = "UN";
                    pointoutBlink = true;
                }
                else if (track.Pointout.IsAccepted)
                {
                    if (track.OutgoingPointoutAcceptedAt != null && (DateTime.UtcNow - track.OutgoingPointoutAcceptedAt.Value).TotalSeconds <= 5)
                    {
                        pointout = "PO";
                        pointoutBlink = true;
                    }
                    else
                    {
                        track.OutgoingPointoutAcceptedAt = null;
                    }
                }
                else // Outstanding
                {
                    pointout = $"PO{track.Pointout.Recipient}";
                }
            }
        }
        else if (track.Owner != null && track.HandoffPeer != null && track.HandoffRedirectedBy != null)
        {
            if (track.Owner.Matches(OurSector, OurTcps) || track.HandoffPeer.Matches(OurSector, OurTcps) || track.HandoffRedirectedBy.Matches(OurSector, OurTcps))
            {
                pointout = "RD";
            }
        }

        bool renderedLs = !string.IsNullOrEmpty(pointout);
        // The fourth row is emitted when either its phase value or the second-row field has
        // non-blank text.
        bool renderedFourthLine = !string.IsNullOrEmpty(fourthLine.ValueForSharePhase(sharePhase).value.Trim()) || !string.IsNullOrEmpty(scratchpadTwoField.Trim());

        List<TextFragment> symbols = [];
        var charSize = Engine.GetCharSize(FontType.Stars, CurrentPrefSet.CharSizeDataBlocks);
        var lineSpacing = GetLineSpacing();

        var rowEndPointMod = charSize.Height / 2;

        if (isSpcData)
        {
            bool hasRenderedSpc = false;

            foreach (var spc in Enum.GetValues<StarsSpecialPurposeCodes>())
            {
                if (spc == StarsSpecialPurposeCodes.None || !metadata.Spcs.HasFlag(spc))
                    continue;

                var spcColor = spc.HasAlertCode() ? StarsDisplay.ColorAlert : StarsDisplay.ColorCaution;
                if (!metadata.SpcAcked && mIsBlinkOff)
                    spcColor = RenderUtils.ApplyColorBrightness(spcColor, 25);

                symbols.Add(new TextFragment($"{(hasRenderedSpc ? "/" : "")}{spc}", spcColor));
                hasRenderedSpc = true;
            }

            symbols.Add(new("", Color.Black, addNewLineToEnd: true));

            // preface spcs
            rowEndPointMod += lineSpacing + charSize.Height;
        }

        // Without pointout text the ID row ends here, so the reserved trailing column is trimmed
        // off.
        if (!renderedLs)
        {
            aircraftIdField = aircraftIdField.Trim();
        }

        symbols.Add(new(aircraftIdField, fullColorBrightness, addNewLineToEnd: !renderedLs));

        if (renderedLs)
        {
            // Pointout blinking is suppressed while the handoff blink already dims the block.
            var ls = fullColorBrightness;
            if (!isHandoffBlinking && pointoutBlink && mIsBlinkOff)
                ls = RenderUtils.ApplyColorBrightness(ls, 25);

            symbols.Add(new(pointout, ls, addNewLineToEnd: true));
        }

        symbols.Add(new(symbol, fullColorBrightness, addNewLineToEnd: !track.IsIdenting));

        if (track.IsIdenting)
        {
            symbols.Add(new("ID", mIsBlinkOff ? RenderUtils.ApplyColorBrightness(fullColorBrightness, 25) : fullColorBrightness, addNewLineToEnd: true));
        }

        if (renderedFourthLine)
        {
            // The fourth-row value and the second-row field share one text row, each keeping its
            // own colour.
            var fourthLineRetreived = fourthLine.ValueForSharePhase(sharePhase);
            symbols.Add(new(fourthLineRetreived.value, fourthLineRetreived.color));

            symbols.Add(new(scratchpadTwoField, !isHandoffBlinking && isSecondLineBlinking && mIsBlinkOff ? RenderUtils.ApplyColorBrightness(fullColorBrightness, 25) : fullColorBrightness, addNewLineToEnd: true));
        }

        var ldrStartDistance = metadata.LeaderDirection.LeaderStartDistance();
        var ldrDirection = metadata.LeaderDirection.GetHeading();
        var ldrLength = CurrentPrefSet.LeaderLength == 0 ? 0 : CurrentPrefSet.LeaderLength * 15 - 4;
        var ldrEndDistance = ldrStartDistance + ldrLength;

        NavCalc.GetDeltas(ldrStartDistance, ldrDirection, out double startXDist, out double startYDist);
        var leaderStart = new Point(metadata.ScreenLocation.X + (int)startXDist, metadata.ScreenLocation.Y - (int)startYDist);

        NavCalc.GetDeltas(ldrEndDistance, ldrDirection, out double endXDist, out double endYDist);
        var leaderEnd = new Point(metadata.ScreenLocation.X + (int)endXDist, metadata.ScreenLocation.Y - (int)endYDist);

        if (brightness > 0)
        {
            if (ldrLength > 0)
            {
                var leaderLineZCoord = mZCoord + (isSpcData ? SPC_LEADER_LINE_Z_OFFSET : LEADER_LINE_Z_OFFSET);
                Engine.RenderLine(leaderStart, leaderEnd, leaderLineZCoord, fullColorBrightness);
            }

            if (metadata.LeaderDirection.IsLeftSideStars())
            {
                TextJustifier.RightJustify(symbols);
                int lineWidth = Engine.MeasureText(symbols, FontType.Stars, CurrentPrefSet.CharSizeDataBlocks, lineSpacing).Width;
                var location = new Point(leaderEnd.X - 2 - lineWidth, leaderEnd.Y - rowEndPointMod - 1);
                var textElement = TextElement.Create(symbols, location, lineSpacing);
                if (isSpcData)
                {
                    mSpcDataBlocks.Add(textElement);
                }
                else
                {
                    mDataBlocks.Add(textElement);
                }
            }
            else
            {
                var location = new Point(leaderEnd.X + 2, leaderEnd.Y - rowEndPointMod - 1);
                var textElement = TextElement.Create(symbols, location, lineSpacing);
                if (isSpcData)
                {
                    mSpcDataBlocks.Add(textElement);
                }
                else
                {
                    mDataBlocks.Add(textElement);
                }
            }
        }
    }

    /// <summary>
    /// Extra pixels between rows, grown with data block character size: sizes 0–1 give 2, 2–3 give
    /// 3, and 4 or more give 4.
    /// </summary>
    private int GetLineSpacing()
    {
        return CurrentPrefSet.CharSizeDataBlocks switch
        {
            0 => 2,
            1 => 2,
            2 => 3,
            3 => 3,
            4 => 4,
            5 => 4,
            _ => 4,
        };
    }

    /// <summary>
    /// Resolves the two scratchpad texts, truncated to 3 or 4 characters as configured. For
    /// example, "ABCDE" becomes "ABC" at width 3. A cleared scratchpad 1 stays empty rather than
    /// falling back to the destination.
    /// </summary>
    private void GetScratchpads(Track track, string destination, out string? scratchpad1, out string? scratchpad2)
    {
        int length = StarsConfiguration.Allow4CharacterScratchpad ? 4 : 3;
        if (!string.IsNullOrEmpty(track.Scratchpad1))
        {
            scratchpad1 = track.Scratchpad1[..(track.Scratchpad1.Length > length ? length : track.Scratchpad1.Length)];
        }
        else if (track.WasScratchpad1Cleared)
        {
            scratchpad1 = null;
        }
        else if (track.IsPrimaryArrival)
        {
            // When the area enables it for this arrival or departure class, the destination fills
            // an empty scratchpad 1. A blank destination yields null.
            scratchpad1 = Area.ShowDestinationPrimaryArrivals ? string.IsNullOrWhiteSpace(destination) ? null : destination : null;
        }
        else if (track.IsSatelliteArrival)
        {
            scratchpad1 = Area.ShowDestinationSatelliteArrivals ? string.IsNullOrWhiteSpace(destination) ? null : destination : null;
        }
        else if (track.IsDeparture)
        {
            scratchpad1 = Area.ShowDestinationDepartures ? string.IsNullOrWhiteSpace(destination) ? null : destination : null;
        }
        else
        {
            scratchpad1 = null;
        }

        if (!string.IsNullOrEmpty(track.Scratchpad2))
        {
            scratchpad2 = track.Scratchpad2[..(track.Scratchpad2.Length > length ? length : track.Scratchpad2.Length)];
        }
        else
        {
            scratchpad2 = null;
        }
    }

    /// <summary>
    /// Builds one track's frame metadata. It also writes DataBlockFormat and DataBlockIsFilteredOut
    /// onto the track, which the Build methods read later in the same frame.
    /// </summary>
    private TrackMetadata GetMetadata(Track track)
    {
        // A track without adjusted altitude is never inside the filter, so it depends on an
        // override to keep its data block.
        var isWithinFilterLimits = track.AdjustedAltitude != null &&
            (track.IsAssociated
                ? CurrentPrefSet.AltitudeFilterAssociated.Contains(track.AdjustedAltitude.Value)
                : CurrentPrefSet.AltitudeFilterUnassociated.Contains(track.AdjustedAltitude.Value));
        var overrideFilterLimits = false;

        // A missing beacon code is treated as 0 for the SPC lookup. The SPC counts as acknowledged
        // unless the code has an SPC that is neither acknowledged nor locally acknowledged.
        var spc = (track.BeaconCode ?? 0).ToStarsSpecialPurposeCodes();
        bool beaconIsSpc = spc != StarsSpecialPurposeCodes.None;
        bool spcAcked = true;
        if (spc != StarsSpecialPurposeCodes.None)
        {
            if (!track.IsSpcAcknowledged && !track.IsSpcAcknowledgedLocally)
            {
                spcAcked = false;
            }
        }

        // Forced SPCs are merged after the beacon-code acknowledgement check, so they never affect
        // SpcAcked by themselves.
        spc = spc.Set(track.ForcedSpcs);

        // Any conflict adds the CA flag, and an unacknowledged conflict makes the SPC row blink.
        var conflictStatus = mShortTermConflictManager.GetConflictStatus(track);
        if (conflictStatus != ConflictStatus.None)
        {
            spc = spc.Set(StarsSpecialPurposeCodes.CA);
            if (!conflictStatus.HasFlag(ConflictStatus.Acknowledged))
            {
                spcAcked = false;
            }
        }

        DataBlockFormat format;
        if (track.IsAssociated)
        {
            // An associated track gets a partial block only when no reason for full applies.
            // Reasons are ownership, forcing, readout, prior ownership, handoff or pointout
            // involvement, SPC, an owned-track conflict, or quick look of the owner's facility or
            // TCP.
            if (track.IsOurTrack == false &&
                track.ForceFdb == false &&
                mBeaconReadoutEnabled == false &&
                track.WasPreviouslyOwned == false &&
                track.HandoffPeer?.Matches(OurSector, OurTcps) != true &&
                track.HandoffRedirectedBy?.Matches(OurSector, OurTcps) != true &&
                (track.Pointout == null || !OurTcps.Contains(track.Pointout.Recipient) || track.Pointout.IsPending == false) &&
                track.IsForcedPointout == false && track.IsRecentlyAcceptedIncomingPointout == false &&
                spc == StarsSpecialPurposeCodes.None &&
                conflictStatus.HasFlag(ConflictStatus.InvolvesOwnedTrack) == false &&
                (track.Owner == null || CurrentPrefSet.QuickLookAll == false || track.Owner.FacilityId != mDisplayContext.RadarFacility.Id) &&
                (track.Owner == null || CurrentPrefSet.QuickLookAllPlus == false || track.Owner.FacilityId != mDisplayContext.RadarFacility.Id) &&
                (track.Owner == null || !CurrentPrefSet.QuickLookedTcps.Exists(tcp => track.Owner.Matches(mDisplayContext.RadarFacility.Id, tcp))) &&
                (track.Owner == null || !CurrentPrefSet.QuickLookedTcpsPlus.Exists(tcp => track.Owner.Matches(mDisplayContext.RadarFacility.Id, tcp))))
            {
                // Overflights can still be forced to full by the display context without
                // overriding the altitude filter.
                if (track.IsOverflight && mDisplayContext.ForceFdbForOverflights)
                {
                    format = DataBlockFormat.Full;
                }
                else
                {
                    format = DataBlockFormat.Partial;
                }
            }
            else
            {
                // Any reason for a full block also overrides the altitude filter.
                format = DataBlockFormat.Full;
                overrideFilterLimits = true;
            }
        }
        else
        {
            format = DataBlockFormat.Limited;
            // Unassociated tracks always get limited blocks; readout, SPC or a query keep them
            // visible regardless of altitude.
            if (mBeaconReadoutEnabled || spc != StarsSpecialPurposeCodes.None || track.IsQueried)
            {
                overrideFilterLimits = true;
            }
        }

        LeaderDirection ldrDirection;
        // Leader direction precedence: per-track assignment, then own-track preference, then the
        // configured direction for the owner's subset and sector, then associated or unassociated
        // preferences.
        if (track.AssignedLeaderDirection != LeaderDirection.Default)
        {
            ldrDirection = track.AssignedLeaderDirection;
        }
        else
        {
            if (track.IsOurTrack)
            {
                ldrDirection = CurrentPrefSet.LeaderDirTracked;
            }
            else if (track.Owner != null && track.Owner.FacilityId == mDisplayContext.RadarFacility.Id && track.Owner.Subset != null && !string.IsNullOrEmpty(track.Owner.SectorId))
            {
                var inConfigFile = mDisplayContext.GetLeaderDirection($"{track.Owner.Subset}{track.Owner.SectorId}");
                // A configured direction of Default means the sector has no entry, so the
                // associated preference applies.
                ldrDirection = inConfigFile == LeaderDirection.Default ? CurrentPrefSet.LeaderDirAssociated : inConfigFile;
            }
            else if (track.IsAssociated)
            {
                ldrDirection = CurrentPrefSet.LeaderDirAssociated;
            }
            else
            {
                ldrDirection = CurrentPrefSet.LeaderDirUnassociated;
            }
        }

        // Stored on the track before the HasFdb check below and before BuildDataBlocks switches on
        // it.
        track.DataBlockFormat = format;
        if (track.HasFdb)
        {
            // A global leader direction replaces the computed one, but never a per-track
            // assignment.
            var fdbLdrDir = track.GlobalLeaderDirection;
            if (fdbLdrDir != null)
            {
                if (track.AssignedLeaderDirection == LeaderDirection.Default)
                {
                    ldrDirection = fdbLdrDir.Value;
                }
            }
        }

        track.DataBlockIsFilteredOut = isWithinFilterLimits == false && overrideFilterLimits == false;

        // The screen position is captured once here and reused for symbols, data blocks and click
        // hit testing until the next frame.
        return new TrackMetadata(ldrDirection, Engine.GeoPointToPoint(track.Location), beaconIsSpc, spc, spcAcked, isWithinFilterLimits, overrideFilterLimits, conflictStatus);
    }

    /// <summary>
    /// Chooses a limited-block symbol. Tracks without Mode A get the uncorrelated symbol. VFR
    /// squawks may get V, and codes matching a selected prefix get the non-participating symbol,
    /// otherwise an asterisk.
    /// </summary>
    private char DetermineUnownedPositionSymbol(Track track)
    {
        if (track.TransponderMode.HasFlag(TransponderMode.A))
        {
            if (Area.UseVfrPositionSymbol && track.IsSquawkingVfr)
                return (char)StarsPositionSymbol.V;

            // Prefix match on the four-digit code. For example, a selected "12" matches 1234; a
            // missing code is compared as "0000".
            if (!CurrentPrefSet.SelectedBeaconCodes.Exists(code => track.BeaconCode.GetValueOrDefault().ToString("0000").StartsWith(code)))
                return (char)StarsPositionSymbol.Asterisk;

            return (char)StarsPositionSymbol.NonParticipatingAirplane;
        }

        return (char)StarsPositionSymbol.UncorrelatedTrackedTarget;
    }

    /// <summary>
    /// Adds a symbol and its black outline at the same spot, nudged up one pixel; Render draws the
    /// outline layer just below.
    /// </summary>
    private void AddPositionSymbol(Point location, char symbol, Color color)
    {
        location.Offset(0, -1);
        mPositionSymbolOutlines.Add(new((int)symbol, location, sColorOutline));
        mPositionSymbols.Add(new((int)symbol, location, color));
    }

    /// <summary>
    /// Derives handoff text from owner and peer facilities. An intra-facility handoff gives only
    /// the peer character. From us outward uses the peer for both strings, and inbound uses the
    /// owner's external string. Blinking marks a handoff addressed to our sector.
    /// </summary>
    private void DetermineHandoffInfo(Track track, out string? externalHandoffString, out string? handoffCharacter,
        out bool isBlinking)
    {
        externalHandoffString = null;
        handoffCharacter = null;
        isBlinking = false;

        if (track.Owner == null)
            return;

        if (track.HandoffPeer != null)
        {
            if (track.HandoffPeer.FacilityId == OurSector.FacilityId && track.Owner.FacilityId == OurSector.FacilityId)
            {
                if (track.HandoffPeer.Matches(OurSector))
                    isBlinking = true;
                DetermineHandoffInfo(track.HandoffPeer, out _, out handoffCharacter);
            }
            else if (track.Owner.FacilityId == OurSector.FacilityId)
            {
                DetermineHandoffInfo(track.HandoffPeer, out externalHandoffString, out handoffCharacter);
            }
            else if (track.HandoffPeer.FacilityId == OurSector.FacilityId)
            {
                if (track.HandoffPeer.Matches(OurSector))
                    isBlinking = true;
                DetermineHandoffInfo(track.Owner, out externalHandoffString, out _);
            }
        }
        else if (track.WasPreviouslyOwned && track.HandoffAcceptedAt != null)
        {
            // After an accepted handoff on a previously owned track, the block blinks for 5
            // seconds. An owner in our facility adds no text, so the handoff character stays null.
            if ((DateTime.UtcNow - track.HandoffAcceptedAt.Value).TotalSeconds <= 5)
                isBlinking = true;

            if (track.Owner.FacilityId == OurSector.FacilityId)
            {
                return;
            }

            DetermineHandoffInfo(track.Owner, out externalHandoffString, out _);
        }
    }

    /// <summary>
    /// Formats one position for handoff display. The rules cover our own facility's sectors, other
    /// STARS facilities via configured handoff numbers, ARTCCs and non-NAS positions.
    /// </summary>
    private void DetermineHandoffInfo(TrackOwner subject, out string? externalHandoffString, out string? handoffCharacter)
    {
        externalHandoffString = null;
        handoffCharacter = null;

        // Use a NAS handoff ID character
        if (subject is { IsNasPosition: true, FacilityId: not null and var facId, Subset: not null })
        {
            // Within our facility the sector id alone is the character, or "?" when absent.
            if (subject.FacilityId == OurSector.FacilityId)
            {
                handoffCharacter = subject.SectorId ?? "?";
            }
            else
            {
                var handoffConfig = StarsConfiguration.StarsHandoffIds.Find(i => i.FacilityId == facId);
                // Other facilities use their configured handoff number, or "C" when none is
                // listed. For example, number 4 with subset 2 and sector B gives "42B".
                handoffCharacter = handoffConfig?.HandoffNumber.ToString() ?? "C";
                externalHandoffString = $"{handoffCharacter}{subject.Subset}{subject.SectorId}";
            }
        }
        else if (subject is { IsNasPosition: true, FacilityId: not null and var facId2, Subset: null })
        {
            // handoff to an ARTCC, use a different character
            var artccSummary = mArtccRepository.GetArtccSummary(facId2);
            if (artccSummary != null)
            {
                // The ARTCC's NAS id is used for other ARTCCs, and also for our own ARTCC when the
                // literal condition here holds; otherwise "C".
                var useArtccForAdjacentArtccHandoffs = mDisplayContext.Artcc.Id != "ZOB" && mDisplayContext.RadarFacility.NeighboringFacilityIds.Contains("ZOB");
                handoffCharacter = (useArtccForAdjacentArtccHandoffs || artccSummary.Id != mDisplayContext.Artcc.Id) ? artccSummary.NasId : "C";
                externalHandoffString = $"{handoffCharacter}{subject.SectorId}";
            }
            else
            {
                // An unknown ARTCC falls back to "C" plus the sector id.
                externalHandoffString = $"C{subject.SectorId}";
                handoffCharacter = "C";
            }
        }
        else
        {
            // otherwise, non-NAS handoff, use a C
            externalHandoffString = subject.SectorId ?? "???";
            handoffCharacter = "C";
        }
    }

    /// <summary>
    /// Right clicks fall through to other sinks. On a track, Alt+left requests a wallop, Ctrl-only
    /// left requests the flight plan, and other clicks go to the input manager with a middle-button
    /// flag. Any click that hits a track is consumed.
    /// </summary>
    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (e.Button == MouseButton.Right)
            return false;

        var clickedTrack = GetClickedTrack(e.Location);
        if (clickedTrack != null)
        {
            if (e.KeyModifiers.HasFlag(KeyModifiers.Alt) && e.Button == MouseButton.Left)
            {
                EventBus.Publish(this, new WallopRequested(clickedTrack.AircraftId));
            }
            else if (e.Button == MouseButton.Left && e.KeyModifiers == KeyModifiers.Control)
            {
                EventBus.Publish(this, new FlightPlanRequested(clickedTrack.AircraftId));
            }
            else
            {
                mInputManager.HandleTrackClicked(clickedTrack, (e.Button == MouseButton.Middle), e);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the nearest track whose cached screen position is within half the last symbol size
    /// plus 5 px. A 14 px symbol gives a 12 px radius. Tracks added since the last frame have no
    /// cache entry and are skipped.
    /// </summary>
    private Track? GetClickedTrack(Point loc)
    {
        var maxDistance = mTargetSymbolSize / 2 + 5;

        return mTrackRepository.GetAll()
            .Where(t => mTrackMetadata.ContainsKey(t.Id))
            .Select(t => new { Track = t, Distance = loc.DistanceTo(mTrackMetadata[t.Id].ScreenLocation) })
            .Where(x => x.Distance <= maxDistance)
            .OrderBy(x => x.Distance)
            .Select(x => x.Track)
            .FirstOrDefault();
    }

    /// <summary>
    /// F1 without modifiers mirrors the hardware Beaconator press, enabling readout once, and is
    /// consumed even when already enabled.
    /// </summary>
    public bool HandleKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.F1 when e.KeyModifiers == KeyModifiers.None:
                if (mBeaconReadoutEnabled == false)
                {
                    mBeaconReadoutEnabled = true;
                    mDisplayContext.Engine.UpdateDisplay();
                }
                return true;
        }

        return false;
    }

    /// <summary>
    /// F1 release clears readout and repaints; other keys are left for other sinks.
    /// </summary>
    public bool HandleKeyUp(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.F1 when e.KeyModifiers == KeyModifiers.None:
                mBeaconReadoutEnabled = false;
                mDisplayContext.Engine.UpdateDisplay();
                return true;
        }

        return false;
    }

    /// <summary>
    /// Unregisters from the event bus, and stops the timer and releases the J-ring only if
    /// Initialize ran. The flag makes repeated calls harmless.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!mIsDisposed)
        {
            if (disposing)
            {
                EventBus.Unregister(this);
                if (mInitialzed)
                {
                    mShareTimer.Stop();
                    Engine.Deconstruct(mUnitJRing);
                }
            }

            mIsDisposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Per-frame snapshot used by all drawing and hit testing. Most values are fixed at
    /// construction, while the two filter flags have setters.
    /// </summary>
    private class TrackMetadata
    {
        public TrackMetadata(LeaderDirection leaderDirection, Point screenLocation, bool beaconCodeIsSpc, StarsSpecialPurposeCodes spcs, bool spcAcked, bool isWithinFilterLimits, bool overrideFilterLimits, ConflictStatus conflictStatus)
        {
            LeaderDirection = leaderDirection;
            ScreenLocation = screenLocation;
            BeaconCodeIsSpc = beaconCodeIsSpc;
            Spcs = spcs;
            SpcAcked = spcAcked;
            IsWithinFilterLimits = isWithinFilterLimits;
            OverrideFilterLimits = overrideFilterLimits;
            ConflictStatus = conflictStatus;
        }

        public LeaderDirection LeaderDirection { get; }
        public Point ScreenLocation { get; }
        /// <summary>
        /// True only when the beacon code itself maps to an SPC; forced SPCs and conflicts may
        /// still set Spcs while this stays false.
        /// </summary>
        public bool BeaconCodeIsSpc { get; }
        public StarsSpecialPurposeCodes Spcs { get; }
        /// <summary>
        /// False when a beacon-code SPC or a conflict has not been acknowledged, which makes the
        /// SPC row blink.
        /// </summary>
        public bool SpcAcked { get; }
        public bool IsWithinFilterLimits { get; set; }
        public bool OverrideFilterLimits { get; set; }
        public ConflictStatus ConflictStatus { get; }
    }
}
