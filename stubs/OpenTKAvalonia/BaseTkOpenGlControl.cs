// Stands in for OpenTKAvalonia's BaseTkOpenGlControl: an Avalonia OpenGlControlBase that loads the OpenTK
// GL bindings from Avalonia's context and calls the OpenTK-style init, render and teardown overrides.
using Avalonia;
using Avalonia.Controls;
using Avalonia.OpenGL;
using Avalonia.OpenGL.Controls;
using Avalonia.Rendering;
using Avalonia.Threading;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace OpenTKAvalonia;

public class BaseTkOpenGlControl : OpenGlControlBase, ICustomHitTest
{
    /// <summary>
    /// The GL surface draws nothing Avalonia can hit-test, so the whole control takes the pointer.
    /// </summary>
    public bool HitTest(Point point) => new Rect(Bounds.Size).Contains(point);

    /// <summary>
    /// Called once the GL context exists and the bindings are loaded.
    /// </summary>
    protected virtual void OpenTkInit()
    {
    }

    /// <summary>
    /// Called for each frame, with the control's framebuffer bound and the viewport covering it.
    /// </summary>
    protected virtual void OpenTkRender()
    {
    }

    /// <summary>
    /// Called before the GL context goes away.
    /// </summary>
    protected virtual void OpenTkTeardown()
    {
    }

    /// <summary>
    /// Asks for a new frame; callable from any thread.
    /// </summary>
    public void Redraw()
    {
        if (Dispatcher.UIThread.CheckAccess())
            RequestNextFrameRendering();
        else
            Dispatcher.UIThread.Post(RequestNextFrameRendering);
    }

    protected sealed override void OnOpenGlInit(GlInterface gl)
    {
        GLLoader.LoadBindings(new AvaloniaBindingsContext(gl));
        OpenTkInit();
    }

    protected sealed override void OnOpenGlRender(GlInterface gl, int fb)
    {
        var scaling = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0;
        GL.Viewport(0, 0, (int)(Bounds.Width * scaling), (int)(Bounds.Height * scaling));
        OpenTkRender();
    }

    protected sealed override void OnOpenGlDeinit(GlInterface gl)
    {
        OpenTkTeardown();
    }

    private sealed class AvaloniaBindingsContext(GlInterface gl) : IBindingsContext
    {
        public IntPtr GetProcAddress(string procName) => gl.GetProcAddress(procName);
    }
}
