/*
 * Draws ground aircraft as filled polygons at their geographic positions, each with a two-line
 * data block joined to it by a leader line, and handles clicks and data-block drags for them, all
 * only while top-down mode is enabled. Render writes each target's ScreenLocation and
 * DataBlockBoundingBox, and the mouse handlers hit-test against those values, so picking always
 * reflects the last rendered frame. A press records its location. Alt or Ctrl left clicks publish
 * WALLOP or flight-plan requests, and other clicks on an aircraft go to the input manager. A
 * left-button move away from the press starts dragging the data block under it and clips the
 * cursor, and a left release ends the drag and restores the previous clip.
 */
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Eram.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

public class ViewGroundTargets : IView, IEramInputSink, IClipsMouse
{
    /// <summary>
    /// Vertex offsets of the aircraft outline relative to its origin, turned into a polygon once in
    /// Initialize and rendered at each target's location, heading and scale.
    /// </summary>
    private static readonly List<GeoPoint> AIRCRAFT_POINTS =
    [
        new(-0.00010965, 0),
        new(-0.000123625, 0.0000161250),
        new(-0.000123625, 0.0000537500),
        new(-0.00010965, 0.0000537500),
        new(-0.0000860, 0.0000215000),
        new(-0.0000430, 0.0000215000),
        new(-0.0000645, 0.0001161000),
        new(-0.0000430, 0.0001161000),
        new(0.0000107500, 0.0000215000),
        new(0.0000924500, 0.0000182750),
        new(0.0001053500, 0.0000118250),
        new(0.0001107250, 0.0000064500),
        new(0.0001107250, -0.0000064500),
        new(0.0001053500, -0.0000118250),
        new(0.0000924500, -0.0000182750),
        new(0.0000107500, -0.0000215000),
        new(-0.0000430000, -0.0001161000),
        new(-0.0000645000, -0.0001161000),
        new(-0.0000430000, -0.0000215000),
        new(-0.0000860000, -0.0000215000),
        new(-0.00010965, -0.0000537500),
        new(-0.000123625, -0.0000537500),
        new(-0.000123625, -0.0000161250)
    ];

    /// <summary>
    /// Used for both measuring and rendering the data block, so the measured size matches what is
    /// drawn.
    /// </summary>
    private const int LINE_SPACING = 2;
    
    /// <summary>
    /// Set when a drag starts in HandleMouseMove and cleared on left release in HandleMouseUp;
    /// while set, HandleMouseDown consumes every press.
    /// </summary>
    private GroundTarget mDraggingDataBlock;
    /// <summary>
    /// Press location, reused as the drag origin: a drag starts only when a move differs from it,
    /// and drag deltas are measured from it.
    /// </summary>
    private Point mMouseClickLoc;
    /// <summary>
    /// Offset at drag start; each move applies the total delta to this snapshot rather than
    /// accumulating per-move changes.
    /// </summary>
    private Point mDragStartDataBlockOffset;

    private Rectangle mDragStartDataBlockBoundingBox;


    /// <summary>
    /// Clip in force before the drag, restored on release; mCurrentMouseClip is the drag clip that
    /// RestoreMouseCapture reapplies.
    /// </summary>
    private Rectangle mPreviousMouseClip;
    private Rectangle mCurrentMouseClip;

    /// <summary>
    /// Null until Initialize runs, so Render depends on Initialize having been called first.
    /// </summary>
    private Polygon mAircraftPolygon;
    private const double HEAVY_AIRCRAFT_SCALE_FACTOR = 1.5;
    
    private readonly IGroundTargetRepository mRepository;
    private readonly EramDisplayContext mDisplayContext;
    private readonly IInputManager mInputManager;
    private readonly IStyleManager mStyles;

    public ViewGroundTargets(EramDisplayContext displayContext, IInputManager inputManager, IGroundTargetRepository repository, IStyleManager styleManager)
    {
        mRepository = repository;
        mDisplayContext = displayContext;
        mInputManager = inputManager;
        mStyles = styleManager;
    }

    public bool IsMouseClipped { get; private set; }

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private DisplayEngine Engine => mDisplayContext.Engine;

    public Task Initialize()
    {
        // The z-index is read once here, so later precedence changes in the settings do not affect
        // the polygon.
        mAircraftPolygon = Engine.ConstructPolygon(AIRCRAFT_POINTS,
            DisplayPrecedenceManager.DisplayPrecedence.GroundTargets.GetZIndex(DisplaySettings));

        return Task.CompletedTask;
    }
    
    public void Render()
    {
        if (!DisplaySettings.TopDownModeEnabled)
        {
            return;
        }

        // This pass must run first because DrawDataBlock reads the ScreenLocation computed here.
        foreach (var target in mRepository.GetAll())
        {
            target.ScreenLocation = Engine.GeoPointToPoint(target.Location);
            DrawAircraftModel(target);
        }

        foreach (var target in mRepository.GetAll())
        {
            DrawDataBlock(target);
        }
    }
    
    private void DrawAircraftModel(GroundTarget target)
    {
        // Heavy targets get their own colour and a 1.5x larger model.
        var fillColor = target.IsHeavy ? mStyles.GroundHeavyTargets.ForegroundColor : mStyles.GroundTargets.ForegroundColor;
        var scale = target.IsHeavy ? HEAVY_AIRCRAFT_SCALE_FACTOR : 1d;
        Engine.RenderAtGeoPoint(mAircraftPolygon, target.Location, (float)target.TrueHeading, scale, true, new PolygonRenderOptions(fillColor));
    }

    private void DrawDataBlock(GroundTarget target)
    {
        var fragments = new List<TextFragment>();
        
        // Trim removes leading or trailing whitespace from the combined id and tag.
        var callsign = target.AircraftId + target.VoiceType.GetAircraftIdTag();
        fragments.Add(new TextFragment(callsign.Trim(), mStyles.GroundDataBlocks.ForegroundColor, default, null, false, true));
        
        // The second line shows the destination when the reported code equals the assigned one, or
        // "----" if there is none. Otherwise it shows the reported code padded to four digits, so
        // 42 becomes "0042", followed by the type code. Without a reported code the line holds
        // only the type code.
        var tslashContent = new StringBuilder();
        if (target.ReportedBeaconCode.HasValue)
        {
            if (target.AssignedBeaconCode is not null && target.AssignedBeaconCode == target.ReportedBeaconCode!.Value)
                tslashContent.Append(string.IsNullOrWhiteSpace(target.Destination) ? "----" : target.Destination);
            else
                tslashContent.Append(target.ReportedBeaconCode!.Value.ToString("0000"));
            tslashContent.Append(' ');
        }
        tslashContent.Append(target.TypeCode);
        fragments.Add(new TextFragment(tslashContent.ToString().Trim(), mStyles.GroundDataBlocks.ForegroundColor, default, null, false, true));

        // The text size centres the block on its anchor point and sizes its bounding box.
        var textSize = Engine.MeasureText(new TextBlock(fragments, LINE_SPACING), FontType.EramText, mStyles.GroundDataBlocks.FontSize);
         
        // Example: a target at (400,300) with offset (30,-20) gives block centre (430,280); with
        // text 60x24 the origin becomes (400,268).
        var dataBlockScreenLocation = target.ScreenLocation;
        dataBlockScreenLocation.Offset(target.DataBlockOffset);

        var dataBlockOrigin = dataBlockScreenLocation;
        dataBlockOrigin.Offset(-textSize.Width / 2, -textSize.Height / 2);

        // Padded box used as the leader's end point and for data-block hit testing; with the
        // example above it is (398,267,61,27).
        target.DataBlockBoundingBox = new Rectangle(dataBlockOrigin.X - 2, dataBlockOrigin.Y - 1, textSize.Width + 1, textSize.Height + 3);

        // 15x15 square centred on the target; the leader starts where the target-to-block line
        // leaves it.
        var prominenceBox = new Rectangle(target.ScreenLocation.X - 7, target.ScreenLocation.Y - 7, 15, 15);
        var borderIntersection = GeometryUtils.GetLineRectangleIntersectionPoint(target.ScreenLocation, dataBlockScreenLocation, prominenceBox);
        var destIntersection =
            GeometryUtils.GetLineRectangleIntersectionPoint(target.ScreenLocation, dataBlockScreenLocation,
                target.DataBlockBoundingBox);

        // When either intersection helper returns null, the leader is skipped but the text is
        // still drawn.
        if (borderIntersection is not null && destIntersection is not null)
        {
            Engine.RenderLine(borderIntersection.Value, destIntersection.Value,
                DisplayPrecedenceManager.DisplayPrecedence.GroundDataBlocks.GetZIndex(DisplaySettings),
                mStyles.GroundDataBlocks.ForegroundColor);
        }

        Engine.RenderText(new TextBlock(fragments, LINE_SPACING), dataBlockOrigin,
            DisplayPrecedenceManager.DisplayPrecedence.GroundDataBlocks.GetZIndex(DisplaySettings),
            FontType.EramText, mStyles.GroundDataBlocks.FontSize);
    }
    
    private GroundTarget GetClickedTargetByLocation(Point loc)
    {
        // Nearest target by squared screen distance; an empty repository yields null.
        var closest = mRepository.GetAll().OrderBy(t => Math.Pow(Math.Abs(loc.X - t.ScreenLocation.X), 2) + Math.Pow(Math.Abs(loc.Y - t.ScreenLocation.Y), 2)).FirstOrDefault();
        if (closest is null)
        {
            return null;
        }

        // The tolerance grows as range shrinks. For a 800x600 display (size 600) and Range 2:
        // 2/300*6076 ≈ 40.5, 125/40.5 ≈ 3.1, so the 5 px floor applies. For Range 0.5: ≈10.1,
        // giving about 12.3 px.
        var size = Math.Min(mDisplayContext.Size.Width, mDisplayContext.Size.Height);
        var screenSpaceSize = DisplaySettings.Range / (size / 2.0) * 6076d;
        var clickTolerancePixels = Math.Max(125 / screenSpaceSize, /* minimum isn't great */ 5);

        var actual = Math.Sqrt(Math.Pow(Math.Abs(loc.X - closest.ScreenLocation.X), 2) + Math.Pow(Math.Abs(loc.Y - closest.ScreenLocation.Y), 2));
        if (actual > clickTolerancePixels) return null;

        return closest;
    }
    
    private GroundTarget GetClickedTargetByDataBlock(Point loc)
    {
        // Uses last-rendered boxes; where boxes overlap, the first target in repository order
        // wins.
        return mRepository.GetAll().FirstOrDefault(t => t.DataBlockBoundingBox.Contains(loc));
    }
    
    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!DisplaySettings.TopDownModeEnabled)
        {
            return false;
        }
        
        // Handle dragging data block
        if (mDraggingDataBlock is not null)
        {
            // Presses during a drag are consumed without moving mMouseClickLoc, so the drag delta
            // keeps its origin.
            return true;
        }

        // Stored before the button checks, so a right press also resets the drag origin.
        mMouseClickLoc = e.Location;

        if (e.Button == MouseButton.Right)
        {
            return false;
        }
        
        // Modifiers must match exactly here, while aircraft picks below use HasFlag. A plain click
        // on a data block is consumed with no action, which lets a following move start a drag.
        if (precedence == PickPrecedenceManager.PickPrecedence.GroundDataBlocks)
        {
            var clickedTarget = GetClickedTargetByDataBlock(e.Location);
            if (clickedTarget is not null)
            {
                if (e.Button == MouseButton.Left && e.KeyModifiers == KeyModifiers.Alt)
                {
                    // Alt + 1st button = WALLOP
                    EventBus.Publish(this, new WallopRequested(clickedTarget.AircraftId));
                }
                else if (e.Button == MouseButton.Left && e.KeyModifiers == KeyModifiers.Control)
                {
                    // Ctrl + 1st button = Flight Plan
                    EventBus.Publish(this, new FlightPlanRequested(clickedTarget.AircraftId));
                }

                return true;
            }
        }

        if (precedence == PickPrecedenceManager.PickPrecedence.GroundTargets)
        {
            var clickedTarget = GetClickedTargetByLocation(e.Location);
            if (clickedTarget is not null)
            {
                if (e.Button == MouseButton.Left && e.KeyModifiers.HasFlag(KeyModifiers.Alt))
                {
                    // Alt + 1st button = WALLOP
                    EventBus.Publish(this, new WallopRequested(clickedTarget.AircraftId));
                }
                else if (e.Button == MouseButton.Left && e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    // Ctrl + 1st button = Flight Plan
                    EventBus.Publish(this, new FlightPlanRequested(clickedTarget.AircraftId));
                }
                else
                {
                    // Any other click on an aircraft, plain left or middle, is passed on; the flag
                    // is true for the middle button.
                    mInputManager.HandleGroundTargetPicked(clickedTarget, e.Button == MouseButton.Middle);
                }
                return true;
            }
        }

        return false;
    }

    public bool HandleMouseUp(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!DisplaySettings.TopDownModeEnabled)
        {
            return false;
        }
        
        // Releases are only handled at data-block precedence.
        if (precedence != PickPrecedenceManager.PickPrecedence.GroundDataBlocks)
        {
            return false;
        }
        
        if (mDraggingDataBlock is not null && e.Button == MouseButton.Left)
        {
            mDraggingDataBlock = null;
            IsMouseClipped = false;
            // Restores the clip saved when the drag began.
            GCursor.Clip = mPreviousMouseClip;

            return true;
        }

        return false;
    }

    public bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!DisplaySettings.TopDownModeEnabled)
        {
            return false;
        }
        
        // Moves are only handled at ground-target precedence.
        if (precedence != PickPrecedenceManager.PickPrecedence.GroundTargets)
        {
            return false;
        }

        if (mDraggingDataBlock is null && e.Button == MouseButton.Left)
        {
            if (!e.Location.Equals(mMouseClickLoc))
            {
                // The hit test uses the press point, not the current point, so the drag grabs the
                // block under the original click.
                var clickedTarget = GetClickedTargetByDataBlock(mMouseClickLoc);
                if (clickedTarget is not null)
                {
                    mDraggingDataBlock = clickedTarget;
                    mDragStartDataBlockOffset = clickedTarget.DataBlockOffset;
                    mDragStartDataBlockBoundingBox = clickedTarget.DataBlockBoundingBox;

                    IsMouseClipped = true;
                    mPreviousMouseClip = GCursor.Clip;
                    // The clip keeps the whole box on the display. Example: box (398,267,61,27),
                    // cursor (410,275), engine 800x600 gives (12,8,739,573); at x=12 the box's
                    // left edge is 0, and at x=751 its right edge is 800.
                    var rectX = e.Location.X - mDragStartDataBlockBoundingBox.X;
                    var rectY = e.Location.Y - mDragStartDataBlockBoundingBox.Y;
                    mCurrentMouseClip = Engine.RectangleToScreen(new Rectangle(rectX, rectY,
                        Engine.Size.Width - mDragStartDataBlockBoundingBox.Width,
                        Engine.Size.Height - mDragStartDataBlockBoundingBox.Height));
                    GCursor.Clip = mCurrentMouseClip;
                }
            }
        }

        if (mDraggingDataBlock is not null)
        {
            var delta = new Point(e.Location.X - mMouseClickLoc.X, e.Location.Y - mMouseClickLoc.Y);
            var newBoundingBox = mDragStartDataBlockBoundingBox;
            newBoundingBox.Offset(delta);
            
            // If the bounding box intersects the aircraft model, don't move the data block
            var leaderSnapBox =
                new Rectangle(
                    mDraggingDataBlock.ScreenLocation.X - 8,
                    mDraggingDataBlock.ScreenLocation.Y - 8,
                    17, 17);

            // The 17x17 box is centred on the target. On overlap, the offset stays at its last
            // value, yet a redraw is still requested and the move consumed.
            if (newBoundingBox.IntersectsWith(leaderSnapBox))
            {
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                return true;
            }

            // Example: start offset (30,-20) and delta (15,5) give (45,-15).
            var newOffset = mDragStartDataBlockOffset;
            newOffset.Offset(delta);
            mDraggingDataBlock.DataBlockOffset = newOffset;
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            return true;
        }

        return false;
    }

    public void RestoreMouseCapture()
    {
        // Reapplies the drag clip only while a drag is active.
        if (IsMouseClipped)
        {
            GCursor.Clip = mCurrentMouseClip;            
        }
    }
    
}
