/*
 * Works out where a data block's leader line is drawn. GetLeaderLinePixels turns a leader length
 * setting into a pixel count that scales with the display width and has a cap. GetLeaderLinePoints
 * turns a direction and a length into two screen points measured from AnchorLocation. Both points
 * come from the private GetLeaderLineOffsets, which projects them along the direction's heading
 * with NavCalc.GetDeltas.
 */
using System;
using System.Drawing;
using System.Numerics;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Crc.FlightPlans;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public abstract class LeaderLineDataBlockRenderObject : BaseDataBlockRenderObject
{
    protected const int LEADER_THICKNESS = 2;

    protected const int LEADER_ANCHOR_OFFSET = 6;

    protected const int DB_LEADER_OFFSET = 5;

    protected LeaderLineDataBlockRenderObject(
        BaseDataBlock dataBlock, 
        EramDisplayContext displayContext,
        IRadarTargetRepository targetRepository,
        ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository,
        IStyleManager styleManager)
        : base(dataBlock, displayContext, targetRepository, trackRepository, flightPlanRepository, styleManager)
    {
    }

    protected int GetLeaderLinePixels(int leaderLength)
    {
        // A length of 5 is replaced by DisplaySettings.LeaderLength, and the result then goes
        // through the same switch as any other value.
        leaderLength = leaderLength == 5
            ? DisplaySettings.LeaderLength
            : leaderLength;

        // The pixel count is the width divided by 32, 16 or 8, with a cap. At width 1920, lengths
        // 1, 2 and 3 give 60, 120 and 240. At width 1280 they give 40, 80 and 160. Any other
        // value, including one resolved from the setting, gives 0.
        return leaderLength switch
        {
            1 => Math.Min(mDisplayContext.Size.Width / 32, 60),
            2 => Math.Min(mDisplayContext.Size.Width / 16, 120),
            3 => Math.Min(mDisplayContext.Size.Width / 8, 240),
            _ => 0
        };
    }

    protected (Point, Point) GetLeaderLinePoints(LeaderDirection leaderDirection, int leaderLength)
    {
        var (leaderLineOffset, dataBlockLeaderLineOffset) = GetLeaderLineOffsets(leaderDirection, leaderLength);
        // Y is subtracted rather than added, which flips the vertical sign of the offset when it
        // becomes a screen point.
        var leaderLinePoint = new Point(AnchorLocation.X + (int)leaderLineOffset.X, AnchorLocation.Y - (int)leaderLineOffset.Y);
        var dataBlockLeaderLinePoint = new Point(AnchorLocation.X + (int)dataBlockLeaderLineOffset.X, AnchorLocation.Y - (int)dataBlockLeaderLineOffset.Y);
        return (leaderLinePoint, dataBlockLeaderLinePoint);
    }

    private static (Vector2, Vector2) GetLeaderLineOffsets(LeaderDirection leaderDirection, int leaderLength)
    {
        var heading = leaderDirection.GetHeading();
        // The first point lies LEADER_ANCHOR_OFFSET (6) out from the anchor. The second lies
        // leaderLength further along the same heading, so the line starts off the anchor instead
        // of on it.
        NavCalc.GetDeltas(LEADER_ANCHOR_OFFSET, heading, out var xOffset, out var yOffset);
        NavCalc.GetDeltas(LEADER_ANCHOR_OFFSET + leaderLength, heading, out var xOffsetMax, out var yOffsetMax);

        // The deltas are cut to whole numbers before they go into the vectors, so both points fall
        // on whole pixels.
        var leaderLinePoint = new Vector2((int)xOffset, (int)yOffset);
        var dataBlockLeaderLinePoint = new Vector2((int)xOffsetMax, (int)yOffsetMax);

        return (leaderLinePoint, dataBlockLeaderLinePoint);
    }
}
