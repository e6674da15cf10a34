/*
 * Draws each range-bearing line stored in the display context, labelled with its bearing, its
 * distance, an optional time and its slot number. The context keeps a fixed-length array of slots.
 * While an anchor is pending and the mouse position is known, a provisional line from the anchor
 * to the mouse is drawn under the number of the first empty slot. Each filled slot is then drawn.
 * Each end of a line may be a geo point or a track, and any end that cannot be resolved suppresses
 * that line.
 */
using System.Drawing;
using System.Text;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Renders the range-bearing lines.
/// </summary>
public class DisplayElementRangeBearingLines : IDisplayElement
{
    private static readonly Color sColorRbls = Color.White;

    private readonly double mZCoord;
    private readonly StarsDisplayContext mDisplayContext;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    public DisplayElementRangeBearingLines(StarsDisplayContext displayContext)
    {
        mZCoord = -StarsDisplay.Z_DEPTH_TOOLS;
        mDisplayContext = displayContext;
    }

    public void Render()
    {
        // A tools brightness of zero hides every line, including the pending one.
        if (CurrentPrefSet.BrightnessTls == 0)
        {
            return;
        }

        var color = RenderUtils.ApplyColorBrightness(sColorRbls, CurrentPrefSet.BrightnessTls);

        // draw pending first
        if (mDisplayContext.PendingRblAnchor != null && mDisplayContext.MouseLocation != null)
        {
            // The pending line takes the number of the first empty slot. With slots [line, null,
            // line] it is labelled 2. If every slot is full, no pending line is drawn.
            for (var i = 0; i < mDisplayContext.RangeBearingLines.Length; i++)
            {
                if (mDisplayContext.RangeBearingLines[i] == null)
                {
                    Render(new(mDisplayContext.PendingRblAnchor, mDisplayContext.MouseLocation), i + 1, color);
                    break;
                }
            }
        }

        for (var n = 0; n < mDisplayContext.RangeBearingLines.Length; n++)
        {
            var rbl = mDisplayContext.RangeBearingLines[n];
            if (rbl != null)
            {
                Render(rbl, n + 1, color);
            }
        }
    }

    /// <summary>
    /// Resolves both ends to positions, draws the line from A to B, and places the label beside B.
    /// A track in coast phase 2 or an end of any other type stops the whole line from being drawn.
    /// </summary>
    private void Render(RblData rbl, int number, Color color)
    {
        GeoPoint position;
        if (rbl.ItemA is GeoPoint point)
        {
            position = point;
        }
        else if (rbl.ItemA is Track track1)
        {
            if (track1.IsCoastPhase2)
            {
                return;
            }

            position = track1.Location;
        }
        else
        {
            return;
        }

        GeoPoint position2;
        if (rbl.ItemB is GeoPoint point1)
        {
            position2 = point1;
        }
        else if (rbl.ItemB is Track track2)
        {
            if (track2.IsCoastPhase2)
            {
                return;
            }

            position2 = track2.Location;
        }
        else
        {
            return;
        }

        mDisplayContext.Engine.RenderLine(position, position2, mZCoord, color);

        // One scaling factor, taken at B, serves both the distance and the bearing. The bearing is
        // also adjusted by the display's magnetic variation.
        var scalingFactor = GeoCalc.LongitudeScalingFactor(position2);
        var distance = GeoCalc.DegreesToNauticalMiles(position.DistanceTo(position2, scalingFactor));
        var heading = position.BearingTo(position2, scalingFactor, mDisplayContext.MagVar);

        var bld = new StringBuilder();
        // The label starts as bearing/distance. The heading is rounded to an integer before
        // normalizing, and a distance of 12.3 is shown as "12.30". Distances above 999.99 are
        // shown as "###.##".
        bld.AppendFormat("{0}/{1}", NavCalc.NormalizeHeading(Convert.ToInt32(heading)), distance > 999.99d ? "###.##" : (object)distance.ToString("0.00"));

        // A time is added only when exactly one end is a track with a positive ground speed. It is
        // computed as distance / speed * 60, so 10 at a speed of 120 gives "/5". Results above 99
        // are shown as "##".
        if (rbl.ItemA is Track track3 && rbl.ItemB is GeoPoint && track3.GroundSpeed.HasValue && track3.GroundSpeed.Value > 0.0d)
        {
            var minutes = Convert.ToInt32(distance / track3.GroundSpeed.Value * 60.0d);
            bld.AppendFormat("/{0}", minutes > 99 ? "##" : (object)minutes);
        }
        else if (rbl.ItemB is Track track4 && rbl.ItemA is GeoPoint && track4.GroundSpeed.HasValue && track4.GroundSpeed.Value > 0.0d)
        {
            var minutes = Convert.ToInt32(distance / track4.GroundSpeed.Value * 60.0d);
            bld.AppendFormat("/{0}", minutes > 99 ? "##" : (object)minutes);
        }

        // The slot number is 1-based, matching the n + 1 and i + 1 passed in by the caller.
        bld.AppendFormat("-{0}", number);

        var screenPos = mDisplayContext.Engine.GeoPointToPoint(position2);
        // The label is shifted 9 units to the right of B's screen point so it does not cover the
        // endpoint.
        screenPos.Offset(9, 0);
        mDisplayContext.Engine.RenderText(bld.ToString(), color, screenPos, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeTools);
    }
}
