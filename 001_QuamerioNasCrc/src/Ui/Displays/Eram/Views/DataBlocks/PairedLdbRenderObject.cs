/*
 * Draws a paired LDB as three text lines. Each Render first calls Update. Update clears
 * visibility, then gets target data from TryLdbBaseUpdate and the track and flight plan by
 * aircraft ID. If any lookup fails, the block stays hidden; otherwise Update fills mLine1 to
 * mLine3 in the plain or the enhanced layout. Render then picks a style and z-index from the
 * dwell, beacon-selection and enhanced flags. It draws the text, an optional non-RVSM indicator
 * and, when dwell is shown, an emphasis box. Finally it stores the DwellBox, FieldA and
 * AltitudeField rectangles, all measured from one shared anchor.
 */
using System;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Sessions;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public class PairedLdbRenderObject : BaseLdbRenderObject
{
    private int? mRvsmIndicatorCol;

    public PairedLdbRenderObject(
        PairedLdb pairedLdb, 
        EramDisplayContext displayContext,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IStyleManager styleManager,
        ISessionManager sessionManager,
        IFlightPlanRepository flightPlanRepository)
        : base(pairedLdb, displayContext, targetRepository, trackRepository, flightPlanRepository, styleManager, sessionManager)
    {
    }

    public PairedLdb PairedLdb => (PairedLdb)DataBlock;
    public Rectangle DwellBox { get; private set; }
    public Rectangle FieldA { get; private set; }
    public Rectangle AltitudeField { get; set; }

    private void Update()
    {
        // Visibility is cleared first, so every early return below leaves the block hidden for
        // this frame.
        IsVisible = false;

        if (!TryLdbBaseUpdate(PairedLdb, out var target, out var beaconCode, out var specialText))
            return;

        var track = mTrackRepository.Get(PairedLdb.AircraftId);
        if (track == null)
            return;

        var flightPlan = mFlightPlanRepository.Get(PairedLdb.AircraftId);
        if (flightPlan == null)
            return;

        if (!PairedLdb.IsEnhanced)
        {
            FormatPairedLdb(target.AircraftId, track.ControllerEnteredAltitude, target.AdjustedAltitude, beaconCode, specialText);
            // Clearing the column here stops an indicator left over from an earlier enhanced frame
            // from being drawn on a plain block.
            mRvsmIndicatorCol = null;
        }
        else
        {
            FormatEnhancedPairedLdb(track.AircraftId, target, track, flightPlan, beaconCode, specialText); 
        }

        // The block is shown only if FieldsAreValid accepts the lines that were just built.
        IsVisible = FieldsAreValid();
    }

    private void FormatPairedLdb(string aircraftId, int? cera, int? altitude, int? beaconCode, string specialText)
    {
        mLine1 = aircraftId;
        mLine2 = "";
        if (cera != null)
            mLine2 = FormatAltitude((int)cera, true, true);
        else if (altitude != null)
            mLine2 = FormatAltitude((int)altitude, true, false);

        mLine3 = FormatLine3(beaconCode, specialText);
    }

    private void FormatEnhancedPairedLdb(string aircraftId, EramTarget target, Track track, FlightPlan flightPlan,
        int? beaconCode, string specialText)
    {
        mLine1 = aircraftId;
        mLine2 = GetFieldB(target, track, flightPlan, out mRvsmIndicatorCol) + GetFieldC(target, track, flightPlan);
        mLine3 = FormatLine3(beaconCode, specialText);
    }

    private Rectangle GetDwellBox(Point fieldsAnchor, int fontSize)
    {
        var longest = Math.Max(Math.Max(mLine1.Length, mLine2.Length), mLine3.Length);
        var rows = 1 +
                   (!string.IsNullOrWhiteSpace(mLine2) ? 1 : 0) +
                   (!string.IsNullOrWhiteSpace(mLine3) ? 1 : 0);
        var rect = GetRectangle(fieldsAnchor, 1, 1, rows, longest, fontSize);
        rect = Rectangle.Inflate(rect, DWELL_PADDING, DWELL_PADDING);
        return rect;
    }

    protected Style GetStyle()
    {
        // Two flags choose among four styles, and dwell decides between the two sets.
        return PairedLdb.DwellDisplayed
            ? mIsBeaconSelected
                ? mStyles.LdbsWithBeaconSelectionWithDwell
                : mStyles.LdbsWithDwell
            : mIsBeaconSelected
                ? mStyles.LdbsWithBeaconCodeSelection
                : mStyles.Ldbs;
    }

    protected DisplayPrecedenceManager.DisplayPrecedence GetDisplayPrecedence()
    {
        // For enhanced blocks only dwell changes precedence. Beacon selection changes it only for
        // plain blocks that have no dwell.
        return PairedLdb.IsEnhanced
            ? PairedLdb.DwellDisplayed
                ? DisplayPrecedenceManager.DisplayPrecedence.PairedEldbDataWithUserEmphasis
                : DisplayPrecedenceManager.DisplayPrecedence.PairedEldbData
            : PairedLdb.DwellDisplayed
                ? DisplayPrecedenceManager.DisplayPrecedence.PairedLdbDataWithUserEmphasis
                : mIsBeaconSelected
                    ? DisplayPrecedenceManager.DisplayPrecedence.PairedLdbDataWithSelectionEmphasis
                    : DisplayPrecedenceManager.DisplayPrecedence.PairedLdbData;
    }

    public override void Render(bool blinkOn, bool timeSharePhase)
    {
        Update();
        // A blinking block is drawn only in the blink-on phase. Update has already run, so its
        // state stays current even when nothing is drawn.
        if (!IsVisible || mIsBlinking && !blinkOn)
            return;

        var style = GetStyle();

        var tb = new TextBlock(LINE_SPACING);
        tb.AddLine(mLine1, style.ForegroundColor); // FldA
        tb.AddLine(mLine2, style.ForegroundColor); // FldB & FldC
        tb.AddLine(mLine3, style.ForegroundColor); // FldL & FldD

        var fieldsAnchor = GetFieldsAnchor(style);
        // The text is shifted 3 pixels right of the anchor that the style gives.
        fieldsAnchor.Offset(3, 0);
        var zIndex = GetDisplayPrecedence().GetZIndex(DisplaySettings);

        // Render fields
        Engine.RenderText(tb, fieldsAnchor, zIndex, FontType.EramText, style.FontSize, false);
        if (mRvsmIndicatorCol is not null)
        {
            RenderNonRvsmIndicator(fieldsAnchor, style.FontSize, (int)mRvsmIndicatorCol, zIndex, PairedLdb.DwellDisplayed);
        }

        // Render dwell box
        DwellBox = GetDwellBox(fieldsAnchor, style.FontSize);
        // DwellBox is worked out on every visible frame, even when no emphasis box is drawn, so
        // its latest value is always there to read.
        if (PairedLdb.DwellDisplayed)
        {
            var emphasisBox = mIsBeaconSelected
                ? mStyles.LdbEmphasisBoxWithBeaconSelection
                : mStyles.LdbEmphasisBox;
            Engine.RenderQuad(DwellBox, zIndex, default, emphasisBox.ForegroundColor, DWELL_THICKNESS);
        }

        // Save for edit purposes
        AltitudeField = GetRectangle(fieldsAnchor, 2, 1, 1, mLine2.Length, style.FontSize);
        FieldA = GetRectangle(fieldsAnchor, 1, 1, 1, mLine1.Length, style.FontSize);
    }
}
