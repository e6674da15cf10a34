using System.Drawing;


using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

using Quamerio.Nas.Common;

using Quamerio.Nas.Data.VideoMaps;

using Quamerio.Nas.Messaging.Entities;

using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class WindowElementSafetyLogicRunways : WindowElement, IDisplayElement
{
    /// <summary>
    /// Degrees added to or subtracted from the runway bearing for each X stroke; with a runway
    /// bearing of 90 the strokes run at 105 and 75.
    /// </summary>
    private const int RUNWAY_X_ANGLE = 15;
    private static readonly Color sColorClosedX = Color.White;
    private static readonly Color sColorHoldBar = Color.Lime;
    private readonly double mZCoord;
    private readonly IAsdexSafetyLogicConfigurationRepository mConfigurationRepository;
    private readonly IAsdexHoldBarsRepository mAsdexHoldBarsRepository;
    public WindowElementSafetyLogicRunways(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexSafetyLogicConfigurationRepository configurationRepository, IAsdexHoldBarsRepository holdBarsRepository, IAsdexWindowManager windowManager) : base(displayContext, window, windowManager)
    {
        mDisplayContext = displayContext;
        mConfigurationRepository = configurationRepository;
        mAsdexHoldBarsRepository = holdBarsRepository;
        // Fixed depth shared by every line this element draws.
        mZCoord = -8;
    }
    public void Render()
    {
        foreach (var configRunway in mConfigurationRepository.GetAllRunways().Where(r => r.IsClosed).Select(r => r.Area.Points))
        {
            // Areas with fewer than four points cannot supply the corners used below and are
            // skipped; points past the fourth are ignored.
            if (configRunway.Count < 4)
            {
                continue;
            }
            var aPoint = configRunway[0];
            var bPoint = configRunway[1];
            var cPoint = configRunway[2];
            var dPoint = configRunway[3];

            // Side b-c is taken as a long edge, so its bearing gives the runway direction; side
            // d-a is treated as the opposite edge.
            var initialBearing = bPoint.BearingTo(cPoint, mDisplayContext.LongitudeScaleFactor);

            var diagLineOneStart = aPoint;
            double diagLineOneBearing = initialBearing + RUNWAY_X_ANGLE;
            // AddVector with length 1 only supplies a second point so the stroke's direction is
            // defined for the intersection below.
            var diagLineOneEnd = aPoint.AddVector(1, diagLineOneBearing, mDisplayContext.LongitudeScaleFactor);

            var diagLineTwoStart = bPoint;
            double diagLineTwoBearing = initialBearing - RUNWAY_X_ANGLE;
            var diagLineTwoEnd = bPoint.AddVector(1, diagLineTwoBearing, mDisplayContext.LongitudeScaleFactor);

            var diagLineThreeStart = cPoint;
            double diagLineThreeBearing = initialBearing + RUNWAY_X_ANGLE;
            var diagLineThreeEnd = cPoint.AddVector(1, diagLineThreeBearing, mDisplayContext.LongitudeScaleFactor);

            var diagLineFourStart = dPoint;
            double diagLineFourBearing = initialBearing - RUNWAY_X_ANGLE;
            var diagLineFourEnd = dPoint.AddVector(1, diagLineFourBearing, mDisplayContext.LongitudeScaleFactor);

            // Find intersection points for X markings
            GeoCalc.FindIntersection(diagLineOneStart, diagLineOneEnd, bPoint, cPoint, out _, out _, out var firstStart, out var _, out var _);
            // Strokes from a and d are intersected with side b-c, strokes from b and c with side
            // d-a, so each stroke crosses the runway; only the third out value is kept, as the
            // stroke's far end.
            GeoCalc.FindIntersection(diagLineTwoStart, diagLineTwoEnd, dPoint, aPoint, out _, out _, out var secondStart, out var _, out var _);
            GeoCalc.FindIntersection(diagLineThreeStart, diagLineThreeEnd, dPoint, aPoint, out _, out _, out var thirdStart, out var _, out var _);
            GeoCalc.FindIntersection(diagLineFourStart, diagLineFourEnd, bPoint, cPoint, out _, out _, out var fourthStart, out var _, out var _);

            Engine.RenderLine(
                aPoint,
                firstStart,
                mZCoord,
                sColorClosedX,
                1
            );
            Engine.RenderLine(
                bPoint,
                secondStart,
                mZCoord,
                sColorClosedX,
                1
            );
            Engine.RenderLine(
                cPoint,
                thirdStart,
                mZCoord,
                sColorClosedX,
                1
            );
            Engine.RenderLine(
                dPoint,
                fourthStart,
                mZCoord,
                sColorClosedX,
                1
            );
        }

        // Draw Hold bars
        var color = RenderUtils.ApplyColorBrightness(sColorHoldBar, WindowSettings.HoldBarsBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);

        // Suppressed hold bars are skipped; every other status is drawn in the same color.
        foreach (var bar in mAsdexHoldBarsRepository.GetAll().Where(b => b.Status != AsdexHoldBarStatus.Suppressed))
        {
            Engine.RenderLineStrip(bar.Points, mZCoord, color);
        }
    }
}
