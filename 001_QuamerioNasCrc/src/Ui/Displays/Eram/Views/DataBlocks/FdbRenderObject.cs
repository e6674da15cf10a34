/*
 * Draws one full data block per Render call. Update first rebuilds the text lines, track symbol,
 * pointout and on-frequency state from the track, flight plan, radar target and session sector,
 * and hides the block when the track or flight plan is missing. Render then draws the track
 * symbol, velocity vector, leader line, text and indicators. While drawing, it records the screen
 * rectangles of the pickable fields, which BaseFdbMenu uses to place its menus. Those rectangles
 * reflect the last completed Render. Emphasis, meaning the dwell is displayed, switches every
 * style and the z-order.
 */
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

/// <summary>
/// Render object for Full Data Blocks (FDB): track symbol, leader line, velocity vector and up to
/// four lines (aircraft id, altitudes, CID with speed or handoff, fourth line), with the rectangles
/// of the pickable fields.
/// </summary>
public class FdbRenderObject : LeaderLineDataBlockRenderObject
{
    private const char HSF_INDICATOR = '*';

    private readonly ISessionManager mSessionManager;

    private string mLine1 = "";
    private string mLine2 = "";
    private string mLine3 = "";
    private string mLine4 = "";
    private string mHeadingText = "";
    private string mSpeedText = "";
    private int? mRvsmIndicatorCol;
    private TrackSymbol mTrackSymbol;
    /// <summary>
    /// 'A' or 'P', or null when no pointout applies to this sector.
    /// </summary>
    private char? mPointoutIndicator;
    private bool mShowHsfIndicator;
    private bool mIsOnFrequency;

    public FdbRenderObject(
        Fdb fdb,
        EramDisplayContext displayContext,
        IStyleManager styleManager,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        ISessionManager sessionManager)
        : base(fdb, displayContext, targetRepository, trackRepository, flightPlanRepository, styleManager)
    {
        mSessionManager = sessionManager;
    }

    public Fdb Fdb => (Fdb)DataBlock;

    /// <summary>
    /// Covers all text lines plus padding; it is also the fallback anchor for menus whose field is
    /// empty.
    /// </summary>
    public Rectangle DwellBoxBounds { get; private set; }
    public Rectangle FieldABounds { get; private set; }
    public Rectangle AltitudeFieldBounds { get; private set; }
    public Rectangle TrackSymbolBounds { get; private set; }
    public Rectangle PointoutIndicatorBounds { get; private set; }
    public Rectangle HsfIndicatorBounds { get; private set; }
    public Rectangle OnFrequencyIndicatorBounds { get; private set; }
    /// <summary>
    /// Field rectangles are Rectangle.Empty when their text is not shown.
    /// </summary>
    public Rectangle HeadingFieldBounds { get; private set; }
    public Rectangle SpeedFieldBounds { get; private set; }
    public Rectangle FreeTextFieldBounds { get; private set; }

    private void Update(bool timeSharePhase)
    {
        // Hidden first, so every early return below leaves the block undrawn.
        IsVisible = false;

        var track = mTrackRepository.Get(AircraftId);
        // The flight plan is only looked up when a track exists.
        var flightPlan = track != null ? mFlightPlanRepository.Get(AircraftId) : null;
        if (track == null || flightPlan == null)
            return;

        var target = mTargetRepository.Get(AircraftId);
        AnchorLocation = Engine.GeoPointToPoint(track.Location);
        mVelocityVectorEndPoint = track.VelocityVectorEndPoint is { } end ? Engine.GeoPointToPoint(end) : null;
        // The first matching state wins, in the order frozen, coasting, correlated; a track that
        // is both frozen and coasting shows as frozen.
        mTrackSymbol = track.IsFrozen ? TrackSymbol.FrozenTrack
            : track.IsCoasting ? TrackSymbol.CoastTrack
            : track.IsCorrelated ? TrackSymbol.FlatTrack
            : TrackSymbol.FreeTrack;

        var ourSector = mSessionManager.GetEramSector();
        // Pointouts already cleared on the R side, or not involving this sector, are ignored.
        var pointouts = track.Pointouts.Where(p => !p.IsRSideCleared && p.Involves(ourSector)).ToList();
        // 'A' only when every remaining pointout is acknowledged; a single unacknowledged one
        // gives 'P'.
        mPointoutIndicator = pointouts.Count == 0 ? null : pointouts.All(p => p.IsAcknowledged) ? 'A' : 'P';
        // False when the session has no sector or the sector has no id.
        mIsOnFrequency = ourSector?.SectorId is { } sectorId && track.OnFrequencySectorIds.Contains(sectorId);

        mLine1 = AircraftId;
        mLine2 = GetFieldB(target, track, flightPlan, out mRvsmIndicatorCol) + GetFieldC(target, track, flightPlan);
        mLine3 = $"{flightPlan.Cid} {GetFieldE(track, flightPlan, timeSharePhase)}";

        mHeadingText = track.AssignedHeading ?? "";
        mSpeedText = track.AssignedSpeed ?? "";
        // Empty parts are dropped so no double spaces appear: heading "270", no speed and
        // scratchpad "XYZ" give "270 XYZ".
        var fourthLine = string.Join(" ", new[] { mHeadingText, mSpeedText, track.Scratchpad ?? "" }.Where(s => s.Length > 0));
        // The line shows unless the block suppresses it and there is no override.
        var fourthLineShown = !Fdb.SuppressFourthLine || DisplaySettings.FourthLineOverride != null;
        mLine4 = fourthLineShown ? fourthLine : "";
        // A hidden but non-empty fourth line is flagged by the HSF indicator instead.
        mShowHsfIndicator = !fourthLineShown && fourthLine.Length > 0;

        IsVisible = true;
    }

    /// <summary>
    /// Field E: during a handoff the time share shows the receiving sector, otherwise the
    /// destination or aircraft type when those filters are set, else the ground speed.
    /// </summary>
    private string GetFieldE(Track track, FlightPlan flightPlan, bool timeSharePhase)
    {
        // The receiving sector appears only in the time-share phase; the other phase falls through
        // to the normal content.
        if (track.HandoffPeer?.SectorId is { } peer && timeSharePhase)
            return $"H{peer}";

        if (DisplaySettings.DbFieldFilters.IsSet(DbFieldFilters.Destination))
            return flightPlan.Destination;

        if (DisplaySettings.DbFieldFilters.IsSet(DbFieldFilters.AircraftData))
            return flightPlan.AircraftType;

        // Three-digit padding, so 85 shows as "085"; empty when the ground speed is unknown.
        return track.GroundSpeed is { } speed ? $"{speed:D3}" : "";
    }

    public override void Render(bool blinkOn, bool timeSharePhase)
    {
        Update(timeSharePhase);
        if (!IsVisible)
            return;

        var emphasis = Fdb.DwellDisplayed;
        var zIndex = (emphasis
            ? DisplayPrecedenceManager.DisplayPrecedence.FdbCdbDataWithUserEmphasis
            : DisplayPrecedenceManager.DisplayPrecedence.FdbCdbData).GetZIndex(DisplaySettings);
        var fieldAStyle = emphasis ? mStyles.FdbWithEmphasisFieldA : mStyles.FdbFieldA;
        var dataStyle = emphasis ? mStyles.FdbWithEmphasisDataSelectableHsfIndicatorLiaIndicator : mStyles.FdbDataSelectableHsfIndicatorLiaIndicator;
        var fourthLineStyle = emphasis ? mStyles.FdbWithEmphasis4thLineData : mStyles.Fdb4thLineData;
        var leaderStyle = emphasis ? mStyles.FdbWithEmphasisLeaderLinesVelocityVector : mStyles.FdbLeaderLinesVelocityVector;
        var fontSize = dataStyle.FontSize;

        RenderTrackSymbol(zIndex, emphasis, blinkOn);
        RenderVelocityVector(leaderStyle, blinkOn, zIndex, out _);

        // The leader runs from the track toward the data block; its far end, point2, anchors the
        // text.
        var (point1, point2) = GetLeaderLinePoints(Fdb.LeaderDirection, GetLeaderLinePixels(Fdb.LeaderLength));
        Engine.RenderLine(point1, point2, zIndex, GetConflictColor(leaderStyle, blinkOn), LEADER_THICKNESS / 2.0);

        var lines = new List<string> { mLine1, mLine2, mLine3 };
        if (mLine4.Length > 0)
            lines.Add(mLine4);

        var charSize = Engine.GetCharSize(FontType.EramText, fontSize);
        // Width of the longest line plus two characters, measured as spaces in the fixed font.
        var width = Engine.MeasureText(new string(' ', lines.Max(l => l.Length) + 2), FontType.EramText, fontSize).Width;
        var isLeft = Fdb.LeaderDirection.IsLeftSideEram();
        // On left-side leaders the block sits left of the leader end by its own width plus the
        // offset. Vertically, the first line is centred on the leader end.
        var fieldsAnchor = new Point(point2.X + (isLeft ? -(width + DB_LEADER_OFFSET) : DB_LEADER_OFFSET), point2.Y - charSize.Height / 2);

        var textBlock = new TextBlock(LINE_SPACING);
        textBlock.AddLine(mLine1, GetConflictColor(fieldAStyle, blinkOn));
        textBlock.AddLine(mLine2, GetConflictColor(dataStyle, blinkOn));
        textBlock.AddLine(mLine3, GetConflictColor(dataStyle, blinkOn));
        if (mLine4.Length > 0)
            textBlock.AddLine(mLine4, GetConflictColor(fourthLineStyle, blinkOn));
        Engine.RenderText(textBlock, fieldsAnchor, zIndex, FontType.EramText, fontSize);

        // Arguments are line, starting column (both counted from 1), line count and character
        // count.
        FieldABounds = GetRectangle(fieldsAnchor, 1, 1, 1, mLine1.Length, fontSize);
        AltitudeFieldBounds = GetRectangle(fieldsAnchor, 2, 1, 1, Math.Max(mLine2.Length, 1), fontSize);
        HeadingFieldBounds = mLine4.Length > 0 && mHeadingText.Length > 0 ? GetRectangle(fieldsAnchor, 4, 1, 1, mHeadingText.Length, fontSize) : Rectangle.Empty;
        // Speed starts one space after the heading: with heading "270" it begins at column 5,
        // otherwise at column 1.
        SpeedFieldBounds = mLine4.Length > 0 && mSpeedText.Length > 0
            ? GetRectangle(fieldsAnchor, 4, mHeadingText.Length > 0 ? mHeadingText.Length + 2 : 1, 1, mSpeedText.Length, fontSize)
            : Rectangle.Empty;
        // Column after heading, speed and their separating spaces: "270" and "250" give 3+3+1+1+1
        // = 9.
        var freeTextColumn = mHeadingText.Length + mSpeedText.Length + (mHeadingText.Length > 0 ? 1 : 0) + (mSpeedText.Length > 0 ? 1 : 0) + 1;
        // Empty when the line ends before that column; for example, "270 250" (7 characters) has
        // no free text.
        FreeTextFieldBounds = mLine4.Length >= freeTextColumn ? GetRectangle(fieldsAnchor, 4, freeTextColumn, 1, mLine4.Length - freeTextColumn + 1, fontSize) : Rectangle.Empty;

        if (mRvsmIndicatorCol is { } column)
            RenderNonRvsmIndicator(fieldsAnchor, fontSize, column, zIndex, emphasis, blinkOn);

        RenderIndicators(fieldsAnchor, fontSize, zIndex, emphasis);

        // Spans every drawn line and the measured width, grown on each side by DWELL_PADDING.
        DwellBoxBounds = Rectangle.Inflate(GetRectangle(fieldsAnchor, 1, 1, lines.Count, lines.Max(l => l.Length) + 2, fontSize), DWELL_PADDING, DWELL_PADDING);
        // The bounds are kept even without emphasis; the box outline is only drawn with it.
        if (emphasis)
            Engine.RenderQuad(DwellBoxBounds, zIndex, Color.Empty, mStyles.FdbEmphasisBox.ForegroundColor, DWELL_THICKNESS);
    }

    /// <summary>
    /// The pointout indicator, HSF indicator and manual on-frequency indicator follow the aircraft
    /// id on line 1, in that order.
    /// </summary>
    private void RenderIndicators(Point fieldsAnchor, int fontSize, double zIndex, bool emphasis)
    {
        // First indicator column leaves one space after the aircraft id. Each drawn indicator
        // moves the next one right by one.
        var column = mLine1.Length + 2;

        PointoutIndicatorBounds = Rectangle.Empty;
        if (mPointoutIndicator is { } pointout)
        {
            var style = pointout == 'A'
                ? emphasis ? mStyles.FdbWithEmphasisPointOutIndicatorA : mStyles.FdbPointOutIndicatorA
                : emphasis ? mStyles.FdbWithEmphasisPointOutIndicatorP : mStyles.FdbPointOutIndicatorP;
            PointoutIndicatorBounds = RenderIndicator(pointout, style, fieldsAnchor, column++, fontSize, zIndex);
        }

        // Uses the same style as the data lines.
        HsfIndicatorBounds = mShowHsfIndicator
            ? RenderIndicator(HSF_INDICATOR, emphasis ? mStyles.FdbWithEmphasisDataSelectableHsfIndicatorLiaIndicator : mStyles.FdbDataSelectableHsfIndicatorLiaIndicator, fieldsAnchor, column++, fontSize, zIndex)
            : Rectangle.Empty;

        OnFrequencyIndicatorBounds = mIsOnFrequency
            ? RenderIndicator(EramChar.CheckMark_Period.ToChar(), emphasis ? mStyles.FdbWithEmphasisManualOnFrequency : mStyles.FdbManualOnFrequency, fieldsAnchor, column, fontSize, zIndex)
            : Rectangle.Empty;
    }

    private Rectangle RenderIndicator(char indicator, Style style, Point fieldsAnchor, int column, int fontSize, double zIndex)
    {
        var bounds = GetRectangle(fieldsAnchor, 1, column, 1, 1, fontSize);
        Engine.RenderText(indicator.ToString(), style.ForegroundColor, bounds.Location, zIndex, FontType.EramText, fontSize);
        return bounds;
    }

    private void RenderTrackSymbol(double zIndex, bool emphasis, bool blinkOn)
    {
        var style = (mTrackSymbol, emphasis) switch
        {
            (TrackSymbol.FrozenTrack, false) => mStyles.FdbHoldTrackSymbols,
            (TrackSymbol.FrozenTrack, true) => mStyles.FdbWithEmphasisHoldTrackSymbols,
            (TrackSymbol.CoastTrack, false) => mStyles.FdbCoastTrackSymbols,
            (TrackSymbol.CoastTrack, true) => mStyles.FdbWithEmphasisCoastTrackSymbols,
            (TrackSymbol.FreeTrack, false) => mStyles.FdbFreeTrackSymbols,
            (TrackSymbol.FreeTrack, true) => mStyles.FdbWithEmphasisFreeTrackSymbols,
            (_, false) => mStyles.FdbFlatTrackSymbols,
            _ => mStyles.FdbWithEmphasisFlatTrackSymbols
        };

        // The glyph index is the enum's numeric value plus one, so reordering TrackSymbol changes
        // the drawn glyph.
        var symbol = (int)mTrackSymbol + 1;
        Engine.RenderSymbol(symbol, AnchorLocation, zIndex, FontType.EramPositionSymbols, GetConflictColor(style, blinkOn));

        // Bounds are centred on the anchor using the glyph size at scale 1.
        var size = Engine.GetSymbolSize(FontType.EramPositionSymbols, 1);
        TrackSymbolBounds = new Rectangle(AnchorLocation.X - size.Width / 2, AnchorLocation.Y - size.Height / 2, size.Width, size.Height);
    }
}
