// Stands in for OpenTK 4's OpenTK.Graphics.GLLoader: loads the GL entry points of the current context.
using OpenTK.Graphics.OpenGL;

namespace OpenTK.Graphics;

public static class GLLoader
{
    public static void LoadBindings(IBindingsContext context)
    {
        GL.sApi = Silk.NET.OpenGL.GL.GetApi(context.GetProcAddress);
    }
}
