/*
 * Draws a compass-rose border of heading tick marks around the display's non-DCB render area, with
 * a three-digit label every 10 degrees. Render checks the compass brightness and rebuilds the
 * cached list of marks only when the area rectangle differs from the one the cache was built for.
 * It then draws the area quad, each tick line and each non-empty label in one brightness-adjusted
 * gray. UpdateCache projects each heading's ray from the area's center onto whichever edge it
 * meets, so the marks follow the rectangle's shape rather than a circle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DisplayElementCompassRose : IDisplayElement
{
    #region Internal RenderModel

    /// <summary>
    /// One cached tick. Start lies on the area edge and End lies 15 pixels inward on the ray toward
    /// the center. LabelLocation is the rounded text position, and Label is empty for ticks at odd
    /// multiples of 5 degrees.
    /// </summary>
    private sealed record HashMark(PointF Start, PointF End, Point LabelLocation, string Label);

    #endregion

    private static readonly Color sColor = Color.FromArgb(140, 140, 140);

    #region Fields / Props

    private const int LABEL_CHAR_SIZE = 1;
    private const int SMALLEST_WIDTH_HEIGHT = 10;
    private const float SIZE_OVERRIDE_WIDTH = 15f;
    private const int MIN_INCREMENT = 5;
    private const int INCREMENT = 5;
    private const float MARGIN_OFFSET = 5f;

    /// <summary>
    /// Negated compass-rose depth constant, passed as the z value to every quad, line and text
    /// call.
    /// </summary>
    private readonly double mZCoord;

    private readonly List<HashMark> mHashMarks;

    private readonly StarsDisplayContext mDisplayContext;
    /// <summary>
    /// Area the cached marks were built for. It starts as the default empty rectangle, so the first
    /// Render with any other area triggers a build.
    /// </summary>
    private Rectangle mCacheBuiltForRenderArea;

    #endregion

    #region Constructor

    public DisplayElementCompassRose(StarsDisplayContext displayContext)
    {
        mZCoord = -StarsDisplay.Z_DEPTH_COMPASS_ROSE;
        mHashMarks = [];

        mDisplayContext = displayContext;
    }

    #endregion

    #region Public Methods

    public void Render()
    {
        // A compass brightness of zero or below hides the whole element, including the quad, and
        // also skips any cache rebuild.
        if (mDisplayContext.Settings.CurrentPrefSet.BrightnessCmp <= 0)
            return;

        // If the render area changes, rebuild the cache
        if (mDisplayContext.NonDcbRenderArea != mCacheBuiltForRenderArea)
        {
            // The area is recorded before UpdateCache runs because UpdateCache reads its size and
            // position from this field, not from the context.
            mCacheBuiltForRenderArea = mDisplayContext.NonDcbRenderArea;
            UpdateCache();
        }

        // The tint is computed every frame from the current pref set, so a brightness change takes
        // effect without rebuilding the cached geometry.
        var color = RenderUtils.ApplyColorBrightness(sColor, mDisplayContext.Settings.CurrentPrefSet.BrightnessCmp);
        // The quad covers the whole non-DCB area at the same depth as the ticks.
        mDisplayContext.Engine.RenderQuad(mDisplayContext.NonDcbRenderArea, mZCoord, Color.Empty, color);

        foreach (var hashMark in mHashMarks)
        {
            mDisplayContext.Engine.RenderLine(hashMark.Start, hashMark.End, mZCoord, color);

            // Only headings that are multiples of 10 carry text; the 5-degree ticks between them
            // draw just the line.
            if (!string.IsNullOrEmpty(hashMark.Label))
                mDisplayContext.Engine.RenderText(hashMark.Label, color, hashMark.LabelLocation, mZCoord, FontType.Stars, LABEL_CHAR_SIZE);
        }
    }

    #endregion

    #region Private Methods

    private void UpdateCache()
    {
        // Clearing first means an area under 10 pixels in either dimension ends up with no marks
        // at all, rather than stale ones from an earlier, larger area.
        mHashMarks.Clear();

        if (mCacheBuiltForRenderArea.Width < SMALLEST_WIDTH_HEIGHT || mCacheBuiltForRenderArea.Height < SMALLEST_WIDTH_HEIGHT)
            return;

        var w = mCacheBuiltForRenderArea.Width;
        var h = mCacheBuiltForRenderArea.Height;

        // Tick length in pixels. It is also the inward step used to tilt the diagonal ticks so
        // they point at the center.
        var hashMarkOffset = SIZE_OVERRIDE_WIDTH;       // Hash mark length

        var halfWidth = w / 2f;
        var halfHeight = h / 2f;
        var centerX = mCacheBuiltForRenderArea.X + halfWidth;
        var centerY = mCacheBuiltForRenderArea.Y + halfHeight;

        // Process all labels in 5 deg. increments
        for (var heading = MIN_INCREMENT; heading <= 360; heading += INCREMENT)
        {
            var lineLabel = "";
            var lineLabelSize = Size.Empty;

            // With INCREMENT at 5, this test selects multiples of 10, giving labels 010 through
            // 360. The measured size is used to center the text on or beside its tick.
            if (heading % (INCREMENT * 2) == 0)
            {
                lineLabel = heading.ToString("000");
                lineLabelSize = mDisplayContext.Engine.MeasureText(lineLabel, FontType.Stars, LABEL_CHAR_SIZE);
            }

            PointF startPoint, endPoint, labelLocation;
            var labelOffsetMargin = MARGIN_OFFSET;

            // Headings 90, 180, 270 and 360 sit at the edge midpoints and are placed directly.
            // Every other heading goes through the quadrant math in the default branch.
            switch (heading)
            {
                // Special Cases
                case 90:
                    startPoint = new PointF(mCacheBuiltForRenderArea.Right, centerY);
                    endPoint = new PointF(mCacheBuiltForRenderArea.Right - hashMarkOffset, centerY);
                    labelLocation = new PointF(endPoint.X - lineLabelSize.Width - labelOffsetMargin, endPoint.Y - lineLabelSize.Height / 2f);
                    break;

                case 180:
                    startPoint = new PointF(centerX, mCacheBuiltForRenderArea.Bottom);
                    endPoint = new PointF(centerX, mCacheBuiltForRenderArea.Bottom - hashMarkOffset);
                    labelLocation = new PointF(endPoint.X - (lineLabelSize.Width / 2f), endPoint.Y - labelOffsetMargin - lineLabelSize.Height);
                    break;

                case 270:
                    startPoint = new PointF(mCacheBuiltForRenderArea.Left, centerY);
                    endPoint = new PointF(mCacheBuiltForRenderArea.Left + hashMarkOffset, centerY);
                    labelLocation = new PointF(endPoint.X + labelOffsetMargin, endPoint.Y - (lineLabelSize.Height / 2f));
                    break;

                case 360:
                    startPoint = new PointF(centerX, mCacheBuiltForRenderArea.Top);
                    endPoint = new PointF(centerX, mCacheBuiltForRenderArea.Top + hashMarkOffset);
                    labelLocation = new PointF(endPoint.X - (lineLabelSize.Width / 2f), endPoint.Y + labelOffsetMargin);
                    break;

                default:
                    // Determine which quadrant we're moving through
                    var clockwise = heading is < 90 or > 270;
                    // clockwise is true in the top half (below 90 or above 270) and northSouthAxis
                    // in the right half (below 180). Together they pick the branch: 90–180
                    // bottom-right, 180–270 bottom-left, above 270 top-left, below 90 top-right.
                    var northSouthAxis = heading < 180;

                    float offset, tanVal;
                    // triHeight starts as half the height. Multiplied by tan(offset), it gives the
                    // horizontal distance from the center to where the ray crosses the top or
                    // bottom edge.
                    var triHeight = halfHeight;

                    if (northSouthAxis && !clockwise)
                    {
                        // Quadrant 90-180
                        offset = (180 - heading);

                        // Example for an 800x600 area: heading 150 gives offset 30, and tan 30° ×
                        // 300 ≈ 173. That is within the half width of 400, so the tick starts on
                        // the bottom edge 173 pixels right of center.
                        tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                        var firstLookup = tanVal * triHeight;

                        // If that crossing would lie past the corner, the ray meets the side edge
                        // instead, and the angle is measured from the horizontal axis and scaled
                        // by the half width. Example: heading 120 gives tan 60° × 300 ≈ 520 > 400,
                        // so offset becomes 30 and the start is tan 30° × 400 ≈ 231 pixels below
                        // center on the right edge.
                        if (firstLookup > halfWidth)
                        {
                            // We're going past the corner, so do a cross-dimensional calc
                            offset = (heading - 90);
                            triHeight = halfWidth;
                            tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                            firstLookup = tanVal * triHeight;

                            startPoint = new PointF(mCacheBuiltForRenderArea.Right, centerY + firstLookup);
                            // The end point steps 15 pixels inward and tan(offset) × 15 along the
                            // edge toward the center. This keeps the tick on the ray to the area's
                            // center.
                            var interruptPointC = tanVal * hashMarkOffset;
                            endPoint = new PointF(startPoint.X - hashMarkOffset, startPoint.Y - interruptPointC);
                            labelLocation = new PointF(endPoint.X - labelOffsetMargin - lineLabelSize.Width, endPoint.Y - (lineLabelSize.Height / 2f));
                        }
                        else
                        {
                            // We're still in the z=b quadrant
                            startPoint = new PointF(centerX + firstLookup, mCacheBuiltForRenderArea.Bottom);
                            var interruptPoint = tanVal * hashMarkOffset;
                            endPoint = new PointF(startPoint.X - interruptPoint, mCacheBuiltForRenderArea.Bottom - hashMarkOffset);
                            // Bottom-edge labels sit above the tick end, centered on it
                            // horizontally.
                            labelLocation = new PointF(endPoint.X - (lineLabelSize.Width / 2f), endPoint.Y - labelOffsetMargin - lineLabelSize.Height);
                        }
                    }
                    else if (!northSouthAxis && !clockwise)
                    {
                        // Convert to y=x quadrant and find tangent
                        offset = (heading - 180);
                        // This mirrors the bottom-right quadrant: offset is the angle past south,
                        // and the start moves left of center. The constant converts degrees to
                        // radians like the other branches.
                        tanVal = (float)Math.Tan(offset * 0.0174532925);
                        var firstLookup = tanVal * triHeight;

                        if (firstLookup > halfWidth)
                        {
                            // Past the corner, the ray meets the left edge; the angle is measured
                            // from west and the start lies below center.
                            offset = (270 - heading);
                            triHeight = halfWidth;
                            tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                            firstLookup = tanVal * triHeight;

                            startPoint = new PointF(mCacheBuiltForRenderArea.Left, centerY + firstLookup);
                            var interruptPointC = tanVal * hashMarkOffset;
                            endPoint = new PointF(mCacheBuiltForRenderArea.Left + hashMarkOffset, startPoint.Y - interruptPointC);
                            labelLocation = new PointF(endPoint.X + labelOffsetMargin, endPoint.Y - (lineLabelSize.Height / 2f));
                        }
                        else
                        {
                            // We're still in the z=b quadrant
                            startPoint = new PointF(centerX - firstLookup, mCacheBuiltForRenderArea.Bottom);
                            var interruptPoint = tanVal * hashMarkOffset;
                            endPoint = new PointF(startPoint.X + interruptPoint, mCacheBuiltForRenderArea.Bottom - hashMarkOffset);
                            labelLocation = new PointF(endPoint.X - (lineLabelSize.Width / 2f), endPoint.Y - labelOffsetMargin - lineLabelSize.Height);
                        }
                    }
                    else if (!northSouthAxis & clockwise)
                    {
                        // Top-left: offset is the angle short of north. The side-edge case below
                        // measures from west and places the start above center.
                        offset = 360 - heading;
                        tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                        var firstLookup = tanVal * triHeight;

                        if (firstLookup > halfWidth)
                        {
                            offset = (heading - 270);
                            triHeight = halfWidth;
                            tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                            firstLookup = tanVal * triHeight;

                            startPoint = new PointF(mCacheBuiltForRenderArea.Left, centerY - firstLookup);
                            var interruptPointC = tanVal * hashMarkOffset;
                            endPoint = new PointF(mCacheBuiltForRenderArea.Left + hashMarkOffset, startPoint.Y + interruptPointC);
                            labelLocation = new PointF(endPoint.X + labelOffsetMargin, endPoint.Y - (lineLabelSize.Height / 2f));
                        }
                        else
                        {
                            // We're still in the z=b quadrant
                            startPoint = new PointF(centerX - firstLookup, mCacheBuiltForRenderArea.Top);
                            var interruptPoint = tanVal * hashMarkOffset;
                            endPoint = new PointF(startPoint.X + interruptPoint, mCacheBuiltForRenderArea.Top + hashMarkOffset);
                            labelLocation = new PointF(endPoint.X - (lineLabelSize.Width / 2f), endPoint.Y + labelOffsetMargin);
                        }
                    }
                    else
                    {
                        // Top-right (headings below 90): offset is the heading itself, measured
                        // from north.
                        offset = heading;
                        tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                        var firstLookup = tanVal * triHeight;

                        if (firstLookup > halfWidth)
                        {
                            // Past the corner, the angle is taken from east, giving the distance
                            // above center on the right edge.
                            offset = 90f - offset;
                            triHeight = halfWidth;
                            tanVal = (float)Math.Tan(offset * (Math.PI / 180));
                            firstLookup = tanVal * triHeight;

                            startPoint = new PointF(mCacheBuiltForRenderArea.Right, centerY - firstLookup);
                            var interruptPointC = tanVal * hashMarkOffset;
                            endPoint = new PointF(startPoint.X - hashMarkOffset, startPoint.Y + interruptPointC);
                            labelLocation = new PointF(endPoint.X - labelOffsetMargin - lineLabelSize.Width, endPoint.Y - (lineLabelSize.Height / 2f));
                        }
                        else
                        {
                            // We're still in the z=b quadrant
                            startPoint = new PointF(centerX + firstLookup, mCacheBuiltForRenderArea.Top);
                            var interruptPoint = tanVal * hashMarkOffset;
                            endPoint = new PointF(startPoint.X - interruptPoint, mCacheBuiltForRenderArea.Top + hashMarkOffset);
                            labelLocation = new PointF(endPoint.X - (lineLabelSize.Width / 2f), endPoint.Y + labelOffsetMargin);
                        }
                    }
                    break;
            }

            // Label positions are rounded to whole pixels, while the line ends keep their
            // fractional coordinates.
            mHashMarks.Add(new HashMark(startPoint, endPoint, Point.Round(labelLocation), lineLabel));
        }
    }

    #endregion
}
