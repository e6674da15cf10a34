/*
 * Reserves an array buffer for a fixed number of vertices of one layout, sized from
 * VertexInfo.SizeInBytes. SetData uploads a struct array into the start of that storage without
 * reallocating. Before uploading, it checks the element's runtime type against VertexInfo.Type so
 * a mismatched layout is caught. Deconstruct deletes the GL buffer once.
 */
#region Using Directives

using OpenTK.Graphics.OpenGL;

#endregion

namespace Quamerio.Nas.Render.Engine.Models;

internal class VertexBuffer : Deconstructable
{
    private static readonly int MIN_VERTEX_COUNT = 1;

    internal int VertexBufferHandle { get; }

    internal VertexInfo VertexInfo { get; }

    internal int VertexCount { get; }

    internal VertexBuffer(VertexInfo vertexInfo, int vertexCount)
    {
        ArgumentOutOfRangeException.ThrowIfLessThan(vertexCount, MIN_VERTEX_COUNT);
        this.VertexInfo = vertexInfo;
        this.VertexCount = vertexCount;

        this.VertexBufferHandle = GL.GenBuffer();
        GL.BindBuffer(BufferTarget.ArrayBuffer, this.VertexBufferHandle);
        // For example, 1024 vertices of a 16-byte layout reserve 16384 bytes.
        GL.BufferData(
            BufferTarget.ArrayBuffer,
            this.VertexCount * this.VertexInfo.SizeInBytes,
            IntPtr.Zero,
            BufferUsageHint.StaticDraw);

        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    internal void SetData<IVertex>(IVertex[] data) where IVertex : struct
    {
        // This check reads data[0] before the length check, so an empty array throws
        // IndexOutOfRangeException here rather than the ArgumentOutOfRangeException below.
        if (data[0].GetType() != this.VertexInfo.Type)
        {
            throw new ArgumentException("Data type does not match the vertex type of the vertex buffer");
        }

        if (data.Length == 0 || data.Length > this.VertexCount)
        {
            throw new ArgumentOutOfRangeException(nameof(data));
        }

        GL.BindBuffer(BufferTarget.ArrayBuffer, this.VertexBufferHandle);
        // The byte count comes from the layout size rather than the struct's own size, so the
        // struct's field layout must match VertexInfo exactly.
        GL.BufferSubData(
            BufferTarget.ArrayBuffer,
            IntPtr.Zero,
            data.Length * this.VertexInfo.SizeInBytes,
            data);

        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    internal override void Deconstruct()
    {
        if (this.mIsDeconstructed)
        {
            return;
        }

        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        GL.DeleteBuffer(this.VertexBufferHandle);

        base.Deconstruct();
    }
}
