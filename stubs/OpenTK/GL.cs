// Stands in for OpenTK 4's OpenTK.Graphics.OpenGL.GL: each call is handed on to Silk.NET.OpenGL,
// loaded from the current context by GLLoader.LoadBindings.
using System.Runtime.InteropServices;
using Silk.NET.OpenGL;
using E = Silk.NET.OpenGL.GLEnum;

namespace OpenTK.Graphics.OpenGL;

/// <summary>
/// Stub: GetActiveUniform ignores bufSize. Silk.NET's string overload returns the whole name, so it
/// is never cut to bufSize - 1 characters, as OpenTK 4's glGetActiveUniform call would cut it.
/// length is then the full name's length.
/// </summary>
public static unsafe class GL
{
    internal static Silk.NET.OpenGL.GL sApi;

    private static Silk.NET.OpenGL.GL Api => sApi ?? throw new InvalidOperationException("GL bindings are not loaded");

    public static void GetInteger(GetPName pname, out int data) => Api.GetInteger((E)pname, out data);

    public static int GetInteger(GetPName pname)
    {
        GetInteger(pname, out var data);
        return data;
    }

    public static void Enable(EnableCap cap) => Api.Enable((E)cap);

    public static void Disable(EnableCap cap) => Api.Disable((E)cap);

    public static void DepthFunc(DepthFunction func) => Api.DepthFunc((E)func);

    public static void DepthMask(bool flag) => Api.DepthMask(flag);

    public static void BlendFunc(BlendingFactor sfactor, BlendingFactor dfactor) => Api.BlendFunc((E)sfactor, (E)dfactor);

    public static void ClearColor(float red, float green, float blue, float alpha) => Api.ClearColor(red, green, blue, alpha);

    public static void Clear(ClearBufferMask mask) => Api.Clear((uint)mask);

    public static void ColorMask(bool red, bool green, bool blue, bool alpha) => Api.ColorMask(red, green, blue, alpha);

    public static void Viewport(int x, int y, int width, int height) => Api.Viewport(x, y, (uint)width, (uint)height);

    public static void LineWidth(float width) => Api.LineWidth(width);

    public static void PixelStore(PixelStoreParameter pname, int param) => Api.PixelStore((E)pname, param);

    public static void StencilFunc(StencilFunction func, int @ref, int mask) => Api.StencilFunc((E)func, @ref, (uint)mask);

    public static void StencilOp(StencilOp fail, StencilOp zfail, StencilOp zpass) => Api.StencilOp((E)fail, (E)zfail, (E)zpass);

    public static void StencilMask(int mask) => Api.StencilMask((uint)mask);

    public static int GenFramebuffer() => (int)Api.GenFramebuffer();

    public static void BindFramebuffer(FramebufferTarget target, int framebuffer) => Api.BindFramebuffer((E)target, (uint)framebuffer);

    public static void DeleteFramebuffer(int framebuffer) => Api.DeleteFramebuffer((uint)framebuffer);

    public static void FramebufferTexture2D(FramebufferTarget target, FramebufferAttachment attachment, TextureTarget textarget, int texture, int level)
        => Api.FramebufferTexture2D((E)target, (E)attachment, (E)textarget, (uint)texture, level);

    public static FramebufferErrorCode CheckFramebufferStatus(FramebufferTarget target) => (FramebufferErrorCode)Api.CheckFramebufferStatus((E)target);

    public static void BlitFramebuffer(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, ClearBufferMask mask, BlitFramebufferFilter filter)
        => Api.BlitFramebuffer(srcX0, srcY0, srcX1, srcY1, dstX0, dstY0, dstX1, dstY1, (uint)mask, (E)filter);

    public static int GenTexture() => (int)Api.GenTexture();

    public static void BindTexture(TextureTarget target, int texture) => Api.BindTexture((E)target, (uint)texture);

    public static void DeleteTexture(int texture) => Api.DeleteTexture((uint)texture);

    public static void ActiveTexture(TextureUnit texture) => Api.ActiveTexture((E)texture);

    public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) => Api.TexParameter((E)target, (E)pname, param);

    public static void TexImage2D<T>(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels)
        where T : struct
    {
        var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        try
        {
            Api.TexImage2D((E)target, level, (int)internalformat, (uint)width, (uint)height, border, (E)format, (E)type, (void*)handle.AddrOfPinnedObject());
        }
        finally
        {
            handle.Free();
        }
    }

    public static void TexImage2DMultisample(TextureTargetMultisample target, int samples, PixelInternalFormat internalformat, int width, int height, bool fixedsamplelocations)
        => Api.TexImage2DMultisample((E)target, (uint)samples, (E)internalformat, (uint)width, (uint)height, fixedsamplelocations);

    public static int GenBuffer() => (int)Api.GenBuffer();

    public static void BindBuffer(BufferTarget target, int buffer) => Api.BindBuffer((E)target, (uint)buffer);

    public static void DeleteBuffer(int buffer) => Api.DeleteBuffer((uint)buffer);

    public static void BufferData(BufferTarget target, int size, IntPtr data, BufferUsageHint usage)
        => Api.BufferData((E)target, (nuint)size, (void*)data, (E)usage);

    public static void BufferSubData<T>(BufferTarget target, IntPtr offset, int size, T[] data)
        where T : struct
    {
        var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
        try
        {
            Api.BufferSubData((E)target, offset, (nuint)size, (void*)handle.AddrOfPinnedObject());
        }
        finally
        {
            handle.Free();
        }
    }

    public static int GenVertexArray() => (int)Api.GenVertexArray();

    public static void BindVertexArray(int array) => Api.BindVertexArray((uint)array);

    public static void DeleteVertexArray(int array) => Api.DeleteVertexArray((uint)array);

    public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset)
        => Api.VertexAttribPointer((uint)index, size, (E)type, normalized, (uint)stride, (void*)offset);

    public static void EnableVertexAttribArray(int index) => Api.EnableVertexAttribArray((uint)index);

    public static void DrawArrays(PrimitiveType mode, int first, int count) => Api.DrawArrays((E)mode, first, (uint)count);

    public static void DrawElements(PrimitiveType mode, int count, DrawElementsType type, int offset)
        => Api.DrawElements((E)mode, (uint)count, (E)type, (void*)offset);

    public static int CreateShader(ShaderType type) => (int)Api.CreateShader((E)type);

    public static void ShaderSource(int shader, string source) => Api.ShaderSource((uint)shader, source);

    public static void CompileShader(int shader) => Api.CompileShader((uint)shader);

    public static string GetShaderInfoLog(int shader) => Api.GetShaderInfoLog((uint)shader);

    public static void DeleteShader(int shader) => Api.DeleteShader((uint)shader);

    public static int CreateProgram() => (int)Api.CreateProgram();

    public static void AttachShader(int program, int shader) => Api.AttachShader((uint)program, (uint)shader);

    public static void DetachShader(int program, int shader) => Api.DetachShader((uint)program, (uint)shader);

    public static void LinkProgram(int program) => Api.LinkProgram((uint)program);

    public static void UseProgram(int program) => Api.UseProgram((uint)program);

    public static void DeleteProgram(int program) => Api.DeleteProgram((uint)program);

    public static string GetProgramInfoLog(int program) => Api.GetProgramInfoLog((uint)program);

    public static void GetProgram(int program, GetProgramParameterName pname, out int @params) => Api.GetProgram((uint)program, (E)pname, out @params);

    public static void GetActiveUniform(int program, int uniformIndex, int bufSize, out int length, out int size, out ActiveUniformType type, out string name)
    {
        // bufSize is not passed on, so a long uniform name comes back whole here, unlike OpenTK.
        name = Api.GetActiveUniform((uint)program, (uint)uniformIndex, out size, out UniformType uniformType);
        length = name.Length;
        type = (ActiveUniformType)uniformType;
    }

    public static int GetUniformLocation(int program, string name) => Api.GetUniformLocation((uint)program, name);

    public static void Uniform1(int location, int v0) => Api.Uniform1(location, v0);

    public static void Uniform1(int location, uint v0) => Api.Uniform1(location, v0);

    public static void Uniform1(int location, float v0) => Api.Uniform1(location, v0);

    public static void Uniform2(int location, float v0, float v1) => Api.Uniform2(location, v0, v1);

    public static void Uniform4(int location, float v0, float v1, float v2, float v3) => Api.Uniform4(location, v0, v1, v2, v3);

    public static void UniformMatrix4(int location, int count, bool transpose, float[] value)
    {
        fixed (float* p = value)
        {
            Api.UniformMatrix4(location, (uint)count, transpose, p);
        }
    }
}
