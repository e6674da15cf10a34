/*
 * Handles mouse and keyboard input on a window's background: left-click activation, middle-click
 * move or resize, right-drag panning, zoom keys and copying coordinates to the clipboard. A right
 * press records the cursor point in mRightClickLoc, and the first mouse move away from it starts a
 * pan. While panning, input capture is begun and the cursor is hidden. A right release or a
 * DisplayDeactivated event ends the pan in the same order of steps. Any other release publishes a
 * DisplayClicked event.
 */
using System;
using System.Drawing;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.IInputManager;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
///     A window element that manages the panning state of a window.
/// </summary>
public class WindowElementCanvas : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// Supplies the pending command, slew handling and mouse release used by the handlers below.
    /// </summary>
    private readonly IInputManager mInputManager;

    /// <summary>
    ///     The starting center coordinates before panning.
    /// </summary>
    private GeoPoint mPanStartCoords = GeoPoint.Zero;

    /// <summary>
    /// True from the first qualifying right-drag move until a right release or display
    /// deactivation.
    /// </summary>
    private bool mPanning;
    /// <summary>
    /// Cursor position at the right press; non-null means a pan may start, and it is cleared on
    /// every right release and on deactivation.
    /// </summary>
    private Point? mRightClickLoc;

    public WindowElementCanvas(AsdexDisplayContext displayContext, AsdexWindow window, IInputManager inputManager, IAsdexWindowManager windowManager)
        : base(displayContext, window, windowManager)
    {
        InputPriority = 10;
        CursorPriority = 10;
        mDisplayContext = displayContext;
        mInputManager = inputManager;
        // Registration lets HandleEvent(DisplayDeactivated) receive events for this display's
        // scope; Dispose unregisters.
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public int InputPriority { get; }

    public int CursorPriority { get; }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // Each handler first syncs the tracked cursor position with the event location, converted
        // to screen coordinates.
        GCursor.PvtPosition = Engine.PointToScreen(e.Location);

        switch (e.Button)
        {
            case MouseButton.Left:
                // The window is offered to slew handling first, and it becomes active only if no
                // command is pending afterward.
                mInputManager.HandleWindowSlew(mWindow);
                if (mInputManager.Command.Type == AsdexCommandType.None)
                {
                    mWindowManager.SetActiveWindow(mWindow.Id);
                }

                break;
            case MouseButton.Middle:
                // The main window cannot be moved or resized by middle click.
                if (!mWindow.IsMainWindow)
                {
                    if (mInputManager.Command.Type == AsdexCommandType.None)
                    {
                        mWindowManager.SetActiveWindow(mWindow.Id);

                        // An exact equality check, so only Shift alone selects resize; any other
                        // combination of modifiers repositions.
                        if (e.KeyModifiers == KeyModifiers.Shift)
                        {
                            mInputManager.SetCommand(AsdexCommandType.ResizeWindow, null, null, true);
                        }
                        else
                        {
                            mInputManager.SetCommand(AsdexCommandType.WindowReposition, null, null, true);
                        }
                    }
                }

                break;
            case MouseButton.Right:
                // HasFlag accepts extra modifiers beyond the three; the text has five decimals,
                // e.g. "40.12345, -73.98765", and the press does not record a pan start.
                if (e.KeyModifiers.HasFlag(KeyModifiers.Shift)
                    && e.KeyModifiers.HasFlag(KeyModifiers.Alt)
                    && e.KeyModifiers.HasFlag(KeyModifiers.Control))
                {
                    GeoPoint clickLoc = Engine.PointToGeoPoint(e.Location);
                    Clipboard.Get()?.SetTextAsync($"{clickLoc.Lat:F5}, {clickLoc.Lon:F5}");
                }
                else if (!mPanning)
                {
                    mRightClickLoc = GCursor.Position;
                }

                break;
        }

        // Every press is consumed, whatever the button.
        return true;
    }

    public bool HandleMouseUp(CRCMouseEventArgs e)
    {
        GCursor.PvtPosition = Engine.PointToScreen(e.Location);
        if (e.Button == MouseButton.Right)
        {
            // reset cursor pos if needed, only on right button up
            if (mPanning)
            {
                if (mRightClickLoc != null)
                {
                    GCursor.Position = mRightClickLoc.Value;
                }
            }

            mRightClickLoc = null;
        }

        // Only a right release during a pan ends it; every other release is reported as a click
        // with both its geographic and display location.
        if (mPanning && e.Button == MouseButton.Right)
        {
            mPanning = false;
            EventBus.Publish(this, EndInputCapture.Instance, mDisplayContext.EventScope);
            mInputManager.ReleaseMouse();
            GCursor.Show();
        }
        else
        {
            // send a clicked event
            Point displayPos = mWindowManager.ScreenToDisplay(GCursor.Position);
            EventBus.Publish(
                this,
                new DisplayClicked(new DisplayLocation(Engine.PointToGeoPoint(e.Location), displayPos), e.Button),
                mDisplayContext.EventScope);
        }

        return true;
    }

    public void HandleEvent(DisplayDeactivated a)
    {
        // Ends a pan like a right release does, but leaves the cursor where it is instead of
        // restoring it.
        mRightClickLoc = null;
        if (mPanning)
        {
            mPanning = false;
            EventBus.Publish(this, EndInputCapture.Instance, mDisplayContext.EventScope);
            mInputManager.ReleaseMouse();
            GCursor.Show();
        }
    }

    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
    {
        GCursor.PvtPosition = Engine.PointToScreen(e.Location);
        // Nothing happens unless the right button was pressed here, the cursor has moved from that
        // point and mouse pan/zoom is enabled.
        if (mRightClickLoc == null || GCursor.Position == mRightClickLoc || DisplaySettings.DisableMousePanZoom)
        {
            return true;
        }

        if (!mPanning)
        {
            mPanning = true;
            // The window center captured here is the fixed reference for every later move of this
            // drag.
            mPanStartCoords = WindowSettings.Center;
            EventBus.Publish(this, new BeginInputCapture(this), mDisplayContext.EventScope);
            GCursor.Hide();
            Engine.PointToClient(mRightClickLoc.Value);
        }

        // New center is the start center's point minus the cursor delta: start at (500,400),
        // cursor moved from (100,100) to (130,90), delta (30,-10), new center (470,410).
        if (mPanning && mPanStartCoords != GeoPoint.Zero)
        {
            Point pos = GCursor.Position;
            Point start = Engine.GeoPointToPoint(mPanStartCoords);
            int diffX = pos.X - mRightClickLoc!.Value.X;
            int diffY = pos.Y - mRightClickLoc!.Value.Y;
            var offset = new Point(start.X - diffX, start.Y - diffY);
            Engine.SetCenter(WindowSettings, offset);
            return true;
        }

        return mPanning;
    }

    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        // The scope cursor is requested only when it is not already current.
        if (mWindowManager.CurrentCursorType != CursorType.Scope)
        {
            EventBus.Publish(
                this,
                new AsdexCursorChangeRequested(CursorType.Scope),
                DisplaySettings.EventScope);
        }

        return true;
    }

    public bool HandleKeyDown(KeyEventArgs e)
    {
        // Shift+PageUp zooms one step of +4 and Shift+PageDown one step of -4; all other keys go
        // unhandled.
        if (e.Key == Key.PageUp && e.KeyModifiers.HasFlag(KeyModifiers.Shift))
        {
            Engine.IncrementalZoom(WindowSettings, 4);
            return true;
        }

        if (e.Key == Key.PageDown && e.KeyModifiers.HasFlag(KeyModifiers.Shift))
        {
            Engine.IncrementalZoom(WindowSettings, -4);
            return true;
        }

        return false;
    }

    protected override void Dispose(bool disposing)
    {
        // Guards against a second dispose; the event bus is unregistered only when disposing
        // managed state.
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
