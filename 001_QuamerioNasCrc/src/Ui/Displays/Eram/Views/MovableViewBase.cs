using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;
using GCursor = Quamerio.Nas.Crc.Ui.GCursor;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// A located view that can be dragged to a new place while it holds input capture and confines the
/// mouse.
/// </summary>
public abstract class MovableViewBase : LocatedViewBase, IEramInputSink, IClipsMouse
{
    private const int FRAME_THICKNESS = 1;

    private readonly ISoundManager mSoundManager;
    private readonly Style mMoveFrameStyle;

    private Rectangle mPreviousMouseClip;
    private Rectangle mCurrentMouseClip;
    protected Point mMousePos;
    protected bool mIsMoving;

    protected abstract PickPrecedenceManager.PickPrecedence PickPrecedence { get; }

    protected MovableViewBase(Style moveFrameStyle, EramDisplayContext displayContext, ISoundManager soundManager, IStyleManager styleManager, Node rootNode)
        : base(displayContext, styleManager, rootNode)
    {
        mSoundManager = soundManager;
        mMoveFrameStyle = moveFrameStyle;
    }

    protected virtual Size MoveFrameSize => mRoot.TotalSize;

    public bool IsMouseClipped { get; private set; }

    public virtual bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        mMousePos = e.Location;

        if (!IsVisible)
            return false;

        // StartInput belongs to another handler, so it is never taken here.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
            return false;

        // stop the mouse at the edge of the display if we're in moving mode
        if (mIsMoving && precedence == PickPrecedenceManager.PickPrecedence.CapturedInput)
        {
            // While moving, motion outside the pick range is consumed and only triggers a redraw
            // so the move frame follows the mouse.
            EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
            return true;
        }

        // otherwise, if we are in the pick range, handle it
        return precedence == PickPrecedence && mViewBoundingBox.Contains(e.Location);
    }

    public virtual bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!IsVisible)
            return false;

        // if we are in moving mode, and have received a mouse down in move range, set the location
        if (mIsMoving && precedence == PickPrecedenceManager.PickPrecedence.CapturedInput)
        {
            // if not the main or inner click
            if (!e.Button.IsTbpOrTbe())
            {
                // Only the main and inner buttons can place the view; other buttons play an error
                // and stay in moving mode.
                mSoundManager.Play(SoundEvent.Error);
                return true;
            }

            SetLocation(e.Location);
            DisplaySettings.DisplayOnTop(DisplayPrecedence);
            CancelMove();
            return true;
        }

        // otherwise, if we are in the pick range, handle it
        return precedence == PickPrecedence && mViewBoundingBox.Contains(e.Location);
    }

    /// <summary>
    /// All keys are swallowed during a move; only Escape on key up cancels it.
    /// </summary>
    public virtual bool HandleKeyDown(KeyEventArgs e) => mIsMoving;

    public virtual bool HandleKeyPress(TextInputEventArgs e) => mIsMoving;

    public virtual bool HandleKeyUp(KeyEventArgs e)
    {
        if (mIsMoving)
        {
            if (e.Key == Key.Escape)
            {
                CancelMove();
            }
            else
            {
                mSoundManager.Play(SoundEvent.Error);
            }

            return true;
        }

        return false;
    }

    protected void StartMove()
    {
        mIsMoving = true;
        EventBus.Publish(this, new BeginEramInputCapture(this), EventScope);

        // record the current mouse clip, and set the clip to our acceptable range
        var screenBounds = Engine.RectangleToScreen(new(new(0, 0), mDisplayContext.Size));
        // The clip is shrunk by the view size so the top-left point can never move the view past
        // the right or bottom edge.
        mCurrentMouseClip = new(screenBounds.Location.X, screenBounds.Location.Y, screenBounds.Width - mViewBoundingBox.Width, screenBounds.Height - mViewBoundingBox.Height);
        // The previous clip is saved so that CancelMove can restore it.
        mPreviousMouseClip = GCursor.Clip;
        GCursor.Clip = mCurrentMouseClip;
        IsMouseClipped = true;

        // move the mouse to our current location
        // (this will snap the rectangle towards the mouse at the clip bounds)
        GCursor.Position = Engine.PointToScreen(mViewBoundingBox.Location);
    }

    private void CancelMove()
    {
        GCursor.Clip = mPreviousMouseClip;
        IsMouseClipped = false;
        mIsMoving = false;
        EventBus.Publish(this, EndInputCapture.Instance, EventScope);
    }

    /// <summary>
    /// Reapplies the move clip if the platform reset it, for example after a window change.
    /// </summary>
    public void RestoreMouseCapture()
    {
        if (IsMouseClipped)
        {
            GCursor.Clip = mCurrentMouseClip;
        }
    }

    public override void Render()
    {
        base.Render();

        // if we are in moving mode, render the frame at the bounds
        if (mIsMoving)
        {
            // The frame is drawn at the mouse position, which stands for the top-left point where
            // the view will go.
            Engine.RenderQuad(new Rectangle(mMousePos, MoveFrameSize), DisplayPrecedenceManager.DisplayPrecedence.ViewMoveFrame.GetZIndex(DisplaySettings), default(Color), mMoveFrameStyle.ForegroundColor, FRAME_THICKNESS);
        }
    }
}
