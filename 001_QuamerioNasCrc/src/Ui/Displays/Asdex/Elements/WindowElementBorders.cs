/*
 * Draws the outlines of ASDE-X windows and the yellow previews for three window-editing commands
 * (new window, reposition, resize), and commits each edit on a left click. Render reads the
 * pointer into mMouseLocation and copies it into mSecondaryLocation only when the window manager
 * says the proposal is valid, so previews and commits both use the last valid point.
 * HandleMouseDown runs each edit as a two-step flow: the first click anchors or picks what to
 * change, the second commits and restores the previous command. HandleEvent clears that
 * per-command state when the command changes, and the cursor-changer hook picks resize cursors
 * near the active window's edges.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// An element that displays a border around the Asdex display area.
/// </summary>
public class WindowElementBorders : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// Distance in display pixels within which a point counts as on a corner or edge; every
    /// comparison is strict, so exactly 10 away is a miss.
    /// </summary>
    private const int HOVER_RANGE = 10;
    /// <summary>
    /// Half of this (2) is used to offset corners and previews so they line up with the drawn
    /// border.
    /// </summary>
    private const int BORDER_WIDTH = 4;

    /// <summary>
    /// Creates a new <see cref="WindowElementBorders"/>.
    /// </summary>
    /// <param name="displayContext"></param>
    /// <param name="window"></param>
    /// <param name="windowManager"></param>
    /// <param name="inputManager"></param>
    /// <param name="undoManager"></param>
    public WindowElementBorders(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexWindowManager windowManager,
        Input.IInputManager inputManager, IAsdexUndoManager undoManager) : base(displayContext, window, windowManager)
    {
        mInputManager = inputManager;
        mUndoManager = undoManager;
        InputPriority = 4;
        CursorPriority = 4;
        // Registration lets HandleEvent receive command changes; Dispose unregisters it.
        EventBus.Register(this, DisplaySettings.EventScope);
    }

    /// <inheritdoc />
    public int CursorPriority { get; }

    /// <inheritdoc />
    public int InputPriority { get; }

    /// <inheritdoc />
    public void Render()
    {
        // While the cursor is over the DCB the last known mouse location is kept, so previews stay
        // where they were instead of following the cursor.
        if (!mDisplayContext.CursorOverDcb)
        {
            mMouseLocation = mWindowManager.ScreenToDisplay(GCursor.Position);
        }

        // Only the main window's element draws the full set of outlines and the new-window
        // preview; reposition and resize previews below are drawn by any window's element.
        if (mWindow.IsMainWindow)
        {
            //Main window borders
            Engine.RenderQuad(
                new RectangleF(new PointF(0, 0), mWindowManager.DisplaySize),
                mZCoord, Color.FromArgb(0),
                mWindowManager.ActiveWindow.IsMainWindow ? sColorActiveBorder : sColorBorder,
                -BORDER_WIDTH / 2, 0, false);

            //The rest of the windows
            foreach (var size in CurrentPrefSet.Windows.Skip(1).Where(w => !w.IsHidden))
            {
                var windowRect = size.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

                Engine.RenderQuad(windowRect,
                    mZCoord, Color.FromArgb(0),
                    mWindowManager.ActiveWindow.Id == size.Id ? sColorActiveBorder : sColorBorder,
                    BORDER_WIDTH, 0, false);
            }

            // Needs both the anchor from the first click and a known pointer position before there
            // is anything to preview.
            if (AddingNewWindow && mNewWindowLocation != null && mMouseLocation != null)
            {
                var (topLeft, bottomRight) = GenerateCorners(mNewWindowLocation.Value, mMouseLocation.Value);

                var newWindowBounds = new AsdexWindowBounds(topLeft, bottomRight, mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

                // An invalid proposal leaves mSecondaryLocation unchanged, so the preview freezes
                // at the last valid corner, which is also what the second click commits.
                if (mWindowManager.ProposedWindowIsValid(newWindowBounds))
                {
                    mSecondaryLocation = mMouseLocation.Value;
                }

                // The size is the raw difference from the anchor, e.g. anchor (100,100) and valid
                // corner (300,250) give a 200x150 preview.
                Engine.RenderQuad(
                 new RectangleF(mNewWindowLocation.Value,
                     new SizeF(mSecondaryLocation.X - mNewWindowLocation.Value.X, mSecondaryLocation.Y - mNewWindowLocation.Value.Y)),
                 mZCoord, Color.FromArgb(0),
                 sColorProposedWindowBorder,
                 BORDER_WIDTH);
            }
        }

        // The preview keeps the active window's current size, grown by the border width, at the
        // last valid position, e.g. a 400x300 window previews as 404x304.
        if (mInputManager.Command.Type == AsdexCommandType.WindowReposition && mMouseLocation != null)
        {
            if (mWindowManager.ProposedActiveWindowMoveIsValid(mMouseLocation.Value))
            {
                mSecondaryLocation = mMouseLocation.Value;
            }

            Rectangle oldRect = ActiveWindowSettings.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

            Engine.RenderQuad(
             new RectangleF(mSecondaryLocation.X, mSecondaryLocation.Y, oldRect.Width + BORDER_WIDTH, oldRect.Height + BORDER_WIDTH),
             mZCoord, Color.FromArgb(0),
             sColorProposedWindowBorder,
             BORDER_WIDTH);
        }

        if (mInputManager.Command.Type == AsdexCommandType.ResizeWindow && mMouseLocation != null &&
            mWindowManager.CurrentResizeOperation != null)
        {
            if (mWindowManager.ProposedActiveWindowResizeIsValid(mMouseLocation.Value))
            {
                mSecondaryLocation = mMouseLocation.Value;
            }

            // Works on a copy so the active window's stored bounds stay untouched until the resize
            // is committed.
            var boundsCopy = new AsdexWindowBounds(ActiveWindowSettings!.Bounds);

            boundsCopy.Resize(mSecondaryLocation, mWindowManager.CurrentResizeOperation.Value, mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

            var proposedWindowRect = boundsCopy.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

            // The preview is grown by half the border on every side, so it surrounds the proposed
            // bounds instead of overlapping them.
            Engine.RenderQuad(
                new RectangleF(proposedWindowRect.X - BORDER_WIDTH / 2, proposedWindowRect.Y - BORDER_WIDTH / 2,
                    proposedWindowRect.Width + BORDER_WIDTH, proposedWindowRect.Height + BORDER_WIDTH),
                mZCoord, Color.FromArgb(0),
                sColorProposedWindowBorder,
                BORDER_WIDTH);
        }
    }

    /// <summary>
    /// Normalizes two points into a top-left and bottom-right pair whatever the drag direction,
    /// then moves top-left inward by half the border. Example: (300,50) and (100,200) give top-left
    /// (100,50) shifted to (102,52) and bottom-right (300,200).
    /// </summary>
    private static (Point topLeft, Point bottomRight) GenerateCorners(Point point1, Point point2)
    {
        var topLeft = new Point(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y));

        var bottomRight = new Point(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y));

        topLeft.Offset(BORDER_WIDTH / 2, BORDER_WIDTH / 2);

        return (topLeft, bottomRight);
    }

    /// <inheritdoc />
    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // The click point comes from the cursor position converted to display coordinates, while
        // the edge tests further down use e.Location.
        Point clickLocation = mWindowManager.ScreenToDisplay(GCursor.Position);

        // New-window flow: the first left click stores the anchor, the second builds bounds from
        // the anchor and the last valid preview corner and adds the window. Any click while adding
        // is consumed.
        if (AddingNewWindow && e.Button == Avalonia.Input.MouseButton.Left)
        {
            //Don't allow spawning a second non-main window.
            if (!mWindow.IsMainWindow)
            {
                return true;
            }

            //Don't allow the operator to place a window overlapping an existing hidden window. This should prevent accidental
            //window hiding since we remove hidden windows when showing them again by clicking in their button.
            if (CurrentPrefSet.Windows.Exists(w => w.Id != mWindowManager.MainWindow.Id && w.IsHidden &&
                w.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor).Contains(clickLocation)))
            {
                EventBus.Publish(this, new ErrorOccurred("Window overlaps hidden window"));

                return true;
            }

            if (mNewWindowLocation == null)
            {
                mNewWindowLocation = clickLocation;
            }
            else
            {

                // Uses mSecondaryLocation rather than this click, so an invalid final position
                // commits the last valid preview instead.
                var (topLeft, bottomRight) = GenerateCorners(mNewWindowLocation.Value, mSecondaryLocation);

                var newWindowBounds = new AsdexWindowBounds(topLeft, bottomRight, mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

                // The stored undo setting is cleared before every window-changing commit in this
                // method.
                mUndoManager.ClearStoredSetting();
                mWindowManager.AddWindow(newWindowBounds);

                // Restoring the previous command raises a command change whose old type is the
                // new-window command, which HandleEvent answers by clearing the anchor.
                mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
            }

            return true;
        }

        if (mInputManager.Command.Type == AsdexCommandType.WindowReposition && e.Button == Avalonia.Input.MouseButton.Left)
        {
            //Account for the border
            Point newLocation = new(mSecondaryLocation.X + BORDER_WIDTH / 2, mSecondaryLocation.Y + BORDER_WIDTH / 2);

            mUndoManager.ClearStoredSetting();
            mWindowManager.RepositionActiveWindow(newLocation);

            mInputManager.SetCommand(mInputManager.Command.PreviousCommand);

            return true;
        }

        // Resize flow: with no operation chosen, the click picks a corner or edge of the active
        // window; once one is chosen, the next click commits.
        if (mInputManager.Command.Type == AsdexCommandType.ResizeWindow && e.Button == Avalonia.Input.MouseButton.Left)
        {
            var windowBorder = ActiveWindowSettings.Bounds.GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

            if (mWindowManager.CurrentResizeOperation == null)
            {
                // Corners are tested before edges, so a click near a corner always selects a
                // corner resize; indexes 0 to 3 map to top-left, top-right, bottom-right and
                // bottom-left.
                var corners = GeometryUtils.GetCornerPoints(windowBorder);

                for (var i = 0; i < corners.Count; i++)
                {
                    Point corner = corners[i];

                    if (GeometryUtils.DistanceBetween(clickLocation, corner) < HOVER_RANGE)
                    {
                        if (mWindowManager.CurrentCursorType != CursorType.Move)
                        {
                            EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Move), DisplaySettings.EventScope);
                        }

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

                // Left or right edge hit: vertically within the window extended by the hover
                // range, and horizontally within range of either side.
                if (e.Location.Y > windowBorder.Top - HOVER_RANGE && e.Location.Y < windowBorder.Bottom + HOVER_RANGE &&
                    (Math.Abs(e.Location.X - windowBorder.Left) < HOVER_RANGE || Math.Abs(e.Location.X - windowBorder.Right) < HOVER_RANGE))
                {
                    if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
                    {
                        EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
                    }

                    // A signed test picks the side: with Left 100 and Right 500, X = 95 gives -5,
                    // which is under 10, so Left; X = 497 gives 397, so Right.
                    mWindowManager.CurrentResizeOperation = e.Location.X - windowBorder.Left < HOVER_RANGE ? ResizeOperation.Left : ResizeOperation.Right;

                    return true;
                }

                if (e.Location.X > windowBorder.Left - HOVER_RANGE && e.Location.X < windowBorder.Right + HOVER_RANGE &&
                    (Math.Abs(e.Location.Y - windowBorder.Top) < HOVER_RANGE || Math.Abs(e.Location.Y - windowBorder.Bottom) < HOVER_RANGE))

                {
                    if (mWindowManager.CurrentCursorType != CursorType.UpDown)
                    {
                        EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
                    }

                    // Same signed test for top versus bottom, e.g. Top 50, Y = 52 gives 2, so Top.
                    mWindowManager.CurrentResizeOperation = e.Location.Y - windowBorder.Top < HOVER_RANGE ? ResizeOperation.Top : ResizeOperation.Bottom;

                    return true;
                }

                // A click away from every corner and edge is still consumed and leaves no
                // operation chosen, so resize mode continues.
                return true;
            }
            else
            {
                // Commits to the last valid resize point, not the raw click location.
                mUndoManager.ClearStoredSetting();
                mWindowManager.ResizeActiveWindow(mSecondaryLocation);

                mInputManager.SetCommand(mInputManager.Command.PreviousCommand);

                return true;
            }
        }

        return false;
    }

    /// <inheritdoc />
    public void HandleEvent(AsdexCommandChanged e)
    {
        // Clears state that belongs to the command being left, so the next new-window or resize
        // starts again from its first click.
        switch (e.OldCommand.Type)
        {
            case (AsdexCommandType.NewWindow):
            case (AsdexCommandType.ToolsNewWindow):
                mNewWindowLocation = null;
                break;
            case (AsdexCommandType.ResizeWindow):
                mWindowManager.CurrentResizeOperation = null;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Records the pointer and requests a redraw only while a preview is active; returns false so
    /// other sinks still see the move.
    /// </summary>
    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
    {
        mMouseLocation = e.Location;

        if ((AddingNewWindow && mNewWindowLocation != null) || mInputManager.Command.Type == AsdexCommandType.WindowReposition ||
            (mInputManager.Command.Type == AsdexCommandType.ResizeWindow && mWindowManager.CurrentResizeOperation != null))
        {
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }

        return false;
    }

    /// <summary>
    /// Applies only in resize mode and returns true when it has claimed the cursor; a cursor change
    /// is published only when the current cursor differs, so moves do not flood the event bus.
    /// </summary>
    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (mInputManager.Command.Type != AsdexCommandType.ResizeWindow)
        {
            return false;
        }

        // Once an operation is chosen, the cursor follows it wherever the pointer is, checked
        // corner first, then vertical, then horizontal.
        if (mWindowManager.CurrentResizeOperation?.IsCorner() == true)
        {
            if (mWindowManager.CurrentCursorType != CursorType.Move)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Move), DisplaySettings.EventScope);
            }

            return true;
        }

        if (mWindowManager.CurrentResizeOperation?.IsVertical() == true)
        {
            if (mWindowManager.CurrentCursorType != CursorType.UpDown)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
            }

            return true;
        }

        if (mWindowManager.CurrentResizeOperation?.IsHorizontal() == true)
        {
            if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
            }

            return true;
        }

        // With no operation chosen, the hover test repeats HandleMouseDown's corner-then-edge hit
        // test so the cursor shows what a click would select.
        var currentWindowRect = ActiveWindowSettings.Bounds
            .GetDisplayBounds(mWindowManager.DisplaySize, mWindowManager.ScaleFactor);

        foreach (var corner in GeometryUtils.GetCornerPoints(currentWindowRect))
        {
            if (GeometryUtils.DistanceBetween(e.Location, corner) < HOVER_RANGE)
            {
                if (mWindowManager.CurrentCursorType != CursorType.Move)
                {
                    EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Move), DisplaySettings.EventScope);
                }

                return true;
            }
        }

        if (e.Location.Y > currentWindowRect.Top - HOVER_RANGE && e.Location.Y < currentWindowRect.Bottom + HOVER_RANGE &&
            (Math.Abs(e.Location.X - currentWindowRect.Left) < HOVER_RANGE ||
                Math.Abs(e.Location.X - currentWindowRect.Right) < HOVER_RANGE))
        {
            if (mWindowManager.CurrentCursorType != CursorType.LeftRight)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.LeftRight), DisplaySettings.EventScope);
            }

            return true;
        }

        if (e.Location.X > currentWindowRect.Left - HOVER_RANGE && e.Location.X < currentWindowRect.Right + HOVER_RANGE &&
            (Math.Abs(e.Location.Y - currentWindowRect.Top) < HOVER_RANGE ||
                Math.Abs(e.Location.Y - currentWindowRect.Bottom) < HOVER_RANGE))
        {
            if (mWindowManager.CurrentCursorType != CursorType.UpDown)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.UpDown), DisplaySettings.EventScope);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Whether the operator is trying to add a new window.
    /// </summary>
    private bool AddingNewWindow =>
        mInputManager.Command.Type is AsdexCommandType.ToolsNewWindow or AsdexCommandType.NewWindow;

    /// <summary>
    /// The last point that passed a validity check; Render sets it and HandleMouseDown commits it.
    /// It starts at the origin until Render accepts a point.
    /// </summary>
    private Point mSecondaryLocation = Point.Empty;

    private readonly double mZCoord = -4;
    private readonly Input.IInputManager mInputManager;
    private readonly IAsdexUndoManager mUndoManager;

    /// <summary>
    /// Null until the first mouse move or render outside the DCB.
    /// </summary>
    private Point? mMouseLocation = null;

    /// <summary>
    /// Anchor of the new window being drawn; null means the first click has not been made yet.
    /// </summary>
    private Point? mNewWindowLocation = null;

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // Repeated Dispose calls return early.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Undoes the constructor's event-bus registration so this element stops receiving
            // command changes.
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }

    private static readonly Color sColorBorder = Color.White;
    private static readonly Color sColorActiveBorder = Color.Lime;
    private static readonly Color sColorProposedWindowBorder = Color.Yellow;
}
