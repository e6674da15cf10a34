/*
 * Draws the minimum-separation tool between two tracks from the data the track manager currently
 * holds, and draws nothing if tools brightness is zero or the data or either of its points is
 * missing. When the tracks converge, a line strip runs from track A through point A and point B to
 * track B, a boxed distance label sits between the two points, and the plus character marks each
 * point. Otherwise a single line joins the two tracks, and a two-line box reading "NO XING" above
 * the distance sits at their midpoint. The box and its text use small z offsets from the line
 * depth so each layer has its own depth.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DisplayElementMinimumSeparationData : IDisplayElement
{
    private const int LINE_SPACING = 4;

    private static readonly Color sColorBackground = Color.Black;
    private static readonly Color sColorLines = Color.White;

    private readonly double mZCoord;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly ITrackManager mTrackManager;

    public DisplayElementMinimumSeparationData(StarsDisplayContext displayContext, ITrackManager trackManager)
    {
        mZCoord = -StarsDisplay.Z_DEPTH_TOOLS;
        mDisplayContext = displayContext;
        mTrackManager = trackManager;
    }

    DisplayEngine Engine => mDisplayContext.Engine;
    PrefSets.PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    public void Render()
    {
        if (CurrentPrefSet.BrightnessTls == 0)
            return;

        if (mTrackManager.MinimumSeparationData == null)
            return;

        // Read once after the null check, so the rest of the method works on a single snapshot
        // reference.
        var Data = mTrackManager.MinimumSeparationData;

        if (Data.PointA == null || Data.PointB == null)
            return;

        var color = RenderUtils.ApplyColorBrightness(sColorLines, CurrentPrefSet.BrightnessTls);

        // p1 and p2 are the screen points the label is centred between: the two points when
        // converging, otherwise the two track locations.
        Point p1, p2;
        if (Data.Converging)
        {
            p1 = Engine.GeoPointToPoint(Data.PointA);
            p2 = Engine.GeoPointToPoint(Data.PointB);
            List<GeoPoint> lines = [
                Data.TrackA.Location,
                Data.PointA,
                Data.PointB,
                Data.TrackB.Location
            ];
            Engine.RenderLineStrip(lines, mZCoord, color);
        }
        else
        {
            p1 = Engine.GeoPointToPoint(Data.TrackA.Location);
            p2 = Engine.GeoPointToPoint(Data.TrackB.Location);
            Engine.RenderLine(Data.TrackA.Location, Data.TrackB.Location, mZCoord, color, 1, LineStyle.Solid);
        }

        // Midpoint with integer division: p1 (10, 20) and p2 (31, 60) give (20, 40), truncating
        // the half pixel.
        var anchor = new Point(p1.X + (p2.X - p1.X) / 2, p1.Y + (p2.Y - p1.Y) / 2);

        // The distance is formatted to two decimals, so 3.456 becomes "3.46 NM".
        var line1 = $"{Data.Distance:0.00} NM";
        var line1dim = Engine.MeasureText(line1, FontType.Stars, CurrentPrefSet.CharSizeTools);

        if (Data.Converging)
        {
            // Centres the single text line on the anchor, then Inflate(2, 2) grows the box by 2 px
            // on every side, adding 4 to its width and height.
            var blockStart = new Point(anchor.X - line1dim.Width / 2, anchor.Y - line1dim.Height / 2);
            var rect = new Rectangle(blockStart, line1dim);
            rect.Inflate(2, 2);
            Engine.RenderQuad(rect, mZCoord + .01, sColorBackground, color, 1);
            Engine.RenderText(line1, color, blockStart, mZCoord + .02, FontType.Stars, CurrentPrefSet.CharSizeTools);

            // The plus character is measured once and each copy is offset by half its size, so it
            // is centred on p1 and p2.
            const char plus = '\u0010';
            var plus1str = plus.ToString();
            var plus1dim = Engine.MeasureText(plus1str, FontType.Stars, CurrentPrefSet.CharSizeTools);
            var plus1start = new Point(p1.X, p1.Y);
            plus1start.Offset(-(plus1dim.Width / 2), -(plus1dim.Height / 2));
            var plus2start = new Point(p2.X, p2.Y);
            plus2start.Offset(-(plus1dim.Width / 2), -(plus1dim.Height / 2));
            Engine.RenderText(plus1str, color, plus1start, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeTools);
            Engine.RenderText(plus1str, color, plus2start, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeTools);
        }
        else
        {
            var line2 = "NO XING";
            var line2dim = Engine.MeasureText(line2, FontType.Stars, CurrentPrefSet.CharSizeTools);

            // "NO XING" ends 2 px above the anchor and the distance line starts 2 px below it,
            // which is the 4 px gap added to the height at the next step.
            var line2start = new Point(anchor.X - line2dim.Width / 2, anchor.Y - line2dim.Height - 2);
            var line1start = new Point(anchor.X - line1dim.Width / 2, anchor.Y + 2);

            var height = line2dim.Height + line1dim.Height + 4;
            var width = Math.Max(line2dim.Width, line1dim.Width);

            // The smaller X is the left edge of the wider line, and the top comes from the upper
            // line, so the box covers both lines before inflating.
            var blockStart = new Point(Math.Min(line2start.X, line1start.X), line2start.Y);
            var size = new Size(width, height);
            var rect = new Rectangle(blockStart, size);
            rect.Inflate(2, 2);

            Engine.RenderQuad(rect, mZCoord + .01, sColorBackground, color, 1);
            Engine.RenderText(line2, color, line2start, mZCoord + .02, FontType.Stars, CurrentPrefSet.CharSizeTools);
            Engine.RenderText(line1, color, line1start, mZCoord + .02, FontType.Stars, CurrentPrefSet.CharSizeTools);
        }
    }
}
