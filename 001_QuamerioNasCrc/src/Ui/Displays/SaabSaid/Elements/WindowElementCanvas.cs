/*
 * Turns mouse, wheel and key input over one SAID window's canvas into window activation, move and
 * resize commands, map panning, zoom, rotation and click events. A right press records the cursor
 * position, and the first later move away from it starts a pan: the mouse is captured, the cursor
 * hidden and input capture announced on the event bus. A right release or a DisplayDeactivated
 * event ends the pan and undoes all three. Any other mouse release is published as a
 * DisplayClicked event carrying both geographic and display coordinates.
 */
using System;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

/// <summary>
/// A display element representing the SAID canvas.
/// </summary>
public class WindowElementCanvas : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
  private readonly IInputManager mInputManager;
  private bool mPanning;
  private Point? mRightClickLoc;
  private Point mPanOffset;
  /// <summary>
  /// GeoPoint.Zero means no pan start is recorded; the pan branch of HandleMouseMove does nothing
  /// while it holds.
  /// </summary>
  private GeoPoint mPanStartCoords = GeoPoint.Zero;

  /// <inheritdoc />
  public int InputPriority { get; }

  /// <inheritdoc />
  public int CursorPriority { get; }

  /// <summary>
  /// Creates a new instance of the <see cref="WindowElementCanvas"/> class.
  /// </summary>
  /// <param name="displayContext"></param>
  /// <param name="window"></param>
  /// <param name="inputManager"></param>
  /// <param name="windowManager"></param>
  public WindowElementCanvas(
    SaabSaidDisplayContext displayContext,
    Windows.SaabSaidWindow window,
    IInputManager inputManager,
    ISaabSaidWindowManager windowManager)
    : base(displayContext, window, windowManager)
  {
    InputPriority = 10;
    CursorPriority = 10;
    mDisplayContext = displayContext;
    mInputManager = inputManager;
    // Registration lets the bus deliver DisplayDeactivated to HandleEvent; Dispose unregisters.
    EventBus.Register(this, mDisplayContext.EventScope);
  }

  /// <inheritdoc />
  public new bool HandleMouseDown(CRCMouseEventArgs e)
  {
    switch (e.Button)
    {
      case Avalonia.Input.MouseButton.Left:
        mInputManager.HandleWindowSlew(mWindow);
        // The window becomes active only when no command is pending, so a left click that feeds a
        // command does not also switch windows.
        if (mInputManager.Command.Type == SaabSaidCommandType.None)
          mWindowManager.SetActiveWindow(mWindow.Id);
        break;
      case Avalonia.Input.MouseButton.Middle:
        // The main window is never moved or resized this way; Shift alone (exact match) picks
        // resize, any other modifier set picks reposition.
        if (!mWindow.IsMainWindow && mInputManager.Command.Type == SaabSaidCommandType.None)
        {
          mWindowManager.SetActiveWindow(mWindow.Id);
          if (e.KeyModifiers == Avalonia.Input.KeyModifiers.Shift)
            mInputManager.SetCommand(SaabSaidCommandType.ResizeWindow, fromAccelerator: true);
          else
            mInputManager.SetCommand(SaabSaidCommandType.WindowReposition, fromAccelerator: true);
        }
        break;
      case Avalonia.Input.MouseButton.Right:
        // Ctrl+Alt+Shift right press copies the point under the cursor as "lat, lon" with five
        // decimals and does not arm a pan; a null clipboard is skipped.
        if (e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Control) && e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Alt) && e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
        {
          var pt = Engine.PointToGeoPoint(e.Location);
          Clipboard.Get()?.SetTextAsync($"{pt.Lat:F5}, {pt.Lon:F5}");
        }
        else if (!mPanning)
        {
          // Only arms a pan; panning starts on the first move to a different screen position.
          mRightClickLoc = GCursor.Position;
        }
        break;
    }

    return true;
  }

  /// <inheritdoc />
  public new bool HandleMouseUp(CRCMouseEventArgs e)
  {
    // Any right release disarms, whether or not a pan started.
    if (e.Button == Avalonia.Input.MouseButton.Right)
      mRightClickLoc = null;
    if (mPanning && e.Button == Avalonia.Input.MouseButton.Right)
    {
      mPanning = false;
      EventBus.Publish(this, EndInputCapture.Instance, mDisplayContext.EventScope);
      mInputManager.ReleaseMouse();
      GCursor.Show();
    }
    else
    {
      // A right release that did not end a pan falls through here, so a plain right click still
      // yields a DisplayClicked.
      var displayLocation = mWindowManager.ScreenToDisplay(GCursor.Position);
      EventBus.Publish(this, new DisplayClicked(new DisplayLocation(Engine.PointToGeoPoint(e.Location), displayLocation), e.Button), mDisplayContext.EventScope);
    }

    return true;
  }

  /// <inheritdoc />
  public void HandleEvent(DisplayDeactivated e)
  {
    // Same teardown as a right release, so deactivation never leaves the mouse captured or the
    // cursor hidden.
    mRightClickLoc = null;
    if (mPanning)
    {
      mPanning = false;
      EventBus.Publish(this, EndInputCapture.Instance, mDisplayContext.EventScope);
      mInputManager.ReleaseMouse();
      GCursor.Show();
    }
  }

  /// <inheritdoc />
  bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
  {
    // Mouse is not being dragged
    if (mRightClickLoc is null || GCursor.Position == mRightClickLoc || DisplaySettings.DisableMousePanZoom)
      return true;

    // First drag move: the pan offset restarts from zero and the window's current center becomes
    // the pan anchor.
    if (!mPanning)
    {
      mPanning = true;
      mPanOffset = default;
      mPanStartCoords = WindowSettings.Center;
      EventBus.Publish(this, new BeginInputCapture(this), mDisplayContext.EventScope);
      GCursor.Hide();

      var cursorPosition = mWindowManager.MainWindow.Engine.PointToClient(mRightClickLoc.Value);
      // Confines the mouse to a 100x100 box centered on the press point, in main-window client
      // coordinates.
      mInputManager.CaptureMouse(new(cursorPosition.X - 50, cursorPosition.Y - 50, 100, 100));
    }

    if (mPanStartCoords == GeoPoint.Zero)
      return true;

    // Pan the window
    var cp = GCursor.Position;
    // Warping the cursor back makes each move a delta from the press point; mPanOffset sums them,
    // e.g. moves of (+10,-3) then (+5,0) give (15,-3).
    GCursor.Position = mRightClickLoc.Value;

    var startScreenCoords = Engine.GeoPointToPoint(mPanStartCoords);
    mPanOffset.Offset(cp.X - mRightClickLoc.Value.X, cp.Y - mRightClickLoc.Value.Y);
    // The new center is the anchor's current screen position minus the summed offset, so the map
    // follows the cursor.
    var newCenter = new Point(startScreenCoords.X - mPanOffset.X, startScreenCoords.Y - mPanOffset.Y);
    Engine.SetCenter(WindowSettings, newCenter);
    return true;
  }

  /// <inheritdoc />
  bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
  {
    // The request is published only when the cursor type differs from Scope.
    if (mWindowManager.CurrentCursorType != CursorType.Scope)
      EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Scope), DisplaySettings.EventScope);

    return true;
  }

  /// <inheritdoc />
  public new bool HandleMouseWheel(CRCMouseWheelEventArgs e)
  {
    bool up = e.Delta.Y > 0;
    double factor = e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Control) ? 16 : 4;
    // Wheel up gives a negative factor: -4, or -16 with Ctrl; wheel down gives +4 or +16; zero
    // delta gives 0.
    factor *= -Math.Sign(e.Delta.Y);

    // Shift rotates even when DisableMousePanZoom is set; Alt zooms about the cursor, otherwise
    // the zoom is incremental.
    if (e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
      Engine.Rotate(WindowSettings, up);
    else if (e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Alt) && !DisplaySettings.DisableMousePanZoom)
      Engine.ZoomToPoint(WindowSettings, factor, e.Location);
    else if (!DisplaySettings.DisableMousePanZoom)
      Engine.IncrementalZoom(WindowSettings, factor);
    return true;
  }

  /// <inheritdoc />
  public new bool HandleKeyDown(Avalonia.Input.KeyEventArgs e)
  {
    // Shift+PageUp zooms by +4 and Shift+PageDown by -4; any other key returns false as unhandled.
    if (e.Key == Avalonia.Input.Key.PageUp && e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
    {
      Engine.IncrementalZoom(WindowSettings, 4);
      return true;
    }
    if (e.Key == Avalonia.Input.Key.PageDown && e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Shift))
    {
      Engine.IncrementalZoom(WindowSettings, -4);
      return true;
    }
    return false;
  }

  protected override void Dispose(bool disposing)
  {
    // Repeat calls return early.
    if (mIsDisposed)
      return;

    if (disposing)
    {
      EventBus.Unregister(this);
    }

    base.Dispose(disposing);
  }
}
