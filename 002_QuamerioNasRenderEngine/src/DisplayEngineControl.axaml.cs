using System;
using System.Drawing;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using OpenTK.Windowing.Common;

namespace Quamerio.Nas.Render.Engine;

public partial class DisplayEngineControl : UserControl, IDisposable
{
  // Occurs when mouse button is pressed over the control
  public event System.Action<PointerEventArgs> OnMouseDown;

  // Occurs when mouse button is released over the control
  public event System.Action<PointerEventArgs> OnMouseUp;

  // Occurs when mouse is moved over the control
  public event System.Action<PointerEventArgs> OnMouseMove;

  // Occurs when mouse leaves control surface
  public event System.Action<EventArgs> OnMouseLeave;

  /// <summary>
  /// Raised after the inner GL control has handled the wheel change.
  /// </summary>
  public event System.Action<PointerWheelEventArgs> OnMouseWheel;

  // Occurs when the OpenGL context is initialized.
  // access to GL commands is only valid within this event!
  public Action InitOpenGL
  {
    // Forwards to the inner GL control, which invokes it from OpenTkInit. It must be assigned
    // before that control initializes, or it is not called.
    get => mGlControl.InitOpenGL;
    set => mGlControl.InitOpenGL = value;
  }

  // Occurs when the key is pressed while the control has focus
  public event System.Action<KeyEventArgs> OnKeyDown;

  // Occurs when the key is pressed while the control has focus
  public event System.Action<TextInputEventArgs> OnKeyPress;

  /// <summary>
  /// Raised on the tunnelling pass, before OnKeyDown, so handlers see the key first.
  /// </summary>
  public event System.Action<KeyEventArgs> OnPreviewKeyDown;

  // Occurs when the key is released while the control has focus
  public event System.Action<KeyEventArgs> OnKeyUp;

  /// <summary>
  /// Forwards to the inner GL control so the cursor applies over the drawn surface.
  /// </summary>
  public Cursor Cursor
  {
    get => mGlControl.Cursor;
    set => mGlControl.Cursor = value;
  }

  public DisplayEngineControl()
  {
    Construct();
  }

  /// <summary>
  /// Hides the base member so hosts can set the bounds, not only read them.
  /// </summary>
  public new Rect Bounds
  {
    get => base.Bounds;
    set => base.Bounds = value;
  }

  /// <summary>
  /// Constructs the control.
  /// </summary>
  private void Construct()
  {
    // The inner control must exist before handlers are attached below.
    InitializeComponent();

    mGlControl.MouseDown += Handle_MouseDown;
    mGlControl.MouseUp += Handle_MouseUp;
    mGlControl.MouseMove += Handle_MouseMove;
    mGlControl.MouseLeave += Handle_MouseLeave;
    mGlControl.MouseWheel += Handle_MouseWheel;
    mGlControl.KeyDown += Handle_KeyDown;
    mGlControl.KeyPress += Handle_KeyPress;
    mGlControl.PreviewKeyDown += Handle_PreviewKeyDown;
    mGlControl.KeyUp += Handle_KeyUp;
  }

  /// <summary>
  /// Binds a new engine to the inner GL control. Only this engine is deconstructed on Dispose.
  /// </summary>
  public DisplayEngine Initialize(IEngineSettings settings, System.Drawing.Size? mainScreenSize = null)
  {
    mEngine = new DisplayEngine(mGlControl, settings, mainScreenSize);
    return mEngine;
  }

  // Called when any mouse button is pressed
  private void Handle_MouseDown(PointerEventArgs e)
  {
    OnMouseDown?.Invoke(e);
  }

  // Called when a any mouse button is released
  private void Handle_MouseUp(PointerEventArgs e)
  {
    OnMouseUp?.Invoke(e);
  }

  // Called when the mouse is moved
  private void Handle_MouseMove(PointerEventArgs e)
  {
    OnMouseMove?.Invoke(e);
  }

  // Called when the mouse leaves
  private void Handle_MouseLeave(EventArgs e)
  {
    OnMouseLeave?.Invoke(e);
  }

  // Called when the wheel is moved
  private void Handle_MouseWheel(PointerWheelEventArgs e)
  {
    OnMouseWheel?.Invoke(e);
  }

  // Called when a key is pressed
  private void Handle_KeyDown(KeyEventArgs e)
  {
    OnKeyDown?.Invoke(e);
  }

  // Called when a key is pressed
  private void Handle_PreviewKeyDown(KeyEventArgs e)
  {
    OnPreviewKeyDown?.Invoke(e);
  }

  private void Handle_KeyPress(TextInputEventArgs e)
  {
    OnKeyPress?.Invoke(e);
  }

  // Called when a key is released
  private void Handle_KeyUp(KeyEventArgs e)
  {
    OnKeyUp?.Invoke(e);
  }

  /// <summary>
  /// Focuses the control.
  /// </summary>
  public void Focus()
  {
    // Invoke blocks until the UI thread has run the focus call, so callers on other threads can
    // rely on it having been attempted.
    try
    {
      Dispatcher.UIThread.Invoke(() => mGlControl.Focus());
    }
    catch (ObjectDisposedException)
    {
      /* ignore */
    }
  }

  /// <summary>
  /// Disposes of managed and unmanaged resources.
  /// </summary>
  /// <param name="disposing"></param>
  protected virtual void Dispose(bool disposing)
  {
    // Repeat calls do nothing, so Dispose may be called more than once.
    if (mIsDisposed)
    {
      return;
    }

    if (disposing)
    {
      // The engine is torn down first, while the GL control it draws into still exists.
      mEngine?.Deconstruct();

      // Detaches the same handlers Construct attached, so the disposed control raises no events.
      mGlControl.MouseDown -= Handle_MouseDown;
      mGlControl.MouseUp -= Handle_MouseUp;
      mGlControl.MouseMove -= Handle_MouseMove;
      mGlControl.MouseLeave -= Handle_MouseLeave;
      mGlControl.MouseWheel -= Handle_MouseWheel;
      mGlControl.PreviewKeyDown -= Handle_PreviewKeyDown;
      mGlControl.KeyDown -= Handle_KeyDown;
      mGlControl.KeyPress -= Handle_KeyPress;
      mGlControl.KeyUp -= Handle_KeyUp;

      mGlControl.Dispose();
    }

    mIsDisposed = true;
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  private bool mIsDisposed;

  private DisplayEngine mEngine;
}
