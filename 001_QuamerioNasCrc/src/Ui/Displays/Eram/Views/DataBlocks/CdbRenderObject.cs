using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

/// <summary>
/// Render object for Coast Data Blocks (CDB).
/// </summary>
public class CdbRenderObject : LeaderLineDataBlockRenderObject
{
    private string mLine1 = "";
    private string mLine2 = "";
    private string mLine3 = "";

    /// <summary>
    /// Create a new <see cref="CdbRenderObject"/>.
    /// </summary>
    /// <param name="cdb"><see cref="Cdb"/> for this render object.</param>
    /// <param name="displayContext"><see cref="EramDisplayContext"/> for calculations.</param>
    /// <param name="styleManager"><see cref="IStyleManager"/> used for styling</param>
    /// <param name="targetRepository"><see cref="IRadarTargetRepository"/> for information.</param>
    /// <param name="trackRepository"><see cref="ITrackRepository"/> for track information.</param>
    /// <param name="flightPlanRepository">Flight plan repository for flight plan information.</param>
    public CdbRenderObject(
        Cdb cdb,
        EramDisplayContext displayContext,
        IStyleManager styleManager,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        FlightPlans.IFlightPlanRepository flightPlanRepository)
        : base(
            cdb,
            displayContext,
            targetRepository,
            trackRepository,
            flightPlanRepository,
            styleManager)
    { }

    /// <summary>
    /// Get <see cref="DataBlock"/> as <see cref="Cdb"/>
    /// </summary>
    public Cdb Cdb => (Cdb)DataBlock;

    /// <summary>
    /// Bounding rectangle of the dwell emphasis box.
    /// </summary>
    public Rectangle DwellBoxBounds { get; private set; }

    /// <summary>
    /// Bounding rectangle of the data block portion.
    /// </summary>
    public Rectangle FieldABounds { get; private set; }

    /// <summary>
    /// Update anchor location, visibility, and data.
    /// </summary>
    private void Update()
    {
        // Visibility is cleared first, so every early return below leaves the block hidden, with
        // the line text kept from the last successful update.
        IsVisible = false;

        var target = mTargetRepository.Get(AircraftId);

        if (target == null)
            return;

        // The anchor is set before the ground-track check, so a target that has a location but no
        // ground track still moves the anchor while staying hidden.
        AnchorLocation = Engine.GeoPointToPoint(target.Location);

        if (target.GroundTrack == null)
            return;

        mLine1 = GetLine1(target);
        mLine2 = GetLine2(target);
        mLine3 = GetLine3(target);

        IsVisible = true;
    }

    /// <summary>
    /// Get the callsign line (first line) for the radar target.
    /// </summary>
    /// <param name="target">Radar target affected.</param>
    /// <returns>Formatted display text.</returns>
    private string GetLine1(EramTarget target)
    {
        // The broadcast flight ID takes priority over the beacon code unless the BcastFlid filter
        // is set. Without either one, four question marks fill the slot.
        if (target.AdsbFlightId != null && !DisplaySettings.DbFieldFilters.IsSet(DbFieldFilters.BcastFlid))
            return $"TFC{target.AdsbFlightId}";

        // The beacon code is zero-padded to four digits, so 17 is shown as 0017.
        return target.BeaconCode != null ? $"TFC{target.BeaconCode.Value:0000}" : "TFC????";
    }

    /// <summary>
    /// Get the aircraft type and altitude line (second line) for the radar target.
    /// </summary>
    /// <param name="target">Radar target affected.</param>
    /// <returns>Formatted display text.</returns>
    private static string GetLine2(EramTarget target)
    {
        // With no adjusted altitude the line is empty but is still added as a fragment in Render,
        // so it keeps its slot.
        if (target.AdjustedAltitude == null)
            return "";

        var climbSymbol = target.VerticalSpeed > 0 ? EramChar.NoEscClimbArrow.ToChar() : EramChar.NoEscDescendArrow.ToChar();

        // A vertical speed of exactly zero shows a space, so the altitude column stays in the same
        // place. Any positive value shows the climb arrow and any negative value shows the descend
        // arrow.
        var vi = target.VerticalSpeed == 0 ? ' ' : climbSymbol;

        return $"0A0{vi}{target.AdjustedAltitude}";
    }

    /// <summary>
    /// Get the beacon code and status line (third line) for the radar target.
    /// </summary>
    /// <param name="target">Radar target affected.</param>
    /// <returns>Formatted display text.</returns>
    private string GetLine3(EramTarget target)
    {
        // A code for which IsSpc is true always shows its SPC text. Any other code is shown as
        // four digits only when the Code override is set; otherwise the line is empty.
        return target.BeaconCode != null
            ? target.BeaconCode.Value.IsSpc()
                ? target.BeaconCode.Value.ToSpc().ToString()
                : DisplaySettings.DbFieldOverrides.IsSet(DbFieldOverrides.Code)
                    ? target.BeaconCode.Value.ToString("D4")
                    : ""
            : "";
    }

    /// <summary>
    /// Perform render operations.
    /// </summary>
    /// <param name="blinkOn">Whether the blink phase is on.</param>
    /// <param name="timeSharePhase">Current time share phase.</param>
    public override void Render(bool blinkOn, bool timeSharePhase)
    {
        // Render calls Update first, so the anchor, visibility and the three line strings are
        // refreshed on every frame before any drawing starts; a hidden block draws nothing.
        Update();
        if (!IsVisible)
            return;

        var fieldAStyle = Cdb.DwellDisplayed ? mStyles.CdbWithEmphasisFieldA : mStyles.CdbFieldA;

        var zIndex = GetDisplayPrecedence().GetZIndex(DisplaySettings);

        RenderTrackSymbol(zIndex);

        // Line 1 is swapped for the same number of spaces when the blink phase is off, which keeps
        // the block width and the leader-line anchoring the same in both phases.
        var fragments = new List<TextFragment>(2)
        {
            new(blinkOn ? mLine1 : new string(' ', mLine1.Length), fieldAStyle.ForegroundColor, addNewLineToEnd: true),
            new (mLine2, fieldAStyle.ForegroundColor, addNewLineToEnd: true)
        };

        // Line 3 is added only when it has content, so a block with no beacon line measures two
        // lines tall and the dwell box fits closely around it.
        if (!string.IsNullOrWhiteSpace(mLine3))
        {
            fragments.Add(new TextFragment(mLine3, fieldAStyle.ForegroundColor));
        }

        var textBlock = new TextBlock(fragments, LINE_SPACING);

        //Deal with velocity limit.

        var velocityVectorStyle = Cdb.DwellDisplayed ? mStyles.CdbWithEmphasisLeaderLinesVelocityVector : mStyles.CdbLeaderLinesVelocityVector;

        RenderVelocityVector(velocityVectorStyle, false, zIndex, out var showLimitSymbol);

        //Calculate x position of text.

        var blockSize = Engine.MeasureText(textBlock, FontType.EramText, mStyles.FdbDataSelectableHsfIndicatorLiaIndicator.FontSize);
        var firstLineSize = Engine.MeasureText(mLine1, FontType.EramText, mStyles.FdbDataSelectableHsfIndicatorLiaIndicator.FontSize);
        var lineHeight = Engine.GetCharSize(FontType.EramText, mStyles.FdbDataSelectableHsfIndicatorLiaIndicator.FontSize).Height;

        //Calculate line points.

        var (point1, point2) = GetLeaderLinePoints(Cdb.LeaderDirection, GetLeaderLinePixels(Cdb.LeaderLength));

        //Render the line.

        Engine.RenderLine(point1, point2, zIndex, fieldAStyle.ForegroundColor, style: showLimitSymbol ? LineStyle.LongDashed : LineStyle.Solid);

        //Calculate the text position.

        var textPosition = new Point(
            point2.X + (Cdb.LeaderDirection.IsLeftSideEram() ? -(blockSize.Width + DB_LEADER_OFFSET) : DB_LEADER_OFFSET),
            point2.Y - lineHeight);

        //Calculate bounding boxes and render text

        DwellBoxBounds = Rectangle.Inflate(new Rectangle(textPosition, blockSize), DWELL_PADDING, DWELL_PADDING);
        // FieldABounds covers only the first line's measured size, whereas DwellBoxBounds covers
        // the whole block inflated by 2 pixels on every side.
        FieldABounds = new Rectangle(textPosition, firstLineSize);

        Engine.RenderText(
            textBlock,
            textPosition,
            zIndex,
            FontType.EramText,
            fieldAStyle.FontSize);

        if (Cdb.DwellDisplayed)
        {
            // The emphasis box is drawn only while dwelling, but DwellBoxBounds is computed on
            // every render.
            Engine.RenderQuad(DwellBoxBounds, zIndex, borderColor: mStyles.CdbEmphasisBox.ForegroundColor);
        }
    }

    /// <summary>
    /// Get the precedence for this data block.
    /// </summary>
    /// <returns>The display precedence based on dwell emphasis.</returns>
    private DisplayPrecedenceManager.DisplayPrecedence GetDisplayPrecedence() => Cdb.DwellDisplayed
        ? DisplayPrecedenceManager.DisplayPrecedence.FdbCdbDataWithUserEmphasis
        : DisplayPrecedenceManager.DisplayPrecedence.FdbCdbData;

    /// <summary>
    /// Render the track symbol.
    /// </summary>
    private void RenderTrackSymbol(double zIndex)
    {
        var trackStyle = Cdb.DwellDisplayed ? mStyles.CdbWithEmphasisTrackSymbols : mStyles.CdbTrackSymbols;

        Engine.RenderSymbol(1, AnchorLocation, zIndex, FontType.EramPositionSymbols, trackStyle.ForegroundColor, 1);
    }
}
