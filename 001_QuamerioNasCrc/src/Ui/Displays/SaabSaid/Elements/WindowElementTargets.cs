/*
 * Draws air traffic targets, their history dots, vector lines and data blocks on a radar-style
 * display window, and lets the mouse highlight and select the nearest icon. Render reads targets
 * and tracks from the two repositories each frame and draws in three passes: target symbols and
 * history, then data blocks, then newly correlated tracks on top. Data-block text is built per
 * track from window settings unless the track overrides its traits for this window, and blocks can
 * be moved to avoid ones already placed in the same frame. Two timers flip shared flags that make
 * some data-block fields alternate. Initialize must run before Render because it builds the shared
 * shapes, and Dispose frees them.
 */
using Avalonia.Input;
using Ninject;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;
/// <summary>
/// Acts as both a drawable display element and an input sink, and is registered on the event bus so
/// its HandleEvent overloads get data-block area edits and deletions for its window scope.
/// </summary>
public class WindowElementTargets : WindowElement, IDisplayElement, IInputSink
{
    /// <summary>
    /// Pixel gap between data-block lines. It is used both when the TextBlock is built and in the
    /// vertical shift for left-side blocks, so both stay in step.
    /// </summary>
    private const int LINE_SPACING = 2;
    /// <summary>
    /// Pixel distance from the target's screen position to the start of the leader line, which
    /// leaves a gap between the symbol and the leader.
    /// </summary>
    private const int LEADER_LINE_OFFSET = 7;
    /// <summary>
    /// Scale applied to both the aircraft polygon and the highlight ring for heavy tracks, so the
    /// ring still encloses the larger symbol.
    /// </summary>
    private const double HEAVY_AIRCRAFT_SCALE_FACTOR = 1.5;
    /// <summary>
    /// Vertex offsets from the target position. They are turned into mAircraftPolygon once in
    /// Initialize, and that polygon is drawn rotated to each target's heading.
    /// </summary>
    private static readonly List<GeoPoint> AIRCRAFT_POINTS =
        [
            new GeoPoint(-0.000142545, 0.0),
            new GeoPoint(-0.0001607125, 0.0000209625),
            new GeoPoint(-0.0001607125, 0.0000698750),
            new GeoPoint(-0.000142545, 0.0000698750),
            new GeoPoint(-0.0001118, 0.00002795),
            new GeoPoint(-0.0000559, 0.00002795),
            new GeoPoint(-0.0000838500000000, 0.000151293),
            new GeoPoint(-0.00005590, 0.000151293),
            new GeoPoint(0.0000139750, 0.00002795),
            new GeoPoint(0.0001201850, 0.0000238175),
            new GeoPoint(0.0001371550, 0.0000153625),
            new GeoPoint(0.0001439425, 0.0000083850),
            new GeoPoint(0.0001439425, -0.0000083850),
            new GeoPoint(0.0001371550, -0.0000153625),
            new GeoPoint(0.0001201850, -0.0000238175),
            new GeoPoint(0.0000139750, -0.00002795),
            new GeoPoint(-0.0000559, -0.000151293),
            new GeoPoint(-0.0000838500000000, -0.000151293),
            new GeoPoint(-0.0000559, -0.00002795),
            new GeoPoint(-0.0001118, -0.00002795),
            new GeoPoint(-0.000142545, -0.0000698750),
            new GeoPoint(-0.0001607125, -0.0000698750),
            new GeoPoint(-0.0001607125, -0.0000209625),
        ];
    /// <summary>
    /// Base colors. Each one goes through ApplyColorBrightness with a window brightness setting
    /// before use, so these are full-brightness values.
    /// </summary>
    private static readonly Color sColorDataBlocks = Color.FromArgb(0, 208, 0);
    private static readonly Color sColorVector = Color.FromArgb(140, 140, 140);
    private static readonly Color sColorTargets = Color.FromArgb(248, 248, 248);
    private static readonly Color sColorHeavyTargets = Color.FromArgb(248, 128, 0);
    private static readonly Color sColorUnidentifiedTargets = Color.Cyan;
    private static readonly Color sColorHighlight = Color.White;
    /// <summary>
    /// Gray levels for history dots, indexed by history position, so dot 0 is drawn brightest (219)
    /// and later dots step down toward 87.
    /// </summary>
    private static readonly int[] sHistoryColors = { 219, 187, 161, 138, 118, 101, 87 };
    /// <summary>
    /// Depth for everything this element draws. Leaders, text and suspended-track squares use small
    /// offsets from it so they stack in a fixed order.
    /// </summary>
    private readonly double mZCoord;
    private readonly ISaabSaidTargetRepository mTargetRepository;
    private readonly ISaabSaidTrackRepository mTrackRepository;
    private readonly IInputManager mInputManager;
    /// <summary>
    /// Shapes built in Initialize and freed in Dispose. They stay null until Initialize has run.
    /// </summary>
    private Polygon mAircraftPolygon;
    private LineStrip mAlertOctagon;
    private LineStrip mAlertInhibitSquare;
    private LineStrip mHighlightRing;
    private readonly System.Timers.Timer mTimeshareTimer = new() { Interval = 2000.0D };
    /// <summary>
    /// Flips mAlertOn once per second.
    /// </summary>
    private readonly System.Timers.Timer mAlertTimer = new()
    {
        Interval = 1000.0D,
    };
    private bool mTimesharePrimary = true;
    private bool mAlertOn = true;
    /// <summary>
    /// Icons within hover range of the cursor, nearest first. It is rebuilt on each mouse move and
    /// cycled by the mouse wheel.
    /// </summary>
    private List<ISelectableIcon> mIconsInHoverRange = [];
    /// <summary>
    /// The icon drawn with the highlight ring. It is copied into mDisplayContext.SelectedIcon
    /// whenever it changes through the mouse.
    /// </summary>
    private ISelectableIcon? mHighlightedIcon;
    /// <summary>
    /// Set to 5 in the constructor. The input manager presumably uses it to rank this sink against
    /// others.
    /// </summary>
    public int InputPriority { get; }

    public WindowElementTargets(
        SaabSaidDisplayContext displayContext,
        SaabSaidWindow window,
        ISaabSaidWindowManager windowManager,
        ISaabSaidTargetRepository targetRepository,
        ISaabSaidTrackRepository trackRepository,
        IInputManager inputManager) : base(displayContext, window, windowManager)
    {
#pragma warning disable CS0618

        mTargetRepository = targetRepository;
        mTrackRepository = trackRepository;
        mInputManager = inputManager;
        // Timers are wired here but only started in Initialize, so the flags stay at their
        // starting values until then.
        mTimeshareTimer.Elapsed += TimeshareTimer_Tick;
        mAlertTimer.Elapsed += AlertTimer_Tick;

        InputPriority = 5;
        mZCoord = -5;

        // Registers with the display's event scope so that SaabSaidDbTraitAreaEdited and
        // SaabSaidDbAreasDeleted reach the HandleEvent overloads below.
        EventBus.Register(this, DisplaySettings.EventScope);
#pragma warning restore CS0618
    }

    /// <summary>
    /// Applies the edited area's traits to every track whose correlated target lies inside the
    /// area. Edits for other windows are ignored.
    /// </summary>
    public void HandleEvent(SaabSaidDbTraitAreaEdited e)
    {
        if (mWindow.Id != e.WindowId)
        {
            return;
        }

        foreach (var target in mTargetRepository.GetAll())
        {
            if (!e.DataBlockArea.Area.Contains(target.Location))
            {
                continue;
            }

            // Traits are stored on the track, keyed by this window's id. A target with no
            // correlated track is skipped by the null-conditional call.
            var track = mTrackRepository.GetByCorrelatedAircraftId(target.AircraftId);
            track?.SetDbTraits(mWindow.Id, e.DataBlockArea.Traits);
        }
    }

    /// <summary>
    /// For every deleted area, clears this window's traits on tracks whose targets lie inside it,
    /// so those tracks go back to the window settings.
    /// </summary>
    public void HandleEvent(SaabSaidDbAreasDeleted e)
    {
        foreach (var area in e.Areas)
        {
            foreach (var target in mTargetRepository.GetAll())
            {
                if (!area.Contains(target.Location))
                {
                    continue;
                }

                var track = mTrackRepository.GetByCorrelatedAircraftId(target.AircraftId);
                track?.SetDbTraits(mWindow.Id, null);
            }
        }
    }

    /// <summary>
    /// Builds the aircraft polygon, the alert shapes and the 20-sided highlight ring from generated
    /// regular-polygon points, and starts both timers. Render uses these shapes, so it must not run
    /// before this.
    /// </summary>
    public Task Initialize()
    {
        mTimeshareTimer.Start();
        mAlertTimer.Start();
        mAircraftPolygon = Engine.ConstructPolygon(AIRCRAFT_POINTS, mZCoord);
        mAlertOctagon = Engine.ConstructLineStrip(RenderUtils.GenerateRegularPolygonGeoPoints(8, 0.012), mZCoord, 2);
        mAlertInhibitSquare = Engine.ConstructLineStrip(RenderUtils.GenerateRegularPolygonGeoPoints(4, 0.01875), mZCoord, 2);
        mHighlightRing = Engine.ConstructLineStrip(RenderUtils.GenerateRegularPolygonGeoPoints(20, 0.012), mZCoord);

        return Task.CompletedTask;
    }

    private void TimeshareTimer_Tick(object? sender, EventArgs e)
    {
        mTimesharePrimary = !mTimesharePrimary;
    }

    private void AlertTimer_Tick(object? sender, EventArgs e)
    {
        mAlertOn = !mAlertOn;
    }

    /// <summary>
    /// Draw order matters: symbols and history first, then data blocks, then newly correlated
    /// tracks last so they appear over any data block that overlaps them.
    /// </summary>
    public void Render()
    {
        // Draw history and vectors first (indiscriminate)
        foreach (var target in mTargetRepository.GetAll())
        {
            // A target with no correlated track counts as not heavy.
            var isHeavy = mTrackRepository.GetByCorrelatedAircraftId(target.AircraftId)?.IsHeavy ?? false;

            // The highlight ring is skipped when the correlated track is suspended, because
            // suspended tracks are drawn as squares in the data-block pass instead of as aircraft
            // symbols.
            if (target == mHighlightedIcon && mTrackRepository.GetByCorrelatedAircraftId(target.AircraftId)?.Status != SaabSaidTrackStatus.Suspended)
            {
                DrawHighlight(target.Location, isHeavy);
            }

            var track = mTrackRepository.GetByCorrelatedAircraftId(target.AircraftId);

            // Only targets with a non-suspended correlated track get an aircraft symbol and a
            // vector line. History dots are drawn for every target regardless of its track.
            if (track != null && track.Status != SaabSaidTrackStatus.Suspended)
            {
                DrawAircraftModel(target.Location, target.TrueHeading, track.IsUnidentified, track.IsHeavy);

                // The track's per-window trait overrides the window setting when OverrideDbTraits
                // is set. A vector also needs a ground track on the target.
                if ((track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowVector : WindowSettings.ShowVectorLine)
                    && target.TrueGroundTrack != null)
                {
                    DrawVectorLine(target);
                }
            }

            if (WindowSettings.ShowHistory)
            {
                DrawHistory(target.HistoryLocations);
            }
        }

        // Draw data blocks
        var dbLocations = new List<Rectangle>();

        foreach (var track in mTrackRepository.GetAll().Where(t => t.Status.IsDisplayed()))
        {
            if (track.Status == SaabSaidTrackStatus.Suspended)
            {
                DrawSuspendedTrackModel(track);
                continue;
            }

            // A per-track true always shows the block and false always hides it. Null falls back
            // to the window's ShowDataBlocks and to the track's DataBlocksOff trait.
            var skipDatablock = track.GetShowDataBlock(mWindow.Id) switch
            {
                false => true,
                null => !WindowSettings.ShowDataBlocks || track.GetDbTraits(mWindow.Id)?.DataBlocksOff == true,
                _ => false,
            };

            if (skipDatablock)
            {
                continue;
            }

            DrawDataBlock(track, dbLocations);
        }

        // Draw newly-correlated tracks over data blocks
        foreach (var track in mTrackRepository.GetAll().Where(t => t.Status == SaabSaidTrackStatus.NewlyCorrelated))
        {
            if (track == mHighlightedIcon)
            {
                DrawHighlight(track.Location, track.IsHeavy);
            }

            DrawAircraftModel(track.Location, track.TrueHeading, track.IsUnidentified, track.IsHeavy);
        }
    }

    /// <summary>
    /// Scales ground speed by 1/3600, then by 1/60, then by the preference set's VectorLength. For
    /// example, 360 with VectorLength 60 gives 360/3600/60*60 = 0.1 along the ground track, or
    /// along true heading when there is no ground track.
    /// </summary>
    private void DrawVectorLine(SaabSaidTarget target)
    {
        double distancePerSecond = (target.GroundSpeed / 3600d / 60d) * CurrentPrefSet.VectorLength;

        GeoPoint vectorEnd = target.Location.AddVector(distancePerSecond, target.TrueGroundTrack ?? target.TrueHeading,
            mDisplayContext.LongitudeScaleFactor);

        var colorVector = RenderUtils.ApplyColorBrightness(sColorVector, WindowSettings.TrackBrightness);

        Engine.RenderLine(target.Location, vectorEnd, mZCoord, colorVector);
    }

    /// <summary>
    /// Color priority is unidentified, then heavy, then normal. The 1.5 scale still follows
    /// isHeavy, so an unidentified heavy aircraft is cyan but large.
    /// </summary>
    private void DrawAircraftModel(GeoPoint location, double heading, bool isUnidentified, bool isHeavy)
    {
        Color aircraftColorUnbrighted;

        if (isUnidentified)
        {
            aircraftColorUnbrighted = sColorUnidentifiedTargets;
        }
        else if (isHeavy)
        {
            aircraftColorUnbrighted = sColorHeavyTargets;
        }
        else
        {
            aircraftColorUnbrighted = sColorTargets;
        }

        var aircraftColor = RenderUtils.ApplyColorBrightness(aircraftColorUnbrighted, WindowSettings.TrackBrightness);

        var scaleFactor = isHeavy ? HEAVY_AIRCRAFT_SCALE_FACTOR : 1;

        Engine.RenderAtGeoPoint(mAircraftPolygon, location, (float)heading, scaleFactor, true, new PolygonRenderOptions(aircraftColor));
    }

    /// <summary>
    /// Draws a 130-unit cyan quad with a 110-unit quad over it, which leaves a cyan border. The
    /// inner quad is white when this track's aircraft is the selected icon and gray otherwise. The
    /// coast-list id is drawn in black one depth step above the quads.
    /// </summary>
    private void DrawSuspendedTrackModel(SaabSaidTrack track)
    {
        var colorClearedIFRSquare = RenderUtils.ApplyColorBrightness(Color.Cyan, WindowSettings.TrackBrightness);
        var colorFlightStripAnnotationSquare = RenderUtils.ApplyColorBrightness(
            track.AircraftId == mDisplayContext.SelectedIcon?.AircraftId
                ? Color.White
                : Color.Gray,
            WindowSettings.TrackBrightness);
        var colorOutline = RenderUtils.ApplyColorBrightness(Color.Black, WindowSettings.TrackBrightness);

        Engine.RenderQuad(track.Location, new SizeF(130, 130), mZCoord + 0.1, colorClearedIFRSquare);
        Engine.RenderQuad(track.Location, new SizeF(110, 110), mZCoord + 0.1, colorFlightStripAnnotationSquare);

        var trackId = new TextFragment(track.CoastListId, colorOutline);

        Engine.RenderText(trackId, track.Location, mZCoord + 0.2, FontType.SaabSaid);
    }

    private void DrawHighlight(GeoPoint location, bool isHeavy)
    {
        var highlightColor = RenderUtils.ApplyColorBrightness(sColorHighlight, WindowSettings.TrackBrightness);

        Engine.RenderAtGeoPoint(mHighlightRing, location, 0, isHeavy ? HEAVY_AIRCRAFT_SCALE_FACTOR : 1, true, new LineStripRenderOptions(highlightColor));
    }

    /// <summary>
    /// Draws at most HistoryLength dots, for example 3 dots when there are 5 locations and
    /// HistoryLength is 3. Dot i takes gray level sHistoryColors[i].
    /// </summary>
    private void DrawHistory(List<GeoPoint> historyLocations)
    {
        for (var i = 0; i < Math.Min(historyLocations.Count, WindowSettings.HistoryLength); ++i)
        {
            var historyColor = RenderUtils.ApplyColorBrightness(
                Color.FromArgb(sHistoryColors[i], sHistoryColors[i], sHistoryColors[i]),
                WindowSettings.TrackBrightness);

            Engine.RenderCircle(historyLocations[i], 0.003f, mZCoord - 0.01, historyColor);
        }
    }

    /// <summary>
    /// The steps run in order: build text and sizes, pick a layout, draw it, then record its
    /// rectangle so later tracks in the same frame avoid it.
    /// </summary>
    private void DrawDataBlock(SaabSaidTrack track, List<Rectangle> placedDataBlocks)
    {
        var content = BuildDataBlockContent(track);

        // A per-track Default means "no override" and falls back to the window direction as well.
        var preferredDirection = track.GetLeaderDirection(mWindow.Id) ?? WindowSettings.LeaderDirection;
        if (preferredDirection == LeaderDirection.Default)
        {
            preferredDirection = WindowSettings.LeaderDirection;
        }

        // Leader length is in units, which ComputeDataBlockLayout turns into pixels at 15 per
        // unit.
        var preferredLength = track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).LeaderLength : WindowSettings.LeaderLength;

        // With deconfliction off, the preferred direction and length are used even if the block
        // overlaps others.
        var layout = WindowSettings.LabelDeconflictEnabled
            ? DeconflictDataBlock(in content, preferredDirection, preferredLength, placedDataBlocks)
            : ComputeDataBlockLayout(in content, preferredDirection, preferredLength);

        RenderDataBlock(in content, in layout);

        placedDataBlocks.Add(layout.BoundingRect);
    }

    /// <summary>
    /// Gathers everything that does not depend on leader placement (fragments, font, color,
    /// line-width bookkeeping, screen position and measured size), so DeconflictDataBlock can try
    /// many layouts without rebuilding text.
    /// </summary>
    private DataBlockContent BuildDataBlockContent(SaabSaidTrack track)
    {
        // Determine fonts, sizes, and colors
        var fontSize = track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).DataBlocksCharSize : WindowSettings.DataBlockCharSize;
        // Character height at this font size. It becomes the LineHeight used to place the block
        // vertically.
        var fontSizeSmall = Engine.GetCharSize(FontType.SaabSaid, fontSize).Height;
        var colorDataBlocks = RenderUtils.ApplyColorBrightness(
            sColorDataBlocks,
            track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).DataBlocksBrightness : WindowSettings.DataBlocksBrightness);

        // Line 0 is the DUP BCN line
        var fragments = new List<TextFragment>();
        BuildDbLine0(track, fragments, colorDataBlocks, fontSize, out var longestHighestLineNumber, out var longestLowestLineNumber, out var maxLineWidth);

        if (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).FullDataBlocks : WindowSettings.FullDataBlocks)
        {
            // Line 1 and 2 are the full data block
            BuildFullDataBlock(track, fragments, colorDataBlocks, fontSize, ref longestHighestLineNumber, ref longestLowestLineNumber, ref maxLineWidth);
        }
        else
        {
            BuildPartialDataBlock(track, fragments, colorDataBlocks, fontSize, ref longestHighestLineNumber, ref longestLowestLineNumber, ref maxLineWidth);
        }

        // Create rectangle to manage layout
        var dbLocationPrecalc = Engine.GeoPointToPoint(track.Location);

        var textBlock = new TextBlock(fragments, LINE_SPACING);
        var dbSizePrecalc = Engine.MeasureText(textBlock, FontType.SaabSaid, fontSize);

        return new DataBlockContent(
            fragments,
            fontSize,
            fontSizeSmall,
            colorDataBlocks,
            longestHighestLineNumber,
            longestLowestLineNumber,
            maxLineWidth,
            dbLocationPrecalc,
            dbSizePrecalc);
    }

    /// <summary>
    /// Tries lengths from preferredLength up to MAX_LEADER_LENGTH and, at each length, all eight
    /// directions clockwise from the preferred one. For example, SW (index 5) tries SW, W, NW, N,
    /// NE, E, SE, S before the length grows by one. The first layout that overlaps no placed block
    /// wins. If none does, or preferredLength is already above the maximum, it returns the
    /// preferred layout even though it overlaps.
    /// </summary>
    private static DataBlockLayout DeconflictDataBlock(
        in DataBlockContent content,
        LeaderDirection preferredDirection,
        int preferredLength,
        List<Rectangle> placedDataBlocks)
    {
        var directionStartIndex = Array.IndexOf(sLeaderDirectionDeconflictionOrder, preferredDirection);

        // A direction missing from the order array, such as Default, starts the search at NE,
        // which matches GetLeaderData's 45° fallback.
        if (directionStartIndex < 0)
        {
            directionStartIndex = Array.IndexOf(sLeaderDirectionDeconflictionOrder, LeaderDirection.NE);
        }

        for (var length = preferredLength; length <= SaabSaidDisplayContext.MAX_LEADER_LENGTH; ++length)
        {
            for (var offset = 0; offset < sLeaderDirectionDeconflictionOrder.Length; ++offset)
            {
                var direction = sLeaderDirectionDeconflictionOrder[(directionStartIndex + offset) % sLeaderDirectionDeconflictionOrder.Length];
                var candidate = ComputeDataBlockLayout(in content, direction, length);

                if (!placedDataBlocks.Any(r => r.IntersectsWith(candidate.BoundingRect)))
                {
                    return candidate;
                }
            }
        }

        return ComputeDataBlockLayout(in content, preferredDirection, preferredLength);
    }

    /// <summary>
    /// Produces screen positions only; nothing is drawn here. Each length unit is 15 pixels, so 3
    /// units is 45.
    /// </summary>
    private static DataBlockLayout ComputeDataBlockLayout(in DataBlockContent content, LeaderDirection direction, int leaderLengthUnits)
    {
        GetLeaderData(direction, out var leaderHeading, out var leftDataBlock);
        var leaderLengthPixels = leaderLengthUnits * 15;

        // deltaY is subtracted from the screen Y, so a positive deltaY moves up the screen, where
        // Y grows downward.
        NavCalc.GetDeltas(LEADER_LINE_OFFSET, leaderHeading, out var deltaX, out var deltaY);
        var leaderLineStartLocation = new Point(
            content.ScreenLocation.X + (int)deltaX,
            content.ScreenLocation.Y - (int)deltaY);

        // A zero length still sets the block 10 pixels out so it does not sit on the symbol.
        // RenderDataBlock draws no leader in that case because LeaderLength stays 0.
        NavCalc.GetDeltas(leaderLengthPixels == 0 ? 10 : leaderLengthPixels, leaderHeading, out deltaX, out deltaY);
        var dataBlockLocation = new Point(
            content.ScreenLocation.X + (int)deltaX,
            content.ScreenLocation.Y - (int)deltaY);

        int additionalOffset = 0;
        if (leftDataBlock)
        {
            additionalOffset = (content.LineHeight + LINE_SPACING) * (-1 + (direction != LeaderDirection.NW ? content.LongestHighestLineNumber : content.LongestLowestLineNumber));
        }

        // Left blocks end 2 pixels before the leader tip by subtracting MaxLineWidth, and right
        // blocks start 2 pixels after it. Vertically the origin is lifted by 1.5 line heights plus
        // 2, for example 12*3/2+2=20 pixels for LineHeight 12.
        var renderOrigin = new Point(
            dataBlockLocation.X + (leftDataBlock ? -2 - content.MaxLineWidth : 2),
            dataBlockLocation.Y - (content.LineHeight * 3 / 2) - 2 - additionalOffset);

        var boundingRect = new Rectangle(renderOrigin.X, renderOrigin.Y, content.DbSize.Width, content.DbSize.Height);

        return new DataBlockLayout(leaderLineStartLocation, dataBlockLocation, leaderLengthPixels, renderOrigin, boundingRect);
    }

    private void RenderDataBlock(in DataBlockContent content, in DataBlockLayout layout)
    {
        if (layout.LeaderLength > 0)
        {
            Engine.RenderLine(
                layout.LeaderLineStartLocation,
                layout.DataBlockLocation,
                mZCoord + 0.2,
                content.Color);
        }

        Engine.RenderText(
            new TextBlock(content.Fragments, LINE_SPACING),
            layout.RenderOrigin,
            mZCoord + 0.2,
            FontType.SaabSaid,
            content.FontSize);
    }

    /// <summary>
    /// Maps each direction to a compass heading in degrees. Only SW, W and NW put the block on the
    /// left. NE and any unlisted value, Default included, fall to 45°.
    /// </summary>
    private static void GetLeaderData(LeaderDirection leaderDirection, out int leaderHeading, out bool leftDatablock)
    {
        leftDatablock = false;

        switch (leaderDirection)
        {
            case LeaderDirection.N:
                leaderHeading = 360;
                return;
            case LeaderDirection.E:
                leaderHeading = 90;
                return;
            case LeaderDirection.SE:
                leaderHeading = 135;
                return;
            case LeaderDirection.S:
                leaderHeading = 180;
                return;
            case LeaderDirection.SW:
                leftDatablock = true;
                leaderHeading = 225;
                return;
            case LeaderDirection.W:
                leftDatablock = true;
                leaderHeading = 270;
                return;
            case LeaderDirection.NW:
                leftDatablock = true;
                leaderHeading = 315;
                return;
            default:
                leaderHeading = 45;
                break;
        }
    }

    private void BuildDbLine0(SaabSaidTrack track, List<TextFragment> fragments, Color colorDataBlocks, int fontSize, out int longestHighestLineNumber, out int longestLowestLineNumber, out int maxLineWidth)
    {
        // An empty string still yields its own line, because the fragment ends with a newline.
        var line0 = track.IsDuplicateBeaconCode ? "DUP BCN" : "";
        fragments.Add(new TextFragment(line0, colorDataBlocks, addNewLineToEnd: true));
        maxLineWidth = Engine.MeasureText(line0, FontType.SaabSaid, fontSize).Width;
        longestHighestLineNumber = 0;
        longestLowestLineNumber = 0;
    }

    private void BuildFullDataBlock(SaabSaidTrack track, List<TextFragment> fragments, Color colorDataBlocks, int fontSize, ref int longestHighestLineNumber, ref int longestLowestLineNumber, ref int maxLineWidth)
    {
        BuildFullDbLine1(track, fragments, colorDataBlocks, fontSize, ref longestHighestLineNumber, ref longestLowestLineNumber, ref maxLineWidth);
        BuildFullDbLine2(track, fragments, colorDataBlocks, fontSize, ref longestHighestLineNumber, ref longestLowestLineNumber, ref maxLineWidth);
    }

    private void BuildFullDbLine1(SaabSaidTrack track, List<TextFragment> fragments, Color colorDataBlocks, int fontSize, ref int longestHighestLineNumber, ref int longestLowestLineNumber, ref int maxLineWidth)
    {
        var callsignOrBeaconField = GetCallsignOrBeaconField(track);

        var showAltitude = track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowAltitude : CurrentPrefSet.ShowAltitudeInDb;

        // The altitude goes through ToHundreds and is padded to three digits, so a result of 35
        // shows as "035".
        var flAnnotation = track.AltitudeTrue != null
            ? Convert.ToInt32(track.AltitudeTrue).ToHundreds().ToString("000")
            : "";
        var altitudeField = FormatField(showAltitude, flAnnotation, FIELD_WIDTH_ALTITUDE);
        var isCoasting = track.Status.IsCoasting();
        // Coasting tracks always show the sensor field, labeled CST, whatever the traits say.
        // Other tracks show ADS only when it is enabled.
        var showSensors = isCoasting || (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowSensors : CurrentPrefSet.ShowSensorsInDb);
        var sensorAnnotation = isCoasting ? "CST" : "ADS";
        var sensorField = FormatField(showSensors, sensorAnnotation, FIELD_WIDTH_SENSOR);

        var line1 = JoinFields(callsignOrBeaconField, altitudeField, sensorField);

        fragments.Add(new TextFragment(line1, colorDataBlocks, addNewLineToEnd: true));
        var line1Size = Engine.MeasureText(line1, FontType.SaabSaid, fontSize);

        // In the real scope code, they use the width of the entire line, including blank spaces, when determining leader length/direction, so
        // we'll do the same
        CalculateLineSizes(1, line1Size.Width, ref maxLineWidth, ref longestHighestLineNumber, ref longestLowestLineNumber);
    }

    /// <summary>
    /// Has a side effect: once ShowBeaconCodeUntil has passed, it is cleared on the track, so the
    /// callsign comes back on a later frame.
    /// </summary>
    private string GetCallsignOrBeaconField(SaabSaidTrack track)
    {
        // Shows the callsign when there is one, unless the beacon code is being shown for a while;
        // for a duplicate beacon code it alternates between callsign and beacon code every two seconds
        string callsignOrBeaconField;

        // For a duplicate beacon code the callsign shows only while mTimesharePrimary is false, so
        // it alternates with the beacon code on each 2-second tick.
        if (!string.IsNullOrWhiteSpace(track.Callsign) && track.ShowBeaconCodeUntil == null && (!track.IsDuplicateBeaconCode || !mTimesharePrimary))
        {
            callsignOrBeaconField = track.Callsign + track.VoiceType.GetAircraftIdTag();
        }
        else if (track.BeaconCode != null)
        {
            // Zero-padded to four digits, so 7 shows as "0007".
            callsignOrBeaconField = track.BeaconCode.Value.ToString("0000");
        }
        else
        {
            callsignOrBeaconField = "NO BCN";
        }

        // A null ShowBeaconCodeUntil compares as false here, so only a set, expired time is
        // cleared.
        if (track.ShowBeaconCodeUntil < DateTime.UtcNow)
        {
            track.ShowBeaconCodeUntil = null;
        }

        return callsignOrBeaconField;
    }

    private void BuildFullDbLine2(SaabSaidTrack track, List<TextFragment> fragments, Color colorDataBlocks, int fontSize, ref int longestHighestLineNumber, ref int longestLowestLineNumber, ref int maxLineWidth)
    {
        var aircraftTypeField = FormatField(
            track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowAircraftType : CurrentPrefSet.ShowAircraftTypeInDb,
            track.AircraftType,
            FIELD_WIDTH_AIRCRAFT_TYPE);
        var aircraftCategoryField = FormatField(
            track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowAircraftCategory : CurrentPrefSet.ShowAircraftCategoryInDb,
            track.Category,
            FIELD_WIDTH_AIRCRAFT_CATEGORY);
        var fixField = FormatField(
            track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowFix : CurrentPrefSet.ShowFixInDb,
            track.Fix, FIELD_WIDTH_FIX);
        var showVelocity = track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowVelocity : CurrentPrefSet.ShowVelocityInDb;

        // Groundspeed is shown in tens of knots
        var velocityString = ((int)Math.Round(track.GroundSpeed / 10.0)).ToString("00");
        var velocityField = FormatField(showVelocity, velocityString, FIELD_WIDTH_VELOCITY);

        var showScratchpads = track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowScratchpads : CurrentPrefSet.ShowScratchpadsInDb;
        var scratchpad1 = showScratchpads && !string.IsNullOrWhiteSpace(track.Scratchpad1) ? track.Scratchpad1 : null;
        var scratchpad2 = showScratchpads && !string.IsNullOrWhiteSpace(track.Scratchpad2) ? track.Scratchpad2 : null;

        var dbLinePrimary = JoinFields(aircraftTypeField, aircraftCategoryField, fixField, velocityField);
        var dbLineSecondary = JoinFields(scratchpad1, scratchpad2);
        var dbLine2 = "";

        // The primary and secondary fields alternate showing every two seconds if both are present.
        // If only one is present, it always shows
        if (DisplayDbLine2Primary(track))
        {
            dbLine2 = dbLinePrimary;
        }
        else if (DisplayDbLine2Secondary(track))
        {
            dbLine2 = dbLineSecondary;
        }

        // In the real scope code, they use the width of the entire line, including blank spaces, when determining leader length/direction, so
        // we'll do the same
        Size line2Size;
        // Measures whichever line has more characters when there is a secondary, so the width used
        // for layout does not change as the two lines alternate. The comparison counts characters,
        // not pixels.
        if (DbLine2SecondaryHasValue(track) && dbLineSecondary.Length > dbLinePrimary.Length)
        {
            line2Size = Engine.MeasureText(dbLineSecondary, FontType.SaabSaid, fontSize);
        }
        else
        {
            line2Size = Engine.MeasureText(dbLinePrimary, FontType.SaabSaid, fontSize);
        }

        CalculateLineSizes(2, line2Size.Width, ref maxLineWidth, ref longestHighestLineNumber, ref longestLowestLineNumber);

        // The last fragment has no trailing newline, so the block ends here.
        fragments.Add(new TextFragment(dbLine2, colorDataBlocks));
    }

    private bool DisplayDbLine2Primary(SaabSaidTrack track)
    {
        // Primary shows in the primary timeshare phase, or always when there is no secondary
        // content.
        return DbLine2PrimaryHasValue(track) && (mTimesharePrimary || !DbLine2SecondaryHasValue(track));
    }

    private bool DisplayDbLine2Secondary(SaabSaidTrack track)
    {
        return DbLine2SecondaryHasValue(track) && (!mTimesharePrimary || !DbLine2PrimaryHasValue(track));
    }

    private bool DbLine2PrimaryHasValue(SaabSaidTrack track)
    {
        // Turning on velocity alone makes the primary line count as having content, since speed is
        // always formatted even when it is zero.
        return (!string.IsNullOrWhiteSpace(track.AircraftType) && (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowAircraftType : CurrentPrefSet.ShowAircraftTypeInDb)) ||
            (!string.IsNullOrWhiteSpace(track.Category) && (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowAircraftCategory : CurrentPrefSet.ShowAircraftCategoryInDb)) ||
            (!string.IsNullOrWhiteSpace(track.Fix) && (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowFix : CurrentPrefSet.ShowFixInDb)) ||
            (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowVelocity : CurrentPrefSet.ShowVelocityInDb);
    }

    private bool DbLine2SecondaryHasValue(SaabSaidTrack track)
    {
        return (track.OverrideDbTraits(mWindow.Id) ? track.GetDbTraits(mWindow.Id).ShowScratchpads : CurrentPrefSet.ShowScratchpadsInDb)
            && (!string.IsNullOrWhiteSpace(track.Scratchpad1) || !string.IsNullOrWhiteSpace(track.Scratchpad2));
    }

    private static void CalculateLineSizes(int lineNumber, int lineWidth, ref int maxLineWidth, ref int longestHighestLineNumber, ref int longestLowestLineNumber)
    {
        if (maxLineWidth < lineWidth)
        {
            maxLineWidth = lineWidth;
            longestHighestLineNumber = lineNumber;
            longestLowestLineNumber = lineNumber;
        }
        else if (maxLineWidth == lineWidth)
        {
            longestLowestLineNumber = lineNumber;
        }
    }

    /// <summary>
    /// Null means the field is left out by JoinFields. A selected field with no value keeps its
    /// column as spaces, so altitude with no data becomes three spaces.
    /// </summary>
    private static string? FormatField(bool isSelected, string? value, int width)
    {
        if (!isSelected)
        {
            return null;
        }

        return string.IsNullOrEmpty(value) ? new string(' ', width) : value;
    }

    /// <summary>
    /// Drops null fields and joins the rest with single spaces, so ("N1", null, "CST") gives "N1
    /// CST".
    /// </summary>
    private static string JoinFields(params string?[] fields) => string.Join(' ', fields.Where(f => f != null));

    private void BuildPartialDataBlock(SaabSaidTrack track, List<TextFragment> fragments, Color colorDataBlocks, int fontSize, ref int longestHighestLineNumber, ref int longestLowestLineNumber, ref int maxLineWidth)
    {
        var callsignOrBeaconField = GetCallsignOrBeaconField(track);

        fragments.Add(new TextFragment(callsignOrBeaconField, colorDataBlocks, addNewLineToEnd: true));
        var line1Size = Engine.MeasureText(callsignOrBeaconField, FontType.SaabSaid, fontSize);

        // In the real scope code, they use the width of the entire line, including blank spaces, when determining leader length/direction, so
        // we'll do the same
        CalculateLineSizes(1, line1Size.Width, ref maxLineWidth, ref longestHighestLineNumber, ref longestLowestLineNumber);
    }

    /// <summary>
    /// Cycles the selection through the icons in hover range and wraps at the ends. Returning true
    /// consumes the wheel event. With fewer than two icons it does nothing and returns false.
    /// </summary>
    public bool HandleMouseWheel(CRCMouseWheelEventArgs e)
    {
        if (mIconsInHoverRange.Count < 2)
        {
            return false;
        }

        // IndexOf gives -1 when the selected icon is not in range, so scrolling up then picks
        // index 0 and scrolling down picks the last icon. With 3 icons, scrolling up from index 2
        // wraps to 0.
        var iconIndex = mIconsInHoverRange.IndexOf(mDisplayContext.SelectedIcon);

        if (e.Delta.Y > 0)
        {
            iconIndex = iconIndex == mIconsInHoverRange.Count - 1 ? 0 : iconIndex + 1;
        }
        else
        {
            iconIndex = iconIndex <= 0 ? mIconsInHoverRange.Count - 1 : iconIndex - 1;
        }

        mHighlightedIcon = mIconsInHoverRange[iconIndex];
        mDisplayContext.SelectedIcon = mHighlightedIcon;

        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);

        return true;
    }

    /// <summary>
    /// Highlighting follows the mouse only while the current command processes icon slews.
    /// Otherwise the highlight, the selection and the range list are cleared. The move is never
    /// consumed.
    /// </summary>
    public bool HandleMouseMove(CRCMouseEventArgs e)
    {
        if (mInputManager.Command.ProcessOnIconSlew)
        {
            DetectHighlightedIcon();
        }
        else
        {
            mHighlightedIcon = null;
            mDisplayContext.SelectedIcon = null;
            mIconsInHoverRange.Clear();
        }

        return false;
    }

    /// <summary>
    /// Right click slews the highlighted icon as a right click. Left click with exactly Alt
    /// publishes WallopRequested for a target or a target-correlated track, exactly Control
    /// publishes FlightPlanRequested, and anything else slews. Every path returns false, so the
    /// click is not consumed.
    /// </summary>
    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        if (mHighlightedIcon is var icon and not null && e.Button == MouseButton.Right)
        {
            mInputManager.HandleIconSlew(icon, false, isRightClick: true);
            return false;
        }

        if (mHighlightedIcon is { } selected && e.Button == MouseButton.Left)
        {
            if (e.KeyModifiers == KeyModifiers.Alt && (selected is SaabSaidTarget || (selected is SaabSaidTrack selectedTrack && selectedTrack.Status.IsCorrelatedWithTarget())))
            {
                EventBus.Publish(this, new WallopRequested(selected.AircraftId));
            }
            else if (e.KeyModifiers == KeyModifiers.Control)
            {
                EventBus.Publish(this, new FlightPlanRequested(selected.AircraftId));
            }
            else
            {
                mInputManager.HandleIconSlew(selected, false, isRightClick: false);
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Candidates are targets within 150 feet of the cursor plus tracks not correlated with a
    /// target, sorted nearest first.
    /// </summary>
    private void DetectHighlightedIcon()
    {
        var mouseCoords = Engine.PointToClient(GCursor.Position);
        var mouseLocation = Engine.PointToGeoPoint(mouseCoords);

        var maxHoverRange = GeoCalc.FeetToDegrees(MAX_HOVER_RANGE_FEET);

        var nearbyTargets = (IEnumerable<ISelectableIcon>)mTargetRepository.GetAll()
            .Where(t => t.Location.DistanceTo(mouseLocation, mDisplayContext.LongitudeScaleFactor) <= maxHoverRange);

        nearbyTargets = nearbyTargets.Concat(mTrackRepository.GetAll().Where(
            t => !t.Status.IsCorrelatedWithTarget() && t.Location.DistanceTo(mouseLocation, mDisplayContext.LongitudeScaleFactor) <= maxHoverRange));

        mIconsInHoverRange = [.. nearbyTargets.OrderBy(t => t.Location.DistanceTo(mouseLocation, mDisplayContext.LongitudeScaleFactor))];

        // An existing highlight that is still in range is kept, so a wheel choice survives small
        // mouse moves. A redraw is requested only when a new icon becomes highlighted.
        if (mIconsInHoverRange.Count > 0)
        {
            if (mHighlightedIcon is null || !mIconsInHoverRange.Contains(mHighlightedIcon))
            {
                mHighlightedIcon = mIconsInHoverRange[0];
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            }
        }
        else
        {
            // Clearing the highlight when nothing is in range requests no redraw, so the ring may
            // stay until the next frame is drawn for some other reason.
            mHighlightedIcon = null;
        }

        mDisplayContext.SelectedIcon = mHighlightedIcon;
    }

    /// <summary>
    /// Guarded by mIsDisposed. It frees the shapes from Initialize, detaches and disposes both
    /// timers, and leaves the event bus before the base class disposes.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            Engine.Deconstruct(mAircraftPolygon);
            Engine.Deconstruct(mAlertOctagon);
            Engine.Deconstruct(mAlertInhibitSquare);
            Engine.Deconstruct(mHighlightRing);

            mTimeshareTimer.Elapsed -= TimeshareTimer_Tick;
            mAlertTimer.Elapsed -= AlertTimer_Tick;
            mTimeshareTimer.Dispose();
            mAlertTimer.Dispose();

            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Text and measurements built once per track per frame and passed by in to each layout
    /// attempt. LineHeight carries the character height from BuildDataBlockContent.
    /// </summary>
    private readonly record struct DataBlockContent(
        List<TextFragment> Fragments,
        int FontSize,
        int LineHeight,
        Color Color,
        int LongestHighestLineNumber,
        int LongestLowestLineNumber,
        int MaxLineWidth,
        Point ScreenLocation,
        Size DbSize);

    /// <summary>
    /// One candidate placement in screen pixels. LeaderLength is in pixels, and 0 means no leader
    /// is drawn. BoundingRect is what later blocks test for overlap.
    /// </summary>
    private readonly record struct DataBlockLayout(
        Point LeaderLineStartLocation,
        Point DataBlockLocation,
        int LeaderLength,
        Point RenderOrigin,
        Rectangle BoundingRect);

    /// <summary>
    /// Clockwise order starting at N. DeconflictDataBlock walks it modulo its length from the
    /// preferred direction.
    /// </summary>
    private static readonly LeaderDirection[] sLeaderDirectionDeconflictionOrder =
    [
        LeaderDirection.N,
        LeaderDirection.NE,
        LeaderDirection.E,
        LeaderDirection.SE,
        LeaderDirection.S,
        LeaderDirection.SW,
        LeaderDirection.W,
        LeaderDirection.NW,
    ];

    /// <summary>
    /// Hover radius converted to degrees in DetectHighlightedIcon. Field widths set how many spaces
    /// stand in for a selected field with no value.
    /// </summary>
    private const int MAX_HOVER_RANGE_FEET = 150;
    private const int FIELD_WIDTH_ALTITUDE = 3;
    private const int FIELD_WIDTH_SENSOR = 3;
    private const int FIELD_WIDTH_AIRCRAFT_TYPE = 4;
    private const int FIELD_WIDTH_AIRCRAFT_CATEGORY = 1;
    private const int FIELD_WIDTH_FIX = 3;
    private const int FIELD_WIDTH_VELOCITY = 2;
}
