/*
 * Draws yellow CRDA overlays for each runway pair in the radar facility's STARS configuration,
 * tinted by the tools brightness. For each master and slave runway, it asks the CRDA manager
 * separately whether to show the qualification region and whether to show the course lines. It
 * then draws the region outline, or the two reference points with their lines.
 */
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DisplayElementCrdaDiagrams : IDisplayElement
{
    private static readonly Color sColor = Color.Yellow;

    /// <summary>
    /// Reference point size. Half of it, 2.25, is passed to RenderCircle.
    /// </summary>
    private const double REFERENCE_POINT_SIZE = 4.5;
    private readonly double mZCoord;

    private readonly StarsDisplayContext mDisplayContext;
    private readonly ICrdaManager mCrdaManager;

    public DisplayElementCrdaDiagrams(StarsDisplayContext displayContext, ICrdaManager crdaManager)
    {
        // Negated tools depth constant, used as the z value for every draw call here.
        mZCoord = -StarsDisplay.Z_DEPTH_TOOLS;
        mDisplayContext = displayContext;
        mCrdaManager = crdaManager;
    }

    /// <inheritdoc />
    public void Render()
    {
        // A tools brightness of zero hides every overlay and skips all manager lookups.
        if (mDisplayContext.Settings.CurrentPrefSet.BrightnessTls == 0)
            return;

        var color = RenderUtils.ApplyColorBrightness(sColor, mDisplayContext.Settings.CurrentPrefSet.BrightnessTls);
        var loc = mDisplayContext.RadarFacility;

        // The status is fetched again for each check, so the region and the course lines of one
        // runway are decided independently.
        foreach (var rpc in loc.StarsConfiguration.Rpcs)
        {
            if (mCrdaManager.GetRpcRunwayStatus(rpc.MasterRunway).DisplayQualRegion)
                RenderQualRegion(rpc.MasterRunway, color);

            if (mCrdaManager.GetRpcRunwayStatus(rpc.SlaveRunway).DisplayQualRegion)
                RenderQualRegion(rpc.SlaveRunway, color);

            if (mCrdaManager.GetRpcRunwayStatus(rpc.MasterRunway).DisplayCourseLines)
                RenderCourseLines(rpc.MasterRunway, color);

            if (mCrdaManager.GetRpcRunwayStatus(rpc.SlaveRunway).DisplayCourseLines)
                RenderCourseLines(rpc.SlaveRunway, color);
        }
    }

    private void RenderQualRegion(RpcRunway rpcRunway, Color color)
    {
        // The region's points, as returned by the manager, are drawn as a single solid line strip
        // of width 1.
        mDisplayContext.Engine.RenderLineStrip(mCrdaManager.GetQualificationRegion(rpcRunway).Points, mZCoord, color, 1, LineStyle.Solid, true);
    }

    private void RenderCourseLines(RpcRunway rpcRunway, Color color)
    {
        // Both reference points are converted from geographic to screen coordinates and drawn as
        // circles.
        mDisplayContext.Engine.RenderCircle(mDisplayContext.Engine.GeoPointToPoint(rpcRunway.TargetReferencePoint), mZCoord, color, REFERENCE_POINT_SIZE / 2);
        mDisplayContext.Engine.RenderCircle(mDisplayContext.Engine.GeoPointToPoint(rpcRunway.ImageReferencePoint), mZCoord, color, REFERENCE_POINT_SIZE / 2);

        // One longitude scaling factor, taken at the target reference point, is used for both line
        // ends.
        var lc = GeoCalc.LongitudeScalingFactor(rpcRunway.TargetReferencePoint);

        // Each line runs from its reference point for its configured length in nautical miles
        // along the reciprocal of its heading, with the context's magnetic variation passed in.
        var takeoffReferenceLineEnd = rpcRunway.TargetReferencePoint
            .AddVector(GeoCalc.NauticalMilesToDegrees(rpcRunway.TargetReferenceLineLength),
                NavCalc.ReciprocalHeading(rpcRunway.TargetReferenceLineHeading), lc, mDisplayContext.MagVar);

        var landingReferenceLineEnd = rpcRunway.ImageReferencePoint.AddVector(
            GeoCalc.NauticalMilesToDegrees(rpcRunway.ImageReferenceLineLength),
            NavCalc.ReciprocalHeading(rpcRunway.ImageReferenceLineHeading), lc, mDisplayContext.MagVar);

        // These two calls pass geographic points straight to RenderLine, unlike the circles above,
        // which are converted to screen points first.
        mDisplayContext.Engine.RenderLine(rpcRunway.TargetReferencePoint, takeoffReferenceLineEnd, mZCoord, color);
        mDisplayContext.Engine.RenderLine(rpcRunway.ImageReferencePoint, landingReferenceLineEnd, mZCoord, color);
    }
}
