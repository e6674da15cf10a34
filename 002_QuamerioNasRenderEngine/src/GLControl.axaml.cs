/*
 * Hosts an OpenTK-backed OpenGL surface in Avalonia and turns Avalonia's input overrides into
 * plain events. Each pointer, key and text override calls the base handler first and then raises
 * its event with the same Avalonia arguments. The OpenTK lifecycle is bridged the same way:
 * OpenTkInit runs the InitOpenGL callback after the base setup, each OpenTkRender invokes Paint
 * with a new FrameEventArgs, and Invalidate requests the next render through Redraw. Helpers
 * convert between System.Drawing points or rectangles and Avalonia client and screen coordinates.
 */
using System;
using System.Drawing;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using OpenTK.Windowing.Common;
using OpenTKAvalonia;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Quamerio.Nas.Render.Engine;

// Avalonia implementation of IGLControl based on the OpenTK avalonia control with some copied / adapted
// code from Avalonia.
public partial class GLControl : BaseTkOpenGlControl
{
  // Generic mouse event.
  public event System.Action<PointerEventArgs> MouseDown;

  // Generic mouse event.
  public event System.Action<PointerEventArgs> MouseUp;

  // Generic mouse event.
  public event System.Action<PointerEventArgs> MouseMove;

  // Generic mouse event.
  public event System.Action<PointerEventArgs> MouseLeave;

  // Generic mouse event.
  public event System.Action<PointerWheelEventArgs> MouseWheel;

  public event System.Action<KeyEventArgs> PreviewKeyDown;

  public event System.Action<KeyEventArgs> KeyDown;

  public event System.Action<KeyEventArgs> KeyUp;

  public event System.Action<TextInputEventArgs> KeyPress;

  public Action InitOpenGL { get; set; }

  public Action<object, FrameEventArgs> Paint { get; internal set; }

  /// <summary>
  /// Logical DPI derived from the top level's render scaling, so a scaling of 1.5 gives 144.
  /// </summary>
  internal double DeviceDpi => (TopLevel.GetTopLevel(this).RenderScaling * 96.0);

  public Color BackColor { get; set; }

  public GLControl()
  {
    InitializeComponent();
    // Registered for the tunnel phase, so PreviewKeyDown fires as the key event travels down
    // toward its target, ahead of the OnKeyDown path that raises KeyDown.
    AddHandler(KeyDownEvent, OnPreviewKeyDown, RoutingStrategies.Tunnel);
    // Lets the control take keyboard focus so the key and text overrides below receive input
    // directly.
    Focusable = true;
  }

  protected override void OnPointerMoved(PointerEventArgs e)
  {
    base.OnPointerMoved(e);
    MouseMove?.Invoke(e);
  }

  protected override void OnPointerPressed(PointerPressedEventArgs e)
  {
    base.OnPointerPressed(e);
    MouseDown?.Invoke(e);
  }

  protected override void OnPointerReleased(PointerReleasedEventArgs e)
  {
    base.OnPointerReleased(e);
    MouseUp?.Invoke(e);
  }

  protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
  {
    base.OnPointerWheelChanged(e);
    MouseWheel?.Invoke(e);
  }

  // Mouse exited control.
  protected override void OnPointerExited(PointerEventArgs e)
  {
    base.OnPointerExited(e);
    MouseLeave?.Invoke(e);
  }

  protected void OnPreviewKeyDown(object sender, KeyEventArgs e)
  {
    PreviewKeyDown?.Invoke(e);
  }

  protected override void OnKeyDown(KeyEventArgs e)
  {
    base.OnKeyDown(e);
    KeyDown?.Invoke(e);
  }

  protected override void OnKeyUp(KeyEventArgs e)
  {
    base.OnKeyUp(e);
    KeyUp?.Invoke(e);
  }

  protected override void OnTextInput(TextInputEventArgs e)
  {
    base.OnTextInput(e);
    KeyPress?.Invoke(e);
  }

  /// <summary>
  /// Called when the OpenTk control is first created to initialize any Gl config and load data.
  /// </summary>
  protected override void OpenTkInit()
  {
    base.OpenTkInit();

    InitOpenGL?.Invoke();
  }

  protected override void OpenTkRender()
  {
    base.OpenTkRender();

    Paint?.Invoke(this, new FrameEventArgs());
  }

  /// <summary>
  /// Teardown any GL resources at control shut down.
  /// </summary>
  protected override void OpenTkTeardown()
  {
    base.OpenTkTeardown();
  }

  internal void Invalidate()
  {
    this.Redraw();
  }

  /// <summary>
  /// Bounds are truncated, not rounded, so a width of 800.7 gives 800.
  /// </summary>
  public Size Size => new Size((int)Bounds.Width, (int)Bounds.Height);

  public int Width => Size.Width;

  public int Height => Size.Height;

  internal void MakeCurrent()
  {
    // Nothing
  }

  /// <summary>
  /// Treats pt as a screen pixel position and returns client coordinates truncated to whole units.
  /// </summary>
  internal Point PointToClient(Point pt)
  {
    var tmp = new PixelPoint(pt.X, pt.Y);
    var result = this.PointToClient(tmp);
    return new Point((int)result.X, (int)result.Y);
  }

  internal Point PointToScreen(Point pt)
  {
    var tmp = new Avalonia.Point(pt.X, pt.Y);
    var result = this.PointToScreen(tmp);
    return new Point(result.X, result.Y);
  }

  /// <summary>
  /// Only the location is converted; width and height pass through unchanged.
  /// </summary>
  internal Rectangle RectangleToClient(Rectangle rect)
  {
    var tmp = new PixelPoint(rect.X, rect.Y);
    var result = this.PointToClient(tmp);
    rect.X = (int)result.X;
    rect.Y = (int)result.Y;

    return rect;
  }

  internal Rectangle RectangleToScreen(Rectangle rect)
  {
    var tmp = new Avalonia.Point(rect.X, rect.Y);
    var result = this.PointToScreen(tmp);
    rect.X = result.X;
    rect.Y = result.Y;

    return rect;
  }

  internal void SwapBuffers()
  {
    // Nothing
  }

  public void Dispose()
  {
  }
}
