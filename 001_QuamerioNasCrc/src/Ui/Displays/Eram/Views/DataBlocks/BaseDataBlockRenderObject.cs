/*
 * Base for ERAM data block render objects. It holds the display context, repositories and styles
 * that subclasses share, and builds altitude fields B and C from a track and its flight plan. Both
 * field builders first derive a reported altitude, then classify it against the flight plan's
 * assigned altitude or block, and pick text and an indicator character from that result. Drawing
 * helpers cover the velocity vector, the non-RVSM box and grid rectangles for text cells. Colors
 * alternate between bright and dim on the blink phase while a conflict exists. Subclasses
 * implement Render and set AnchorLocation, IsVisible and the velocity end point.
 */
using System.Drawing;
using System.Text;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public abstract class BaseDataBlockRenderObject
{
    /// <summary>
    /// Pairs an altitude with its origin. The origin decides whether conformance limits get
    /// tolerance and which B4 letter is shown.
    /// </summary>
    private sealed record ReportedAltitude(int Altitude, ReportedAltitudeSource Source);

    /// <summary>
    /// Pixel gap between text rows, used by GetRectangle both to step down rows and inside
    /// multi-row heights.
    /// </summary>
    public const int LINE_SPACING = 7;
    public const int DWELL_PADDING = 2;
    public const int DWELL_THICKNESS = 1;
    private const double VELOCITY_THICKNESS = 1.5;
    /// <summary>
    /// Tolerance widening both conformance limits for non-CERA altitudes. Example: an assigned 350
    /// accepts a track altitude from 348 through 352.
    /// </summary>
    private const int ALTITUDE_CONFORMANCE_LIMIT = 2;
    private const int RVSM_LOWER_ALT = 290;
    private const int RVSM_PADDING = 1;
    private const int RVSM_THICKNESS = 1;

    protected readonly string mId;
    protected readonly EramDisplayContext mDisplayContext;
    protected readonly IRadarTargetRepository mTargetRepository;
    protected readonly ITrackRepository mTrackRepository;
    protected readonly IFlightPlanRepository mFlightPlanRepository;
    protected readonly IStyleManager mStyles;

    /// <summary>
    /// Set by subclasses during their update. mVelocityVectorEndPoint stays null when no vector
    /// should be drawn.
    /// </summary>
    protected EramTargetSymbolType mTargetSymbolType;
    protected bool mIsBlinking;
    protected Point? mVelocityVectorEndPoint;

    protected BaseDataBlockRenderObject(
        BaseDataBlock dataBlock,
        EramDisplayContext displayContext,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        IStyleManager styleManager)
    {
        mId = dataBlock.Id;
        mDisplayContext = displayContext;
        mTargetRepository = targetRepository;
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mStyles = styleManager;
        DataBlock = dataBlock;
    }

    protected DisplayEngine Engine => mDisplayContext.Engine;

    protected EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    public BaseDataBlock DataBlock { get; }

    public string AircraftId => DataBlock.AircraftId;

    public bool IsVisible { get; protected set; }

    public EramDataBlockFormat Format => DataBlock.Format;

    public Point AnchorLocation { get; protected set; }

    public abstract void Render(bool blinkOn, bool timeSharePhase);

    /// <summary>
    /// With pad, non-negative values get three digits and negatives get two after the sign, so 50
    /// gives "050" and -5 gives "-05". The '#' for CERA comes before the 'X' for unreasonable, so
    /// 120 with both flags gives "120#X".
    /// </summary>
    protected static string FormatAltitude(int altitude, bool pad = false, bool isCera = false, bool isUnreasonable = false)
    {
        var sb = new StringBuilder();

        if (pad)
        {
            sb.AppendFormat(altitude < 0 ? "{0:D2}" : "{0:D3}", altitude);
        }
        else
        {
            sb.Append(altitude);
        }

        if (isCera) sb.Append('#');
        if (isUnreasonable) sb.Append('X');

        return sb.ToString();
    }

    /// <summary>
    /// A controller-entered (CERA) altitude takes precedence over everything else. Track altitude
    /// is used only when the track is correlated and not coasting. Otherwise the result is null,
    /// and Established is never produced here.
    /// </summary>
    private static ReportedAltitude? GetReportedAltitude(Track track)
    {
        if (track.ControllerEnteredAltitude.HasValue)
        {
            return new(track.ControllerEnteredAltitude.Value, ReportedAltitudeSource.Cera);
        }

        if (track.IsCorrelated && !track.IsCoasting)
        {
            if (track.Altitude.HasValue)
            {
                return new(track.Altitude.Value, ReportedAltitudeSource.TrackAltitudeForDisplay);
            }
        }

        return null;
    }

    private enum ReportedAltitudeSource
    {
        Cera,
        TrackAltitudeForDisplay,
        Established
    }

    private enum VerticalConformance
    {
        InConformance,
        Low,
        High,
        Climbing,
        Descending,
        DoesNotExist
    }

    /// <summary>
    /// Returns DoesNotExist without a reported altitude and InConformance without an assigned
    /// altitude. Below the bottom limit gives Low once the assigned altitude was reached, or
    /// Climbing before that; above the top limit gives High or Descending. Example: block 330 to
    /// 350 with a non-CERA track at 327 that has not reached gives bottom 328, so the result is
    /// Climbing.
    /// </summary>
    private static VerticalConformance GetVerticalConformance(ReportedAltitude? reportedAltitude, bool hasReachedAltitude, global::Quamerio.Nas.Common.ParsedAltitude altitude)
    {
        if (reportedAltitude == null)
        {
            return VerticalConformance.DoesNotExist;
        }

        if (altitude.Altitude == null)
        {
            return VerticalConformance.InConformance;
        }

        // For a block the bottom comes from its low altitude, and Altitude serves as the top.
        int bottomLimit = (altitude.BlockLowAltitude ?? altitude.Altitude.Value);

        if (reportedAltitude.Source != ReportedAltitudeSource.Cera)
        {
            bottomLimit -= ALTITUDE_CONFORMANCE_LIMIT;
        }

        // An "above" altitude has no upper limit, so only the bottom check can fail.
        int? topLimit = altitude.IsAbove ? null : altitude.Altitude.Value;

        if (topLimit.HasValue && reportedAltitude.Source != ReportedAltitudeSource.Cera)
        {
            topLimit += ALTITUDE_CONFORMANCE_LIMIT;
        }

        if (reportedAltitude.Altitude < bottomLimit)
        {
            return hasReachedAltitude ? VerticalConformance.Low : VerticalConformance.Climbing;
        }

        if (topLimit.HasValue && reportedAltitude.Altitude > topLimit.Value)
        {
            return hasReachedAltitude ? VerticalConformance.High : VerticalConformance.Descending;
        }

        return VerticalConformance.InConformance;
    }

    /// <summary>
    /// Returns field B text followed by the B4 indicator character. rvsmIndicatorCol is the 1-based
    /// column of that character. Example: "350" plus B4 gives column 4, which
    /// RenderNonRvsmIndicator uses to box the B4 cell.
    /// </summary>
    protected string GetFieldB(EramTarget? target, Track track, FlightPlan flightPlan, out int? rvsmIndicatorCol)
    {
        var reportedAltitude = GetReportedAltitude(track);
        var verticalConformance = GetVerticalConformance(reportedAltitude, track.ReachedAssignedAltitude, flightPlan.ParsedAltitude);

        var fieldB = GetFieldB(track, flightPlan, verticalConformance);
        var fieldB4 = GetFieldB4(target, track, flightPlan, reportedAltitude, verticalConformance);
        rvsmIndicatorCol = DisplayNonRvsm(track, flightPlan) ? fieldB.Length + 1 : null;

        return $"{fieldB}{fieldB4}";
    }

    /// <summary>
    /// Priority runs local interim, procedure, interim, then flight plan altitude. A block shows
    /// Altitude while the track is Low or Climbing and BlockLowAltitude otherwise. Non-numeric
    /// plans show OTP or VFR, and anything else gives an empty string.
    /// </summary>
    private static string GetFieldB(Track track, FlightPlan flightPlan, VerticalConformance verticalConformance)
    {
        if (track.LocalInterimAltitude.HasValue)
        {
            return track.LocalInterimAltitude.Value.ToString();
        }

        if (track.ProcedureAltitude.HasValue)
        {
            return track.ProcedureAltitude.Value.ToString();
        }

        if (track.InterimAltitude.HasValue)
        {
            return track.InterimAltitude.Value.ToString();
        }

        var parsedAltitude = flightPlan.ParsedAltitude;

        if (parsedAltitude.Altitude.HasValue)
        {
            if (parsedAltitude.IsSingle || parsedAltitude.IsAbove)
            {
                return parsedAltitude.Altitude.Value.ToString();
            }

            if (parsedAltitude.IsBlock)
            {
                return verticalConformance is VerticalConformance.Low or VerticalConformance.Climbing
                    ? parsedAltitude.Altitude.Value.ToString()
                    : parsedAltitude.BlockLowAltitude!.Value.ToString();
            }
        }

        if (parsedAltitude.IsVfrOnTop)
        {
            return "OTP";
        }

        if (parsedAltitude.IsVfr)
        {
            return "VFR";
        }

        return "";
    }

    /// <summary>
    /// Checks the temporary altitudes in the same order as GetFieldB, so the letter L, P or T names
    /// the altitude field B actually shows. Otherwise it reports data quality: X or N without a
    /// reported altitude, '/' for VFR, V for no assigned altitude, arrows or +/- when out of
    /// conformance, B for a block, and A (CERA) or C when in conformance.
    /// </summary>
    private static char GetFieldB4(
        EramTarget? target,
        Track track,
        FlightPlan flightPlan,
        ReportedAltitude? reportedAltitude,
        VerticalConformance verticalConformance)
    {
        if (track.LocalInterimAltitude.HasValue)
        {
            return 'L';
        }

        if (track.ProcedureAltitude.HasValue)
        {
            return 'P';
        }

        if (track.InterimAltitude.HasValue)
        {
            return 'T';
        }

        if (reportedAltitude?.Source == ReportedAltitudeSource.Established)
        {
            return 'N';
        }

        if (reportedAltitude == null) return target?.WasModeCPreviouslyReceived == true ? 'X' : 'N';

        var parsedAltitude = flightPlan.ParsedAltitude;

        if (parsedAltitude.IsVfr || parsedAltitude.IsVfrOnTop)
        {
            return '/';
        }

        if (parsedAltitude.Altitude == null)
        {
            return 'V';
        }

        // Only the four out-of-conformance states return here. DoesNotExist cannot reach this
        // point because reportedAltitude is non-null, so InConformance falls through to the block
        // and source checks.
        switch (verticalConformance)
        {
            case VerticalConformance.Low:
                return '-';
            case VerticalConformance.High:
                return '+';
            case VerticalConformance.Climbing:
                return EramChar.Up.ToChar();
            case VerticalConformance.Descending:
                return EramChar.Down.ToChar();
        }

        if (parsedAltitude.BlockLowAltitude != null)
        {
            return 'B';
        }

        return reportedAltitude.Source == ReportedAltitudeSource.Cera ? 'A' : 'C';
    }

    /// <summary>
    /// True only for flight plans that are not RVSM capable. That holds either when the fourth-line
    /// override is AircraftData, or when the NonRvsm field filter is off and the flight enters RVSM
    /// airspace.
    /// </summary>
    private bool DisplayNonRvsm(Track track, FlightPlan flightPlan)
    {
        return (DisplaySettings.FourthLineOverride.GetValueOrDefault() == DbFieldFilters.AircraftData && !flightPlan.IsRvsmCapable)
            || (!DisplaySettings.DbFieldFilters.IsSet(DbFieldFilters.NonRvsm) && !flightPlan.IsRvsmCapable &&
             EntersRvsmAirspace(track, flightPlan));
    }

    /// <summary>
    /// True if any altitude reaches RVSM_LOWER_ALT. That covers a single altitude or block top, and
    /// any "above" altitude whatever its value. The interim, procedure, controller-entered and
    /// local interim track altitudes are then checked in turn. Example: a plan at 280 with an
    /// interim 290 returns true at the interim check.
    /// </summary>
    private static bool EntersRvsmAirspace(Track track, FlightPlan flightPlan)
    {
        var altitude = flightPlan.ParsedAltitude;

        if (altitude.Altitude != null && altitude.BlockLowAltitude == null && altitude.Altitude.Value >= RVSM_LOWER_ALT)
        {
            return true;
        }

        if (altitude.IsAbove)
        {
            return true;
        }

        if (altitude.BlockLowAltitude != null && altitude.Altitude != null && altitude.Altitude.Value >= RVSM_LOWER_ALT)
        {
            return true;
        }

        if (track.InterimAltitude.HasValue)
        {
            if (track.InterimAltitude.Value >= RVSM_LOWER_ALT)
            {
                return true;
            }
        }

        if (track.ProcedureAltitude.HasValue)
        {
            if (track.ProcedureAltitude.Value >= RVSM_LOWER_ALT)
            {
                return true;
            }
        }

        if (track.ControllerEnteredAltitude.HasValue)
        {
            if (track.ControllerEnteredAltitude.Value >= RVSM_LOWER_ALT)
            {
                return true;
            }
        }

        if (track.LocalInterimAltitude.HasValue)
        {
            if (track.LocalInterimAltitude.Value >= RVSM_LOWER_ALT)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Field C text for the reported altitude. When in conformance it is mostly blank, because
    /// field B already shows the assigned value; a block still shows its Altitude. With no reported
    /// altitude it shows XXX if Mode C was seen before.
    /// </summary>
    protected static string GetFieldC(EramTarget? target, Track track, FlightPlan flightPlan)
    {
        var reportedAltitude = GetReportedAltitude(track);

        var verticalConformance = GetVerticalConformance(reportedAltitude, track.ReachedAssignedAltitude, flightPlan.ParsedAltitude);
        var isInConformance = verticalConformance == VerticalConformance.InConformance;

        bool isUnreasonable = false;

        var isReportedCera = reportedAltitude?.Source == ReportedAltitudeSource.Cera;

        // A temporary altitude occupies field B, so any reported altitude is shown here regardless
        // of conformance, with '#' added for CERA.
        if (track.InterimAltitude != null || track.ProcedureAltitude != null || track.LocalInterimAltitude != null)
        {
            if (reportedAltitude == null) return target?.WasModeCPreviouslyReceived == true ? "XXX" : "";

            return reportedAltitude.Source switch
            {
                ReportedAltitudeSource.Cera => FormatAltitude(reportedAltitude.Altitude, isCera: true),
                ReportedAltitudeSource.TrackAltitudeForDisplay => FormatAltitude(reportedAltitude.Altitude),
                _ => ""
            };
        }

        if (reportedAltitude == null)
        {
            if (target?.WasModeCPreviouslyReceived == true) return "XXX";
            return flightPlan.ParsedAltitude is { IsBlock: true }
                ? FormatAltitude(flightPlan.ParsedAltitude.Altitude!.Value)
                : "";
        }

        if (reportedAltitude.Source == ReportedAltitudeSource.Established)
        {
            return flightPlan.ParsedAltitude.IsBlock
                ? FormatAltitude(flightPlan.ParsedAltitude.Altitude!.Value)
                : "";
        }

        // With no filed altitude or a VFR plan there is nothing to conform to, so the reported
        // altitude is always shown.
        if (flightPlan.ParsedAltitude.RawValue == null || flightPlan.ParsedAltitude.IsVfr || flightPlan.ParsedAltitude.IsVfrOnTop)
        {
            return FormatAltitude(reportedAltitude.Altitude);
        }

        // Out of conformance, the reported altitude is shown so it can be compared with field B.
        if (!isInConformance)
        {
            return FormatAltitude(reportedAltitude.Altitude, isCera: isReportedCera, isUnreasonable: isUnreasonable);
        }

        if (isReportedCera)
        {
            return flightPlan.ParsedAltitude.IsBlock
                ? FormatAltitude(flightPlan.ParsedAltitude.Altitude!.Value, isCera: true)
                : "";
        }

        if (flightPlan.ParsedAltitude.IsBlock)
        {
            return FormatAltitude(flightPlan.ParsedAltitude.Altitude!.Value, isUnreasonable: isUnreasonable);
        }

        return !isUnreasonable ? "" : FormatAltitude(reportedAltitude.Altitude, isUnreasonable: true);
    }

    /// <summary>
    /// Draws a line from AnchorLocation to the vector end point. It is dashed when the end point is
    /// off screen or under the raised master toolbar. isDashed reports that choice back to the
    /// caller, and it stays false when there is no end point.
    /// </summary>
    protected void RenderVelocityVector(Style style, bool blinkOn, double zIndex, out bool isDashed)
    {
        isDashed = false;

        if (mVelocityVectorEndPoint == null)
        {
            return;
        }

        if (PointIsHidden(mVelocityVectorEndPoint.Value))
        {
            isDashed = true;
        }

        Engine.RenderLine(
            AnchorLocation,
            mVelocityVectorEndPoint.Value,
            zIndex,
            GetConflictColor(style, blinkOn),
            VELOCITY_THICKNESS,
            isDashed ? LineStyle.ShortDashed : LineStyle.Solid);
    }

    /// <summary>
    /// Outlines one character cell on row 2 at the given column, grown by RVSM_PADDING on every
    /// side. The fill is Color.Empty, so only the outline in the conflict-adjusted style color
    /// shows.
    /// </summary>
    protected void RenderNonRvsmIndicator(Point fieldsAnchor, int fontSize, int column, double zIndex, bool isUserEmphasized = false, bool blinkOn = false)
    {
        var style = isUserEmphasized ? mStyles.FdbWithEmphasisNonRvsmIndicator : mStyles.FdbNonRvsmIndicator;

        var rect = GetRectangle(fieldsAnchor, 2, column, 1, 1, fontSize);

        Engine.RenderQuad(new RectangleF(rect.X - RVSM_PADDING, rect.Y - RVSM_PADDING, rect.Width + RVSM_PADDING * 2,
            rect.Height + RVSM_PADDING * 2), zIndex, Color.Empty, GetConflictColor(style, blinkOn), RVSM_THICKNESS);
    }

    /// <summary>
    /// Rows and columns are 1-based. Example: with character height 12, spacing 7 and advance 8,
    /// row 2 column 4 sits 19 pixels down and 24 across from fieldsAnchor. Width is measured from
    /// colSpan spaces, and height covers rowSpan rows plus the gaps between them.
    /// </summary>
    protected Rectangle GetRectangle(Point fieldsAnchor, int row, int col, int rowSpan, int colSpan, int fontSize)
    {
        var charSize = Engine.GetCharSize(FontType.EramText, fontSize);
        var charAdvance = Engine.GetCharAdvance(FontType.EramText, fontSize);

        int x = fieldsAnchor.X;
        int y = fieldsAnchor.Y;

        y += (row - 1) * (charSize.Height + LINE_SPACING);
        x += (col - 1) * charAdvance;

        var w = Engine.MeasureText(new string(' ', colSpan), FontType.EramText, fontSize).Width;
        var h = (rowSpan * charSize.Height) + ((rowSpan - 1) * LINE_SPACING);

        return new(x, y, w, h);
    }

    /// <summary>
    /// With no conflict the normal foreground is used. During a conflict the color alternates
    /// between system brightness and dim on the blink phase.
    /// </summary>
    protected Color GetConflictColor(Style style, bool blinkOn)
    {
        if (DataBlock.ConflictStatus == EramConflictStatus.NoConflict)
        {
            return style.ForegroundColor;
        }

        return blinkOn ? style.ForegroundColorSystemBrightness : style.ForegroundColorDim;
    }

    /// <summary>
    /// Hidden means off screen, or above the toolbar height while the master toolbar is both
    /// visible and raised.
    /// </summary>
    private bool PointIsHidden(Point point) =>
        !Engine.PointIsOnScreen(point) || (DisplaySettings.MasterToolbarVisible && DisplaySettings.RaiseMasterToolbar && point.Y < mDisplayContext.ToolbarHeight);
}
