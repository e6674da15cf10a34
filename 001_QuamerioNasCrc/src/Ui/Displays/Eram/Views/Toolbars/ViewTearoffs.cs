/*
 * Keeps torn-off toolbar buttons on the display and lets the user move or delete them. Render
 * creates a button for each ButtonTearoff in the display settings when first seen, caches it by
 * tearoff id, draws it at its saved location and overlays an X on buttons pending deletion. A move
 * starts when a TearoffMoveRequested event arrives: the view captures input, clips the cursor to
 * the display and draws an outline frame that follows the mouse until a mouse-down confirms an
 * edge-anchored location or Escape cancels. Deletion is a mode toggled by the delete-tearoff
 * command button, and a confirmation removes flagged tearoffs from the cache and the settings.
 * Mouse and key input is routed to the cached buttons and their children according to pick
 * precedence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Avalonia.Input;
using Avalonia.Threading;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars;

public class ViewTearoffs : ViewBase, IEramInputSink, IDisposable, IClipsMouse
{
    /// <summary>
    /// Outline width, in pixels, of the frame drawn while a tearoff is being moved.
    /// </summary>
    private const int MOVE_FRAME_THICKNESS = 1;

    private readonly ISoundManager mSoundManager;
    private readonly IButtonFactory mButtonFactory;
    /// <summary>
    /// Buttons keyed by tearoff id. Entries are added only in Render and removed only when
    /// deletions are confirmed.
    /// </summary>
    private readonly Dictionary<string, ButtonBase> mButtons = new Dictionary<string, ButtonBase>();

    private bool mIsDisposed;
    /// <summary>
    /// Node being dragged. It is non-null exactly while a move is in progress: StartMove sets it
    /// and CancelMove clears it.
    /// </summary>
    private Node? mMovingNode;
    /// <summary>
    /// Tearoff that a confirmed move applies to. CancelMove does not clear it, so it keeps the last
    /// requested tearoff.
    /// </summary>
    private TearoffBase mMovingTearoff;

    /// <summary>
    /// Cursor clip that was in force before the move began. CancelMove puts it back.
    /// </summary>
    private Rectangle mPreviousMouseClip;
    /// <summary>
    /// Clip applied during a move. RestoreMouseCapture reapplies it.
    /// </summary>
    private Rectangle mCurrentMouseClip;
    /// <summary>
    /// Last mouse position seen by HandleMouseMove. Render draws the move frame's top-left corner
    /// here.
    /// </summary>
    private Point mMouseLoc;

    private bool IsMoving => (mMovingNode != null);
    public bool IsMouseClipped { get; private set; }

    public ViewTearoffs(
        EramDisplayContext displayContext,
        IStyleManager styleManager,
        ISoundManager soundManager,
        IButtonFactory buttonFactory)
        : base(displayContext, styleManager)
    {
        mSoundManager = soundManager;
        mButtonFactory = buttonFactory;

        // Registers this view on the bus in its own scope. Dispose unregisters it.
        EventBus.Register(this, EventScope);
    }

    public void HandleEvent(TearoffMoveRequested evt)
    {
        // The tearoff is stored before StartMove because ConfirmMove needs it later to find or add
        // the settings entry.
        mMovingTearoff = evt.Tearoff;
        StartMove(evt.Root);
    }

    /// <summary>
    /// The delete command toggles. Pressed while already deleting, it cancels and clears every
    /// pending flag. Otherwise it enters deletion mode and asks for the deletion cursor.
    /// </summary>
    public void HandleEvent(EramCommandButtonPressed evt)
    {
        if (evt.ButtonType != ButtonType.DeleteTearoff)
        {
            return;
        }

        if (mDisplayContext.DeletingTearoffs)
        {
            CancelDeletingTearoffs();
            return;
        }

        mDisplayContext.DeletingTearoffs = true;

        EventBus.Publish(this, new EramCursorChangeRequested(CursorType.Deletion), EventScope);
    }

    public void HandleEvent(DeleteTearoffsConfirmed a)
    {
        // Ids of buttons flagged for deletion. Each one is dropped from the button cache, the
        // tearoff list and the menu order.
        var toDelete = mButtons.Values.Where(b => b.IsPendingDelete).Select(b => b.Tearoff.Id);
        foreach (var id in toDelete)
        {
            mButtons.Remove(id);
            this.DisplaySettings.Tearoffs.RemoveAll(t => t.Id == id);
            this.DisplaySettings.TearoffButtonsMenuOrder.Remove(id);
        }

        // Leaving deletion mode restores the scope cursor.
        mDisplayContext.DeletingTearoffs = false;

        EventBus.Publish(this, new EramCursorChangeRequested(CursorType.Scope), EventScope);
    }

    public override void Render()
    {
        // Drawn only during a move. The frame has no fill (Color.Empty) and is sized to the moving
        // node's total size at the last mouse position.
        if (mMovingNode != null)
        {
            Engine.RenderQuad(
                new Rectangle(mMouseLoc, mMovingNode.TotalSize),
                DisplayPrecedenceManager.DisplayPrecedence.ButtonMoveFrame.GetZIndex(this.DisplaySettings),
                Color.Empty,
                mStyles.ButtonMoveFrame.ForegroundColor,
                MOVE_FRAME_THICKNESS);
        }

        foreach (var tearoff in this.DisplaySettings.Tearoffs.OfType<ButtonTearoff>())
        {
            // A button is built the first time its tearoff is rendered and reused on later frames.
            if (!mButtons.TryGetValue(tearoff.Id, out var button))
            {
                button = mButtonFactory.Create(tearoff.Type, 0, false, tearoff);
                mButtons.Add(tearoff.Id, button);
            }

            button.Populate();

            // The toolbar control menu tearoff uses one shared z-index. Every other tearoff gets a
            // per-id z-index, so ConfirmMove's DisplayOnTop can lift the moved one above the rest.
            var zIndex = (tearoff.Type == ButtonType.ToolbarControlMenu)
                ? DisplayPrecedenceManager.DisplayPrecedence.ToolbarControlButton.GetZIndex(this.DisplaySettings)
                : DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons.GetZIndex(this.DisplaySettings, tearoff.Id);
            button.Root.Render(Engine, zIndex, tearoff.Location);

            // A pending-delete button gets two diagonals across its border area, forming an X at
            // the same z-index.
            if (button.IsPendingDelete)
            {
                Engine.RenderLine(
                    new Point(button.Root.BorderArea.Left, button.Root.BorderArea.Top),
                    new Point(button.Root.BorderArea.Right, button.Root.BorderArea.Bottom),
                    zIndex,
                    mStyles.DeletionX.ForegroundColor);

                Engine.RenderLine(
                    new Point(button.Root.BorderArea.Left, button.Root.BorderArea.Bottom),
                    new Point(button.Root.BorderArea.Right, button.Root.BorderArea.Top),
                    zIndex,
                    mStyles.DeletionX.ForegroundColor);
            }
        }
    }

    /// <summary>
    /// Captures input so this view receives mouse and key events during the drag. It clips the
    /// cursor so the frame, whose top-left follows the cursor, cannot run past the right or bottom
    /// edge. Example: on an 800x600 display with a 100x40 node, the clip is 700x560 from the
    /// display's screen origin. The cursor is then warped to the node's current top-left.
    /// </summary>
    protected void StartMove(Node node)
    {
        mMovingNode = node;

        EventBus.Publish(this, new BeginEramInputCapture(this), EventScope);

        var bRect = Engine.RectangleToScreen(new Rectangle(new Point(0, 0), mDisplayContext.Size));
        mCurrentMouseClip = new Rectangle(bRect.Location.X, bRect.Location.Y, bRect.Width - mMovingNode.TotalSize.Width, bRect.Height - mMovingNode.TotalSize.Height);
        // The old clip is saved before it is overwritten so CancelMove can restore it.
        mPreviousMouseClip = GCursor.Clip;
        GCursor.Clip = mCurrentMouseClip;
        this.IsMouseClipped = true;

        GCursor.Position = Engine.PointToScreen(mMovingNode.BorderArea.Location);
    }

    /// <summary>
    /// Shared teardown, used both on Escape and after a confirmed move. It restores the clip, ends
    /// the move and releases input capture.
    /// </summary>
    private void CancelMove()
    {
        GCursor.Clip = mPreviousMouseClip;
        this.IsMouseClipped = false;
        mMovingNode = null;

        EventBus.Publish(this, EndInputCapture.Instance, EventScope);
    }

    /// <summary>
    /// Anchors the tearoff to its nearer vertical and nearer horizontal edge and stores the offset
    /// from those edges. Example: Engine 1000x800, node 200x100, dropped at (700,650). This gives
    /// moveTop 650, moveBottom 50, moveLeft 700 and moveRight 100, so the result is BottomRight
    /// with (100,50). Strict comparisons send ties to top and left.
    /// </summary>
    private void ConfirmMove(Point topLeftLocation)
    {
        if (mMovingNode == null)
        {
            return;
        }

        var moveTop = topLeftLocation.Y;
        var moveBottom = Engine.Size.Height - topLeftLocation.Y - mMovingNode.TotalSize.Height;

        var moveLeft = topLeftLocation.X;
        var moveRight = Engine.Size.Width - topLeftLocation.X - mMovingNode.TotalSize.Width;

        AnchoredLocation newLoc;

        if (moveBottom < moveTop)
        {
            if (moveRight < moveLeft)
            {
                newLoc = new AnchoredLocation(new Point(moveRight, moveBottom), Anchor.BottomRight);
            }
            else
            {
                newLoc = new AnchoredLocation(new Point(moveLeft, moveBottom), Anchor.BottomLeft);
            }
        }
        else
        {
            if (moveRight < moveLeft)
            {
                newLoc = new AnchoredLocation(new Point(moveRight, moveTop), Anchor.TopRight);
            }
            else
            {
                newLoc = new AnchoredLocation(new Point(moveLeft, moveTop), Anchor.TopLeft);
            }
        }

        // With no tearoff recorded, the computed location is discarded.
        if (mMovingTearoff == null) { return; }

        // A tearoff already in the settings just gets the new location. Otherwise the requested
        // tearoff is added, which is how a new tearoff first appears.
        var existingTearoff = this.DisplaySettings.Tearoffs.Find(b => b.Id == mMovingTearoff.Id);
        if (existingTearoff != null)
        {
            existingTearoff.Location = newLoc;
        }
        else
        {
            mMovingTearoff.Location = newLoc;
            this.DisplaySettings.Tearoffs.Add(mMovingTearoff);
        }

        // Raises the moved tearoff to the top of the tearoff display order.
        this.DisplaySettings.DisplayOnTop(new DisplayPrecedenceManager.DisplayPrecedenceSpec(
            DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons,
            mMovingTearoff.Id));
    }

    private void CancelDeletingTearoffs()
    {
        // Clears every pending-delete flag so no X remains, then leaves deletion mode and restores
        // the scope cursor.
        mButtons.Values.ToList().ForEach(b => b.IsPendingDelete = false);
        mDisplayContext.DeletingTearoffs = false;

        EventBus.Publish(this, new EramCursorChangeRequested(CursorType.Scope), EventScope);
    }

    /// <summary>
    /// Reapplies the move clip, for instance after something else changed the cursor clip. It has
    /// no effect when no move is in progress.
    /// </summary>
    public void RestoreMouseCapture()
    {
        if (this.IsMouseClipped)
        {
            GCursor.Clip = mCurrentMouseClip;
        }
    }

    /// <summary>
    /// In the StartInput pass, every button and child sees the move, and false is returned so other
    /// sinks see it too. During a move at precedence 0, the method only requests a redraw so the
    /// frame tracks the cursor, and it claims the event.
    /// </summary>
    public virtual bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        mMouseLoc = e.Location;

        if (precedence is PickPrecedenceManager.PickPrecedence.StartInput)
        {
            foreach (var button in mButtons.Values)
            {
                button.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput);
                button
                    .GetChildren()
                    .ToList()
                    .ForEach(b =>
                    {
                        b.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput);
                    });
            }

            return false;
        }
        else if (IsMoving && precedence == 0)
        {
            EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
            return true;
        }

        // we generally want to process these also in secondary passes so users can leave their mouse hovering and the menu will open
        if (precedence == PickPrecedenceManager.PickPrecedence.ToolbarControlButton)
        {
            // Only ToolbarControlMenu buttons are tried at this precedence. Any stops at the first
            // button that handles the event.
            return mButtons.Values.Any(b => b.Type == ButtonType.ToolbarControlMenu && b.HandleMouseMove(e, precedence));
        }
        else if (precedence == PickPrecedenceManager.PickPrecedence.ToolbarControlMenuButtons)
        {
            return mButtons.Values
                .Any(b => b.Type == ButtonType.ToolbarControlMenu && b.GetChildren().Any(c => c.HandleMouseMove(e, precedence)));
        }
        else if (precedence == PickPrecedenceManager.PickPrecedence.TearOffButtons)
        {
            // Do secondary buttons first - they might be overlapping the primary button.
            // If we click on a secondary button, allow it to be moved to the top.
            if (id != null && mButtons.TryGetValue(id, out var button) && button.GetChildren().Any(b => b.HandleMouseMove(e, precedence)))
            {
                return true;
            }

            // Primary buttons are then tried in the order of the semi-transparent group's
            // tearoff-button entries that carry an id. Ids missing from the cache are skipped.
            if (this.DisplaySettings.SemiTransparentGroupDisplayPrecedences
                .Where(p => p.Precedence == DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons && p.Id != null)
                .Select(p => p.Id)
                .Any(i => mButtons.TryGetValue(i, out var button) && button.HandleMouseMove(e, precedence)))
            {
                return true;
            }
        }

        return false;
    }

    public virtual bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        // During a move, a mouse-down at precedence 0 ends it. A button other than TBP or TBE
        // plays the error sound, consumes the click and keeps the move going. Otherwise the click
        // position becomes the new top-left, followed by the shared teardown.
        if (IsMoving && precedence == 0)
        {
            if (!e.Button.IsTbpOrTbe())
            {
                mSoundManager.Play(SoundEvent.Error);
                return true;
            }

            ConfirmMove(e.Location);
            CancelMove();
            return true;
        }
        else if (precedence == PickPrecedenceManager.PickPrecedence.ToolbarControlButton)
        {
            return mButtons.Values.Any(b => b.Type == ButtonType.ToolbarControlMenu && b.HandleMouseDown(e, precedence));
        }
        else if (precedence == PickPrecedenceManager.PickPrecedence.ToolbarControlMenuButtons)
        {
            return mButtons.Values
                .Any(b => b.Type == ButtonType.ToolbarControlMenu && b.GetChildren().Any(c => c.HandleMouseDown(e, precedence)));
        }
        else if (precedence == PickPrecedenceManager.PickPrecedence.AltitudeLimitsMenu)
        {
            // Altitude limits menu buttons have their own precedence. Only those buttons are
            // offered the click.
            return mButtons.Values
                .Where(b => b.Type == ButtonType.AltitudeLimitsMenu)
                .Any(b => b.HandleMouseDown(e, precedence));
        }
        else if (precedence == PickPrecedenceManager.PickPrecedence.TearOffButtons)
        {
            // Do secondary buttons first - they might be overlapping the primary button.
            // If we click on a secondary button, allow it to be moved to the top.
            if (id != null && mButtons.TryGetValue(id, out var button) && button.GetChildren().Any(b => b.HandleMouseDown(e, precedence)))
            {
                return true;
            }

            if (this.DisplaySettings.SemiTransparentGroupDisplayPrecedences
                .Where(p => p.Precedence == DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons && p.Id != null)
                .Select(p => p.Id)
                .Any(i => mButtons.TryGetValue(i, out var button) && button.HandleMouseDown(e, precedence)))
            {
                return true;
            }
        }

        return false;
    }

    public bool HandleMouseUp(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        // Mouse-up goes to every button and child in the StartInput pass only. The method always
        // returns false, so it never consumes the event.
        if (precedence is PickPrecedenceManager.PickPrecedence.StartInput)
        {
            foreach (var button in mButtons.Values)
            {
                button.HandleMouseUp(e);
                button
                    .GetChildren()
                    .ToList()
                    .ForEach(b => b.HandleMouseUp(e));
            }
        }

        return false;
    }

    public virtual bool HandleKeyDown(KeyEventArgs e)
    {
        // Altitude limits menu buttons get the key first. If one handles it, nothing else here
        // runs.
        if (mButtons.Values.Where(b => b.Type == ButtonType.AltitudeLimitsMenu).Any(b => b.HandleKeyDown(e)))
        {
            return true;
        }

        // If deletion mode and a move are both active, Escape cancels deletion mode first and
        // leaves the move running.
        if (e.Key == Key.Escape)
        {
            if (mDisplayContext.DeletingTearoffs)
            {
                CancelDeletingTearoffs();
                return true;
            }

            if (IsMoving)
            {
                CancelMove();
                return true;
            }
        }

        // While moving, all other keys are consumed so they do not reach other sinks.
        return IsMoving;
    }

    public virtual bool HandleKeyPress(TextInputEventArgs e)
    {
        if (mButtons.Values.Where(b => b.Type == ButtonType.AltitudeLimitsMenu).Any(b => b.HandleKeyPress(e)))
        {
            return true;
        }

        // As in HandleKeyDown, text input is swallowed for the whole of a move.
        return IsMoving;
    }

    /// <summary>
    /// Standard dispose pattern. The flag makes repeated calls no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // dispose managed state (managed objects)
            EventBus.Unregister(this);

            // Only buttons that implement IDisposable are disposed.
            mButtons.Values.OfType<IDisposable>().ToList().ForEach(b => b.Dispose());
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
