/*
 * Draws ground targets in top-down mode as rotated aircraft polygons with two-row data blocks
 * joined to the aircraft by a line, and handles clicks on targets and dragging of data blocks.
 * Initialize must run before Render because it builds the shared polygon. Render writes each
 * target's ScreenLocation and DataBlockBoundingBox, which the mouse handlers then use for hit
 * testing. Mouse down records the click point; a left-button move away from it over a data block
 * starts a drag that clips the cursor and moves the block offset; mouse up ends the drag or, when
 * the pointer has not moved, is treated as a click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Stars.Input.IInputManager;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements
{
    public class DisplayElementGroundTargets : IDisplayElement, IInputSink, IClipsMouse
    {
        /// <summary>
        /// Scaled by the FDB brightness before drawing blocks and leader lines.
        /// </summary>
        private static readonly Color sDataBlockColor = Color.LimeGreen;

        /// <summary>
        /// Heavy targets use this color and are drawn 1.5 times larger.
        /// </summary>
        private static readonly Color sHeavyAircraftColor = Color.FromArgb(248, 128, 000);

        private static readonly Color sNonHeavyAircraftColor = Color.FromArgb(248, 248, 248);

        private const int LINE_SPACING = 2;

        /// <summary>
        /// A fixed size for ground data blocks; pref set character sizes are not used here.
        /// </summary>
        private const int DATA_BLOCK_FONT_SIZE = 1;

        private const double HEAVY_AIRCRAFT_SCALE_FACTOR = 1.5;

        /// <summary>
        /// Outline of the aircraft symbol, built once into a polygon in Initialize and rotated to
        /// each target's heading. Each point with a nonzero second coordinate has a mirror point
        /// with that coordinate negated, so the shape is symmetric.
        /// </summary>
        private static readonly List<GeoPoint> AIRCRAFT_POINTS = new List<GeoPoint>
        {
            new (-0.00010965, 0),
            new (-0.000123625, 0.0000161250000000),
            new (-0.000123625, 0.0000537500000000),
            new (-0.00010965, 0.0000537500000000),
            new (-0.0000860, 0.0000215000000000),
            new (-0.0000430, 0.0000215000000000),
            new (-0.0000645, 0.0001161000000000),
            new (-0.0000430, 0.0001161000000000),
            new (0.0000107500000000, 0.0000215000000000),
            new (0.0000924500000000, 0.0000182750000000),
            new (0.000105350, 0.0000118250000000),
            new (0.000110725, 0.0000064500000000),
            new (0.000110725, -0.0000064500000000),
            new (0.000105350, -0.0000118250000000),
            new (0.0000924500000000, -0.0000182750000000),
            new (0.0000107500000000, -0.0000215000000000),
            new (-0.0000430, -0.0001161000000000),
            new (-0.0000645, -0.0001161000000000),
            new (-0.0000430, -0.0000215000000000),
            new (-0.0000860, -0.0000215000000000),
            new (-0.00010965, -0.0000537500000000),
            new (-0.000123625, -0.0000537500000000),
            new (-0.000123625, -0.0000161250000000)
        };

        /// <summary>
        /// Non-null while a drag is in progress; during that time mouse down and left mouse up are
        /// consumed.
        /// </summary>
        private GroundTarget? mDraggingDataBlock = null;
        /// <summary>
        /// Set on each non-right mouse down. Mouse up at the same point counts as a click, and drag
        /// deltas are measured from it.
        /// </summary>
        private Point mMouseClickLoc;
        /// <summary>
        /// Start offset and box of the drag; each move applies the total delta to these, so small
        /// moves do not add up to drift.
        /// </summary>
        private Point mDragStartDataBlockOffset;
        private Rectangle mDragStartDataBlockBoundingBox;

        private Polygon? mAircraftPolygon;
        /// <summary>
        /// The clip in force before the drag, restored on mouse up; the drag clip is kept to be
        /// reapplied by RestoreMouseCapture.
        /// </summary>
        private Rectangle mPreviousMouseClip;
        private Rectangle mCurrentMouseClip;
        private readonly double mZCoord;

        private readonly StarsDisplayContext mDisplayContext;
        private readonly IInputManager mInputManager;
        private readonly IGroundTargetRepository mRepository;

        public int InputPriority { get; }

        public bool IsMouseClipped { get; private set; }

        public DisplayElementGroundTargets(StarsDisplayContext displayContext, IInputManager inputManager, IGroundTargetRepository repository)
        {
            // Lines and text are drawn at this depth; the polygon is built 0.1 away from it.
            mZCoord = -StarsDisplay.Z_DEPTH_GROUND_TARGETS;
            mDisplayContext = displayContext;
            mInputManager = inputManager;
            mRepository = repository;
        }

        private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;

        private DisplayEngine Engine => mDisplayContext.Engine;

        private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;

        public Task Initialize()
        {
            mAircraftPolygon = Engine.ConstructPolygon(AIRCRAFT_POINTS, mZCoord + 0.1);

            return Task.CompletedTask;
        }

        public void Render()
        {
            // Outside top-down mode nothing is drawn, screen locations are not updated and the
            // mouse handlers ignore input.
            if (!DisplaySettings.TopDownModeEnabled)
            {
                return;
            }

            // Render all targets
            foreach (GroundTarget target in mRepository.GetAll())
            {
                target.ScreenLocation = Engine.GeoPointToPoint(target.Location);
                DrawAircraftModel(target);
            }

            // Render all target data blocks
            if (CurrentPrefSet.BrightnessFdb <= 0)
            {
                return;
            }

            // Aircraft are drawn before the brightness check, so a zero FDB brightness hides only
            // the data blocks and their lines.
            Color dataBlockColor = RenderUtils.ApplyColorBrightness(sDataBlockColor,
                                                                           CurrentPrefSet.BrightnessFdb);

            foreach (GroundTarget target in mRepository.GetAll())
            {
                DrawDataBlock(target, dataBlockColor);
            }
        }

        private void DrawAircraftModel(GroundTarget target)
        {
            // Heavy targets get their own color and a 1.5 scale; all others use scale 1.
            Color color = target.IsHeavy ? sHeavyAircraftColor : sNonHeavyAircraftColor;
            double scale = target.IsHeavy ? HEAVY_AIRCRAFT_SCALE_FACTOR : 1;

            Engine.RenderAtGeoPoint(
                mAircraftPolygon!,
                target.Location,
                (float)target.TrueHeading,
                scaleFactor: scale,
                options: new PolygonRenderOptions(
                    Color: color));
        }

        private void DrawDataBlock(GroundTarget target, Color dataBlockColor)
        {
            List<TextFragment> fragments = new List<TextFragment>();

            // Row 0 is the aircraft id followed by the voice type tag, trimmed.
            var acid = target.AircraftId + target.VoiceType.GetAircraftIdTag();

            fragments.Add(new(
                acid.Trim(),
                dataBlockColor,
                default,
                null,
                false,
                true));

            StringBuilder sb = new StringBuilder();

            // Row 1 shows the destination, or "----" when it is blank, if the reported code
            // matches the assigned code; otherwise the reported code as four digits, e.g. 42 gives
            // "0042". A space and the type code follow. With no reported code the row is the type
            // code alone.
            if (target.ReportedBeaconCode != null)
            {
                if (target.AssignedBeaconCode != null &&
                    target.AssignedBeaconCode.Value == target.ReportedBeaconCode.Value)
                {
                    sb.Append(string.IsNullOrWhiteSpace(target.Destination) ? "----" : target.Destination);
                }
                else
                {
                    sb.Append(target.ReportedBeaconCode.Value.ToString("0000"));
                }

                sb.Append(' ');
            }

            sb.Append(target.TypeCode);

            fragments.Add(new(
                sb.ToString().Trim(),
                dataBlockColor,
                default,
                null,
                false,
                true));

            // The block is measured so it can be centered on the offset point.
            var size = Engine.MeasureText(new TextBlock(fragments, LINE_SPACING), FontType.Stars, DATA_BLOCK_FONT_SIZE);

            var dbScreenLoc = target.ScreenLocation;
            // Point is a struct, so offsetting this copy leaves target.ScreenLocation unchanged.
            dbScreenLoc.Offset(target.DataBlockOffset);

            var renderLoc = dbScreenLoc;
            // Example: a 40x20 block with its center at (200,100) is drawn from (180,90).
            renderLoc.Offset(-(size.Width / 2), -(size.Height / 2));

            // The box adds 2 pixels on the left, 1 on top and 2 below, and is used both to clip
            // the line and to hit test clicks. Example: renderLoc (180,90) with size 40x20 gives
            // (178,89,41,23).
            target.DataBlockBoundingBox = new(renderLoc.X - 2,
                                              renderLoc.Y - 1,
                                              size.Width + 1,
                                              size.Height + 3);

            // A 15x15 box centered on the aircraft, 7 pixels each way.
            Rectangle aircraftBoundingBox = new(target.ScreenLocation.X - 7,
                                                target.ScreenLocation.Y - 7,
                                                15,
                                                15);

            // The line from the aircraft center to the block center is cut where it leaves each
            // box, and drawn only when both crossings are found.
            var aircraftIntersection = GeometryUtils.GetLineRectangleIntersectionPoint(target.ScreenLocation, 
                                                                       dbScreenLoc, 
                                                                       aircraftBoundingBox);

            var dataBlockIntersection =
                GeometryUtils.GetLineRectangleIntersectionPoint(target.ScreenLocation, dbScreenLoc, target.DataBlockBoundingBox);

            if (aircraftIntersection != null && dataBlockIntersection != null)
            {
                // Render the line connecting the data block and the aircraft
                Engine.RenderLine(aircraftIntersection.Value,
                                  dataBlockIntersection.Value,
                                  mZCoord,
                                  dataBlockColor,
                                  1);
            }

            // Render the data block
            Engine.RenderText(new TextBlock(fragments, LINE_SPACING),
                              renderLoc,
                              mZCoord,
                              FontType.Stars,
                              DATA_BLOCK_FONT_SIZE);
        }

        /// <summary>
        /// Picks the target closest to the point by squared distance, then rejects it if it is
        /// farther than maxDist.
        /// </summary>
        private GroundTarget? GetClickedTargetByLocation(Point loc)
        {
            var target = mRepository.GetAll().OrderBy(t => Math.Pow(Math.Abs(loc.X - t.ScreenLocation.X), 2) + Math.Pow(Math.Abs(loc.Y - t.ScreenLocation.Y), 2)).FirstOrDefault();

            if (target is null)
            {
                return null;
            }

            // Range is scaled by 6076 and divided by half the shorter display side; maxDist is 125
            // over that, but at least 5 pixels. Example: 800x600 with Range 2 gives about 40.5, so
            // 125/40.5 is about 3.1 and maxDist becomes 5; Range 0.5 gives about 12.3 pixels.
            var min = Math.Min(mDisplayContext.Size.Width, mDisplayContext.Size.Height);
            var range = DisplaySettings.Range / (min / 2d) * 6076d;
            var maxDist = Math.Max(125 / range, 5);

            if (Math.Sqrt(Math.Pow(Math.Abs(loc.X - target.ScreenLocation.X), 2) + Math.Pow(Math.Abs(loc.Y - target.ScreenLocation.Y), 2)) > maxDist)
            {
                return null;
            }

            return target;
        }

        /// <summary>
        /// Tests the boxes stored by the last Render and returns the first match in repository
        /// order.
        /// </summary>
        private GroundTarget? GetClickedTargetByDataBlock(Point loc)
        {
            return mRepository.GetAll().FirstOrDefault(t => t.DataBlockBoundingBox.Contains(loc));
        }

        public bool HandleMouseDown(CRCMouseEventArgs e)
        {
            if (!DisplaySettings.TopDownModeEnabled)
            {
                return false;
            }

            // Dragging a data block? Consume this input
            if (mDraggingDataBlock != null)
            {
                return true;
            }

            // Clicking or dragging a data block?
            if (e.Button == MouseButton.Right)
            {
                // Right clicks are passed on and mMouseClickLoc is not updated.
                return false;
            }

            mMouseClickLoc = e.Location;
            // The click point is saved first so mouse move and mouse up can compare against it;
            // the press is consumed when it lands near a target or on a data block.
            return GetClickedTargetByLocation(e.Location) != null || GetClickedTargetByDataBlock(mMouseClickLoc) != null;
        }

        public bool HandleMouseUp(CRCMouseEventArgs e)
        {
            // Dragging a data block? Consume this input
            if (mDraggingDataBlock != null && e.Button == MouseButton.Left)
            {
                // Ending the drag comes before the top-down check, so a left release always ends
                // it and restores the earlier cursor clip.
                mDraggingDataBlock = null;
                IsMouseClipped = false;
                GCursor.Clip = mPreviousMouseClip;

                return true;
            }

            if (!DisplaySettings.TopDownModeEnabled)
            {
                return false;
            }

            // If the pointer has not moved since mouse down, a left click with Alt among the
            // modifiers publishes a wallop request and one with Control publishes a flight plan
            // request, both consumed.
            if (e.Location.Equals(mMouseClickLoc))
            {
                var trk = GetClickedTargetByLocation(e.Location);

                if (trk != null)
                {
                    if (e.Button == MouseButton.Left && e.KeyModifiers.HasFlag(KeyModifiers.Alt))
                    {
                        EventBus.Publish(this, new WallopRequested(trk.AircraftId));
                        return true;
                    }
                    else if (e.Button == MouseButton.Left && e.KeyModifiers.HasFlag(KeyModifiers.Control))
                    {
                        EventBus.Publish(this, new FlightPlanRequested(trk.AircraftId));
                        return true;
                    }
                }
            }

            GroundTarget? target;

            // Other unmoved clicks near a target are consumed, and plain ones go to the input
            // manager.
            if (e.Location.Equals(mMouseClickLoc))
            {
                target = GetClickedTargetByLocation(e.Location);

                if (target != null)
                {
                    if (e.Button == MouseButton.Left && e.KeyModifiers == KeyModifiers.Alt)
                    {
                        EventBus.Publish(this, new WallopRequested(target.AircraftId));
                    }
                    else if (e.Button == MouseButton.Left && e.KeyModifiers == KeyModifiers.Control)
                    {
                        EventBus.Publish(this, new FlightPlanRequested(target.AircraftId));
                    }
                    else
                    {
                        mInputManager.HandleGroundTargetClicked(target);
                    }

                    return true;
                }
            }

            return false;
        }

        public bool HandleMouseMove(CRCMouseEventArgs e)
        {
            if (!DisplaySettings.TopDownModeEnabled)
            {
                return false;
            }

            // A drag starts only when no drag is active, the left button is held, the pointer has
            // moved from the mouse-down point and that point was inside a data block.
            if (mDraggingDataBlock == null && e.Button == MouseButton.Left)
            {
                // User is dragging a data block?
                if (!e.Location.Equals(mMouseClickLoc))
                {
                    var block = GetClickedTargetByDataBlock(mMouseClickLoc);

                    if (block != null)
                    {
                        mDraggingDataBlock = block;
                        mDragStartDataBlockOffset = block.DataBlockOffset;
                        mDragStartDataBlockBoundingBox = block.DataBlockBoundingBox;

                        IsMouseClipped = true;

                        mPreviousMouseClip = GCursor.Clip;

                        // The clip keeps the whole box on the display: the cursor's offset inside
                        // the box sets the top-left, and the box size is taken off the display
                        // size. Example: cursor (150,95), box (140,90,40,20), display 800x600
                        // gives (10,5,760,580) before conversion to screen coordinates.
                        var minX = e.Location.X - mDragStartDataBlockBoundingBox.X;
                        var minY = e.Location.Y - mDragStartDataBlockBoundingBox.Y;

                        mCurrentMouseClip = Engine.RectangleToScreen(new(
                            minX,
                            minY,
                            Engine.Size.Width - mDragStartDataBlockBoundingBox.Width,
                            Engine.Size.Height - mDragStartDataBlockBoundingBox.Height));

                        GCursor.Clip = mCurrentMouseClip;
                    }
                }
            }

            if (mDraggingDataBlock != null)
            {
                // The total move since mouse down, not since the last move.
                Point delta = new(e.Location.X - mMouseClickLoc.X, e.Location.Y - mMouseClickLoc.Y);

                // Ensure the data block is not going over the aircraft symbol
                Rectangle newBoundingBox = mDragStartDataBlockBoundingBox;
                newBoundingBox.Offset(delta);

                // A 17x17 box, one pixel larger on each side than the one used for the leader
                // line. If the moved block would overlap it, the offset stays as it was, but the
                // display is still refreshed and the input consumed.
                Rectangle aircraftBoundingBox = new(mDraggingDataBlock.ScreenLocation.X - 8,
                                                    mDraggingDataBlock.ScreenLocation.Y - 8,
                                                    17,
                                                    17);

                if (newBoundingBox.IntersectsWith(aircraftBoundingBox))
                {
                    mDisplayContext.Engine.UpdateDisplay();
                    return true;
                }

                Point newOffset = mDragStartDataBlockOffset;
                newOffset.Offset(delta);

                // Example: a start offset (30,-20) and a delta (5,10) give (35,-10).
                mDraggingDataBlock.DataBlockOffset = newOffset;
                mDisplayContext.Engine.UpdateDisplay();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reapplies the drag clip only while a drag holds the mouse clipped; otherwise nothing
        /// changes.
        /// </summary>
        public void RestoreMouseCapture()
        {
            if (IsMouseClipped)
            {
                GCursor.Clip = mCurrentMouseClip;
            }
        }
    }
}
