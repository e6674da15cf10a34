/*
 * Draws an unpaired LDB from target data alone, with no track or flight plan. Update clears
 * visibility and gets the target, beacon code and special text from TryLdbBaseUpdate. It then
 * fills the lines in the plain two-line layout or the enhanced three-line layout. Render draws
 * only when the fields are valid and the block is not in its blink-off phase. Style and precedence
 * depend only on beacon selection.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Sessions;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public class UnpairedLdbRenderObject : BaseLdbRenderObject
{
    public UnpairedLdbRenderObject(
        UnpairedLdb unpairedLdb, 
        EramDisplayContext displayContext,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        IStyleManager styleManager,
        ISessionManager sessionManager)
        : base(unpairedLdb, displayContext, targetRepository, trackRepository, flightPlanRepository, styleManager, sessionManager)
    {
    }

    public UnpairedLdb UnpairedLdb => (UnpairedLdb)DataBlock;

    private void Update()
    {
        IsVisible = false;

        if (!TryLdbBaseUpdate(UnpairedLdb, out var target, out var beaconCode, out var specialText))
            return;

        if (!IsEnhanced(beaconCode, target.AdsbFlightId))
        {
            FormatUnpairedLdb(beaconCode, specialText, target.AdjustedAltitude,
                out mLine1, out mLine2);
            // The plain layout has no third line. Clearing it stops text from an earlier enhanced
            // frame from staying on screen.
            mLine3 = "";
        }
        else
        {
            FormatUnpairedEnhancedLdb(target.AdsbFlightId, target.AdjustedAltitude, target.BeaconCode, specialText,
                out mLine1, out mLine2, out mLine3);
        }

        IsVisible = FieldsAreValid();
    }

    private bool IsEnhanced(int? beaconCode, string? adsbFlightId)
    {
        // The enhanced layout is used only when the BcastFlid filter is off, an ADS-B flight ID
        // exists and the code is not 1200. So a code of 1200 with a flight ID still falls back to
        // the plain layout.
        return !DisplaySettings.DbFieldFilters.IsSet(DbFieldFilters.BcastFlid) &&
               adsbFlightId != null &&
               beaconCode != 1200;
    }

    private static void FormatUnpairedLdb(int? beaconCode, string? specialText, int? altitude, out string line1,
        out string line2)
    {
        line1 = "";
        if (specialText != null)
            line1 = specialText;
        else if (beaconCode is not null and not 1200)
            line1 = ((int) beaconCode).ToString("D4");

        line2 = "";
        if (altitude != null)
            line2 = FormatAltitude((int) altitude, true, false);
    }

    private void FormatUnpairedEnhancedLdb(string aircraftId, int? altitude, int? beaconCode, string? specialText,
        out string line1, out string line2, out string line3)
    {
        line1 = aircraftId;

        line2 = "";
        if (altitude != null)
            line2 = FormatAltitude((int) altitude, true, false);

        line3 = FormatLine3(beaconCode, specialText);
    }

    protected Style GetStyle()
    {
        return !mIsBeaconSelected
            ? mStyles.Ldbs
            : mStyles.LdbsWithBeaconCodeSelection;
    }

    protected DisplayPrecedenceManager.DisplayPrecedence GetDisplayPrecedence()
    {
        return !mIsBeaconSelected
            ? DisplayPrecedenceManager.DisplayPrecedence.UnpairedLdbData
            : DisplayPrecedenceManager.DisplayPrecedence.UnpairedLdbDataWithSelectionEmphasis;
    }

    public override void Render(bool blinkOn, bool timeSharePhase)
    {
        Update();
        if (!IsVisible || mIsBlinking && !blinkOn)
            return;

        var style = GetStyle();

        var tb = new TextBlock(LINE_SPACING);
        tb.AddLine(mLine1, style.ForegroundColor);
        tb.AddLine(mLine2, style.ForegroundColor);
        tb.AddLine(mLine3, style.ForegroundColor);

        var fieldsAnchor = GetFieldsAnchor(style);
        // The text gets the same 3-pixel right shift as paired blocks, so both kinds line up.
        fieldsAnchor.Offset(3, 0);

        Engine.RenderText(tb, fieldsAnchor, GetDisplayPrecedence().GetZIndex(DisplaySettings), FontType.EramText, style.FontSize, false);
    }
}
