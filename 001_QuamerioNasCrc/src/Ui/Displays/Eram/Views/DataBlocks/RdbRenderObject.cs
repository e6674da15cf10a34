/*
 * Draws a distance figure next to a track whose full data block belongs to a CRR group. Update
 * finds the track and moves AnchorLocation to it. It shows the figure only when the group, its
 * color and a distance for the aircraft are all known, and it also records whether the aircraft is
 * in a short-term conflict. Render chooses a side of the anchor with RdbOrientation, offsets the
 * text by its measured size, and draws it in the group's color style.
 */
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Crc.FlightPlans;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public class RdbRenderObject : BaseDataBlockRenderObject
{
    private readonly ICrrGroupManager mCrrGroupManager;
    private readonly IShortTermConflictRepository mShortTermConflictRepository;
    /// <summary>
    /// These three hold the values from the last Update that reached them. An early return leaves
    /// their old values in place but hides the block.
    /// </summary>
    private CrrColor mCrrColor;
    private string mCrrDistance;
    private bool mInConflict;

    private const int RDB_FULL_OFFSET = 7;
    private const int RDB_DIAGONAL_OFFSET = 4;

    public RdbRenderObject(
        Fdb fdb, 
        EramDisplayContext displayContext,
        IStyleManager styleManager,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        ICrrGroupManager crrGroupManager,
        IShortTermConflictRepository shortTermConflictRepository)
        : base(fdb, displayContext, targetRepository, trackRepository, flightPlanRepository, styleManager)
    {
        mCrrGroupManager = crrGroupManager;
        mShortTermConflictRepository = shortTermConflictRepository;
        mCrrDistance = "";
    }

    public Fdb Fdb => (Fdb)DataBlock;

    private void Update()
    {
        IsVisible = false;

        var track = mTrackRepository.Get(AircraftId);
        if (track == null)
            return;

        // The anchor follows the track even when the checks below go on to hide the figure.
        AnchorLocation = Engine.GeoPointToPoint(track.Location);

        if (Fdb.CrrGroup == null)
            return;

        // The `is { }` pattern checks that the result is not null and binds its value, so a
        // missing color hides the figure.
        if (mCrrGroupManager.GetColor(Fdb.CrrGroup) is { } something)
            mCrrColor = something;
        else
            return;

        if (mCrrGroupManager.GetDistance(AircraftId) is { } anotherThing)
            mCrrDistance = GetDistanceString(anotherThing);
        else
            return;

        mInConflict = mShortTermConflictRepository.IsInConflict(AircraftId);

        IsVisible = true;
    }

    private static string GetDistanceString(double distance)
    {
        // For example, 12.34 gives "12.3", and 1000 gives ">999.9", so the text never runs past
        // that width.
        return distance > 999.9
            ? ">999.9"
            : distance.ToString("F1");
    }

    public override void Render(bool blinkOn, bool timeSharePhase)
    {
        Update();
        if (!IsVisible)
            return;

        var zIndex = GetDisplayPrecedence().GetZIndex(DisplaySettings);
        var style = mStyles.FdbRdbCrrField(mCrrColor);
        // The side comes from the block's leader direction and length together with the RdbOffset
        // setting.
        var direction = RdbOrientation.Get(Fdb.LeaderDirection, Fdb.LeaderLength, DisplaySettings.RdbOffset);
        var size = Engine.MeasureText(mCrrDistance, FontType.EramText, style.FontSize);

        // Northern sides also subtract the text height, so the text ends the offset's distance
        // above the anchor, while southern sides start that distance below it. With a height of
        // 14, N gives -21 and NE gives -18. E and W give 0.
        var yOffset = direction switch
        {
            LeaderDirection.N => -(RDB_FULL_OFFSET + size.Height),
            LeaderDirection.NE => -(RDB_DIAGONAL_OFFSET + size.Height),
            LeaderDirection.NW => -(RDB_DIAGONAL_OFFSET + size.Height),
            LeaderDirection.S => RDB_FULL_OFFSET,
            LeaderDirection.SE => RDB_DIAGONAL_OFFSET,
            LeaderDirection.SW => RDB_DIAGONAL_OFFSET,
            _ => 0
        };

        // Western sides subtract the text width in the same way, so the text ends left of the
        // anchor. N and S give 0, and E gives 7.
        var xOffset = direction switch
        {
            LeaderDirection.NE => RDB_DIAGONAL_OFFSET,
            LeaderDirection.E => RDB_FULL_OFFSET,
            LeaderDirection.SE => RDB_DIAGONAL_OFFSET,
            LeaderDirection.SW => -(RDB_DIAGONAL_OFFSET + size.Width),
            LeaderDirection.W => -(RDB_FULL_OFFSET + size.Width),
            LeaderDirection.NW => -(RDB_DIAGONAL_OFFSET + size.Width),
            _ => 0
        };

        var offset = new Point(xOffset, yOffset);

        Engine.RenderText(mCrrDistance, style.ForegroundColor,
            new Point(AnchorLocation.X + offset.X, AnchorLocation.Y + offset.Y), 
            zIndex, FontType.EramText, style.FontSize, false);
    }

    private DisplayPrecedenceManager.DisplayPrecedence GetDisplayPrecedence()
    {
        // Dwell raises the precedence only while the aircraft is not in a short-term conflict.
        return Fdb.DwellDisplayed && !mInConflict
            ? DisplayPrecedenceManager.DisplayPrecedence.RdbDataWithUserEmphasis
            : DisplayPrecedenceManager.DisplayPrecedence.RdbData;
    }
}
