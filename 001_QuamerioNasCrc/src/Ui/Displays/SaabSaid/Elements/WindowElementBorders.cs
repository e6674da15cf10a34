/*
 * Draws the outlines of the main display and its visible sub-windows, and runs the mouse steps for
 * adding, moving and resizing a window while one of those commands is active. Render samples the
 * cursor and copies it into mSecondaryLocation only when the window manager accepts the proposed
 * geometry. HandleMouseDown then commits from that stored point, not from the click itself, so a
 * commit uses the last position Render accepted. Adding a window takes two clicks (anchor, then
 * commit), resizing takes one click to pick an edge or corner and one to commit, and repositioning
 * commits on a single click. Mouse moves request redraws while a preview is live and set resize
 * cursors, and command changes clear the anchor or the chosen resize operation.
 */
using System;
using System.Drawing;
using System.Linq;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements
{
    /// <summary>
    /// One instance exists per window element, but only the main window's instance draws the
    /// display border, the sub-window borders and the new-window preview; any instance draws the
    /// reposition and resize previews.
    /// </summary>
    public class WindowElementBorders : WindowElement, IDisplayElement, IInputSink, ICursorChanger
    {
        /// <summary>
        /// Pixel distance within which the cursor counts as touching a corner or an edge; every
        /// comparison against it is strict, so a distance of exactly 10 misses.
        /// </summary>
        private const int HOVER_RANGE            = 10;
        /// <summary>
        /// Outline thickness, also used halved (4 / 2 = 2) to offset anchors and drag points so the
        /// drawn line sits centred on the window edge.
        /// </summary>
        private const int BORDER_WIDTH           = 4;
        private static readonly Color sColorBorder = Color.White;
        private static readonly Color sColorActiveBorder = Color.Lime;
        private static readonly Color sColorProposedWindowBorder = Color.Yellow;

        /// <summary>
        /// Depth passed to every RenderQuad call, set to -BORDER_WIDTH (-4) in the constructor.
        /// </summary>
        private readonly double mZCoord;
        private readonly IInputManager mInputManager;
        private readonly ISaabSaidUndoManager mUndoManager;
        
        /// <summary>
        /// Cursor position in display coordinates; Render refreshes it only while the cursor is not
        /// over the DCB, so otherwise the previews keep using the last sampled point.
        /// </summary>
        private Point? mMouseLocation;
        /// <summary>
        /// First click of a new-window drag; null means no anchor is placed yet, and HandleEvent
        /// resets it when a new-window command ends.
        /// </summary>
        private Point? mNewWindowLocation;
        /// <summary>
        /// Last mouse position the window manager accepted as valid for the current preview. Only
        /// Render writes it and HandleMouseDown reads it when committing, so an invalid position
        /// leaves the preview and the commit at the last valid spot.
        /// </summary>
        private Point mSecondaryLocation = Point.Empty;

        public int InputPriority { get; }
        public int CursorPriority { get; }
        /// <summary>
        /// Both the tools-menu and the plain new-window command go through the same two-click flow.
        /// </summary>
        private bool AddingNewWindow => mInputManager.Command.Type == SaabSaidCommandType.ToolsNewWindow ||
                                        mInputManager.Command.Type == SaabSaidCommandType.NewWindow;

        public WindowElementBorders(SaabSaidDisplayContext displayContext,
                                    SaabSaidWindow                   window,
                                    ISaabSaidWindowManager         windowManager,
                                    IInputManager                inputManager,
                                    ISaabSaidUndoManager         undoManager)
            : base(displayContext, window, windowManager)
        {
            mZCoord = -BORDER_WIDTH;
            mInputManager = inputManager;
            mUndoManager = undoManager;
            
            // Input and cursor handling share the same priority, 4.
            InputPriority = 4;
            CursorPriority = InputPriority;

            // Subscribes this element to events in the display's scope; Dispose unregisters it.
            EventBus.Register(this, DisplaySettings.EventScope);
        }

        /// <summary>
        /// Returns true whenever the click belongs to an active add, reposition or resize command,
        /// even when nothing changes, so the click is not passed on; returns false for any other
        /// command or for non-left buttons.
        /// </summary>
        public bool HandleMouseDown(CRCMouseEventArgs e)
        {
            // Taken from the global cursor rather than e.Location; the new-window checks and the
            // resize corner test use this point, while the resize edge tests below use e.Location.
            System.Drawing.Point clickLocation = mWindowManager.ScreenToDisplay(GCursor.Position);
            
            //Handle adding new window
            if (AddingNewWindow && e.Button == MouseButton.Left)
            {
                // New windows can only be drawn while the main window is the active one.
                if (!mWindow.IsMainWindow) // Can only add windows from the main window
                {
                    return true;    // Eat click, do nothing, active window is not main which is not valid
                }
                
                //make sure general relocate point doesn't overlap a hidden window
                if (CurrentPrefSet.Windows.Exists(w => w.Id != mWindowManager.MainWindow.Id && w.IsHidden && w.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor).Contains(clickLocation))) 
                {
                    // The click is rejected if it lands inside any hidden window other than the
                    // main one; this check runs on both the anchor click and the committing click.
                    EventBus.Publish(this, new ErrorOccurred("Window overlaps hidden window"));
                    return true;
                }

                // First click only stores the anchor; Render then draws the preview from it until
                // the second click.
                if (mNewWindowLocation == null)
                {
                    mNewWindowLocation = clickLocation;
                }
                else
                {
                    (Point corner1, Point corner2) = GenerateCorners(mNewWindowLocation!.Value, mSecondaryLocation);
                    // Bounds come from the anchor and the last valid preview point, so a second
                    // click in an invalid spot still creates the last valid rectangle.
                    var bounds = new SaabSaidWindowBounds(corner1, corner2, mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
                    // The undo manager's stored setting is cleared before each change that is
                    // committed here.
                    mUndoManager.ClearStoredSetting();
                    mWindowManager.AddWindow(bounds);
                    // Returning to the previous command fires a command change, and HandleEvent
                    // then clears the anchor.
                    mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                }

                return true;
            }

            //Handle repositioning
            if (mInputManager.Command.Type == SaabSaidCommandType.WindowReposition && e.Button == MouseButton.Left)
            {
                // Shifts the preview's top-left by half the border so the committed position
                // matches where the outline was drawn, e.g. a preview at (200,150) commits at
                // (202,152).
                var draggedOffset = new Point(mSecondaryLocation.X + BORDER_WIDTH/2, mSecondaryLocation.Y + BORDER_WIDTH/2);
                mUndoManager.ClearStoredSetting();
                mWindowManager.RepositionActiveWindow(draggedOffset);
                mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                return true;
            }
            
            //Handle clicking to resize
            if (mInputManager.Command.Type == SaabSaidCommandType.ResizeWindow && e.Button == MouseButton.Left)
            {
                // Screen rectangle of the active window, used for both the corner and the edge hit
                // tests.
                Rectangle bounds = ActiveWindowSettings.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
                // With no operation chosen, this click picks which corner or edge to drag; once
                // one is chosen, the next click commits.
                if (mWindowManager.CurrentResizeOperation == null)
                {
                    // Corners are tested first, so a click near a corner becomes a corner resize
                    // even though it also lies within range of two edges.
                    var cornerPoints = GeometryUtils.GetCornerPoints(bounds);
                    
                    for (var i = 0; i < cornerPoints.Count; i++)
                    {
                        Point corner = cornerPoints[i];
                        if (GeometryUtils.DistanceBetween(clickLocation, corner) < HOVER_RANGE)
                        {
                            if (mWindowManager.CurrentCursorType != CursorType.Move)
                            {
                                EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Move), DisplaySettings.EventScope);
                            }

                            // Maps index 0 to 3 as TopLeft, TopRight, BottomRight, BottomLeft, so
                            // it depends on GetCornerPoints returning corners in that order.
                            switch (i)
                            {
                                case 0:
                                    mWindowManager.CurrentResizeOperation = ResizeOperation.TopLeft;
                                    break;
                                case 1:
                                    mWindowManager.CurrentResizeOperation = ResizeOperation.TopRight;
                                    break;
                                case 2:
                                    mWindowManager.CurrentResizeOperation = ResizeOperation.BottomRight;
                                    break;
                                case 3:
                                    mWindowManager.CurrentResizeOperation = ResizeOperation.BottomLeft;
                                    break;
                            }

                            return true;
                        }
                    }

                    // Left and right edges need Y within the window's height widened by 10 on each
                    // side. With bounds Left 100, Right 300, Top 50, Bottom 200, a click at
                    // (105,120) has Y inside (40,210) and |105-100| = 5, so it picks Left.
                    if (e.Location.Y > bounds.Top - HOVER_RANGE && e.Location.Y < bounds.Bottom + HOVER_RANGE)
                    {
                        // Left is checked before Right, so if the window is narrower than 20
                        // pixels a click in range of both picks Left.
                        if (Math.Abs(e.Location.X - bounds.Left) < HOVER_RANGE)
                        {
                            if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
                            {
                                EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
                            }

                            mWindowManager.CurrentResizeOperation =  ResizeOperation.Left;
                            return true;
                        }
                        else if (Math.Abs(e.Location.X - bounds.Right) < HOVER_RANGE)
                        {
                            if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
                            {
                                EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
                            }

                            mWindowManager.CurrentResizeOperation = ResizeOperation.Right;
                            return true;
                        }
                    }
                    
                    // Same test for the top and bottom edges, with X widened by 10 on each side;
                    // Top wins over Bottom when both are in range.
                    if (e.Location.X > bounds.Left - HOVER_RANGE && e.Location.X < bounds.Right + HOVER_RANGE)
                    {
                        if (Math.Abs(e.Location.Y - bounds.Top) < HOVER_RANGE)
                        {
                            if (mWindowManager.CurrentCursorType != CursorType.UpDown)
                            {
                                EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
                            }

                            mWindowManager.CurrentResizeOperation =  ResizeOperation.Top;
                            return true;
                        }
                        else if (Math.Abs(e.Location.Y - bounds.Bottom) < HOVER_RANGE)
                        {
                            if (mWindowManager.CurrentCursorType != CursorType.UpDown)
                            {
                                EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
                            }

                            mWindowManager.CurrentResizeOperation =  ResizeOperation.Bottom;
                            return true;
                        }
                    }
                }
                else
                {
                    // Second click applies the resize using the last valid preview point, then
                    // leaves resize mode, which clears the operation through HandleEvent.
                    mUndoManager.ClearStoredSetting();
                    mWindowManager.ResizeActiveWindow(mSecondaryLocation);
                    mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                }
                // A click that misses every corner and edge is still consumed and leaves the
                // command unchanged.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs when the active command changes; the old command decides which pending state to
        /// drop, so a cancelled or finished drag does not carry over into the next one.
        /// </summary>
        public void HandleEvent(SaabSaidCommandChanged e)
        {
            switch (e.OldCommand.Type)
            {
                case SaabSaidCommandType.NewWindow:
                case SaabSaidCommandType.ToolsNewWindow:
                    mNewWindowLocation = null;
                    break;
                case SaabSaidCommandType.ResizeWindow:
                    mWindowManager.CurrentResizeOperation = null;
                    break;
            }
        }

        /// <summary>
        /// Requests a redraw on each move while a preview is live: during reposition, after a
        /// new-window anchor is placed, or once a resize operation is chosen. It returns false so
        /// the move is not reported as handled.
        /// </summary>
        bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
        {
            if ((mInputManager.Command.Type == SaabSaidCommandType.WindowReposition) ||
                AddingNewWindow && mNewWindowLocation != null ||
                mInputManager.Command.Type == SaabSaidCommandType.ResizeWindow && mWindowManager.CurrentResizeOperation != null)
            {
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            }

            return false;
        }

        /// <summary>
        /// Only acts in resize mode. An already chosen operation fixes the cursor whatever the
        /// position; otherwise the cursor follows a hover hit test like the click test. It returns
        /// true when it has set a cursor.
        /// </summary>
        bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
        {
            if (mInputManager.Command.Type != SaabSaidCommandType.ResizeWindow)
            {
                return false;
            }
            
            // Corner operations use the Move cursor, vertical ones UpDown and horizontal ones
            // LeftRight.
            if (mWindowManager.CurrentResizeOperation != null && mWindowManager.CurrentResizeOperation.Value.IsCorner())
            {
                if (mWindowManager.CurrentCursorType != CursorType.Move)
                {
                    EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Move), DisplaySettings.EventScope);
                }
                return true;
            }

            if (mWindowManager.CurrentResizeOperation != null && mWindowManager.CurrentResizeOperation.Value.IsVertical())
            {
                if (mWindowManager.CurrentCursorType != CursorType.UpDown)
                {
                    EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
                }
                return true;
            }

            if (mWindowManager.CurrentResizeOperation != null && mWindowManager.CurrentResizeOperation.Value.IsHorizontal())
            {
                if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
                {
                    EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
                }
                return true;
            }
            
            // No operation chosen yet: hover over a corner shows Move, over the left or right edge
            // LeftRight, and over the top or bottom edge UpDown, checked in that order.
            Rectangle bounds = ActiveWindowSettings.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
            
            // Unlike HandleMouseDown, this corner test uses e.Location instead of the global
            // cursor position.
            foreach (var corner in GeometryUtils.GetCornerPoints(bounds))
            {
                if (GeometryUtils.DistanceBetween(e.Location, corner) < HOVER_RANGE)
                {
                    if (mWindowManager.CurrentCursorType != CursorType.Move)
                    {
                        EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Move), DisplaySettings.EventScope);
                    }

                    return true;
                }
            }
            
            // Cursor changes are only requested when the current cursor differs, which avoids
            // publishing a request on every move.
            if (e.Location.Y > bounds.Top - HOVER_RANGE && e.Location.Y < bounds.Bottom + HOVER_RANGE)
            {
                if ( Math.Abs(e.Location.X - bounds.Left) < HOVER_RANGE || 
                     Math.Abs(e.Location.X - bounds.Right) < HOVER_RANGE)
                {
                    if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
                    {
                        EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
                    }

                    return true;
                }
            }
                    
            if (e.Location.X > bounds.Left - HOVER_RANGE && e.Location.X < bounds.Right + HOVER_RANGE)
            {
                if ( Math.Abs(e.Location.Y - bounds.Top) < HOVER_RANGE || 
                     Math.Abs(e.Location.Y - bounds.Bottom) < HOVER_RANGE)
                {
                    if (mWindowManager.CurrentCursorType != CursorType.UpDown)
                    {
                        EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
                    }

                    return true;
                }
            }

            // Away from all edges no cursor is set, and other cursor changers may handle the move.
            return false;
        }

        /// <summary>
        /// Besides drawing, this updates mSecondaryLocation for the active preview, which
        /// HandleMouseDown later commits.
        /// </summary>
        public void Render()
        {
            if (!mDisplayContext.CursorOverDcb)
            {
                mMouseLocation = mWindowManager.ScreenToDisplay(GCursor.Position);
            }

            // The full-display border uses a negative thickness, -4 / 2 = -2.
            if (mWindow.IsMainWindow)
            {
                //primary display should always have border
                Engine.RenderQuad(new RectangleF(new PointF(0, 0), mWindowManager.DisplaySize),
                                  mZCoord,
                                  Color.FromArgb(0),
                                  mWindowManager.ActiveWindow.IsMainWindow ? sColorActiveBorder : sColorBorder,
                                  -BORDER_WIDTH / 2);

                // Skips the first entry of the window list and outlines each visible remaining
                // window, in the active colour when it is the active window.
                foreach (SaabSaidWindowSettings window in CurrentPrefSet.Windows.Skip(1)
                                                                        .Where(w => !w.IsHidden))
                {
                    Rectangle clipArea = window.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
                    Engine.RenderQuad(clipArea,
                                      mZCoord,
                                      Color.FromArgb(0),
                                      mWindowManager.ActiveWindow.Id == window.Id ? sColorActiveBorder : sColorBorder,
                                      BORDER_WIDTH);
                }

                // Preview of the new window from the anchor to the mouse, drawn only after the
                // first click.
                if (AddingNewWindow && mNewWindowLocation != null && mMouseLocation != null)
                {
                    (Point corner1, Point corner2) = GenerateCorners(mNewWindowLocation!.Value, mMouseLocation!.Value);
                    var bounds = new SaabSaidWindowBounds(corner1, corner2, mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

                    // If the rectangle is invalid, mSecondaryLocation keeps its previous value and
                    // the preview stays at the last valid size.
                    if (mWindowManager.ProposedWindowIsValid(bounds))
                    {
                        mSecondaryLocation = mMouseLocation.Value;
                    }
                    
                    // Size is the secondary point minus the anchor, e.g. anchor (100,100) and
                    // secondary (250,180) give 150 by 80; a drag up or left gives negative sizes
                    // here.
                    Engine.RenderQuad(new RectangleF(mNewWindowLocation!.Value, new SizeF(mSecondaryLocation.X - mNewWindowLocation!.Value.X, mSecondaryLocation.Y - mNewWindowLocation!.Value.Y)),
                                      mZCoord,
                                      Color.FromArgb(0),
                                      sColorProposedWindowBorder,
                                      BORDER_WIDTH,
                                      0,
                                      true);
                }
            }

            // Draws an outline of the active window's size at the proposed position, widened by
            // the border width.
            if (mInputManager.Command.Type == SaabSaidCommandType.WindowReposition && mMouseLocation != null)
            {
                // The move is only accepted where the window manager allows it; otherwise the
                // outline stays at the last valid place.
                if (mWindowManager.ProposedActiveWindowMoveIsValid(mMouseLocation!.Value))
                {
                    mSecondaryLocation = mMouseLocation.Value;
                }

                Rectangle bounds = ActiveWindowSettings.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
                Engine.RenderQuad(new RectangleF(mSecondaryLocation.X,
                                                 mSecondaryLocation.Y,
                                                 bounds.Width + BORDER_WIDTH,
                                                 bounds.Height + BORDER_WIDTH),
                                  mZCoord,
                                  Color.FromArgb(0),
                                  sColorProposedWindowBorder,
                                  BORDER_WIDTH,
                                  0,
                                  true);
            }

            // The resize preview is drawn only after a corner or edge has been chosen.
            if (mInputManager.Command.Type == SaabSaidCommandType.ResizeWindow)
            {
                if (mWindowManager.CurrentResizeOperation != null && mMouseLocation != null)
                {
                    if (mWindowManager.ProposedActiveWindowResizeIsValid(mMouseLocation!.Value))
                    {
                        mSecondaryLocation = mMouseLocation.Value;
                    }

                    // Resizes a copy so the active window's stored bounds stay unchanged until the
                    // committing click.
                    var tempBounds = new SaabSaidWindowBounds(ActiveWindowSettings.Bounds);
                    tempBounds.Resize(mSecondaryLocation, mWindowManager.CurrentResizeOperation.Value, mWindowManager.DisplaySize, mWindowManager.ScaleFactor);
                    Rectangle bounds = tempBounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

                    // Outline grown by half the border on every side, e.g. bounds (100,50,200,150)
                    // draw at (98,48,204,154).
                    Engine.RenderQuad(new RectangleF(bounds.X - BORDER_WIDTH/2,
                                                     bounds.Y - BORDER_WIDTH/2,
                                                     bounds.Width + BORDER_WIDTH,
                                                     bounds.Height + BORDER_WIDTH),
                                      mZCoord,
                                      Color.FromArgb(0),
                                      sColorProposedWindowBorder,
                                      BORDER_WIDTH,
                                      0,
                                      true);
                }
            }
        }

        /// <summary>
        /// Puts two points in min and max order so the drag can go in any direction. Example:
        /// (100,50) and (40,80) give (40,50) and (100,80), and the offset moves the first point to
        /// (42,52).
        /// </summary>
        private static (Point p1, Point p2) GenerateCorners(Point point1, Point point2)
        {
            var pA = new Point(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y));
            var pB = new Point(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y));

            // Only the top-left corner gets the half-border offset; the bottom-right point is
            // returned as computed.
            pA.Offset(BORDER_WIDTH / 2, BORDER_WIDTH / 2); 

            return (pA, pB);
        }
        
        /// <summary>
        /// Calls after the first dispose return at once; the event bus is only unregistered on an
        /// explicit dispose, not from a finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mIsDisposed)
            {
                return;
            }

            if (disposing)
            {
                EventBus.Unregister(this);
            }
            base.Dispose(disposing);
        }
    }
}
