/*
 * Reserves an element array buffer for a fixed count of 32-bit int indices at construction, with
 * undefined contents. SetData then writes into the start of that storage without reallocating.
 * Deconstruct deletes the GL buffer once.
 */
#region Using Directives

using OpenTK.Graphics.OpenGL;

#endregion

namespace Quamerio.Nas.Render.Engine.Models;

internal class IndexBuffer : Deconstructable
{
    private static readonly int MIN_INDEX_COUNT = 1;

    internal int IndexBufferHandle { get; }

    internal int IndexCount { get; }

    internal IndexBuffer(int indexCount)
    {
        ArgumentOutOfRangeException.ThrowIfLessThan(indexCount, MIN_INDEX_COUNT);
        this.IndexCount = indexCount;

        this.IndexBufferHandle = GL.GenBuffer();
        GL.BindBuffer(BufferTarget.ElementArrayBuffer, this.IndexBufferHandle);
        // A null data pointer only reserves storage; for example, 600 indices reserve 600 * 4 =
        // 2400 bytes.
        GL.BufferData(
            BufferTarget.ElementArrayBuffer,
            this.IndexCount * sizeof(int),
            IntPtr.Zero,
            BufferUsageHint.StaticDraw);

        GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
    }

    internal void SetData(int[] data)
    {
        // Empty arrays and arrays longer than the reserved count are rejected. A shorter array
        // overwrites only the leading indices and leaves the rest as they were.
        if (data.Length == 0 || data.Length > this.IndexCount)
        {
            throw new ArgumentOutOfRangeException(nameof(data));
        }

        GL.BindBuffer(BufferTarget.ElementArrayBuffer, this.IndexBufferHandle);
        GL.BufferSubData(
            BufferTarget.ElementArrayBuffer,
            IntPtr.Zero,
            data.Length * sizeof(int),
            data);

        GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
    }

    internal override void Deconstruct()
    {
        if (this.mIsDeconstructed)
        {
            return;
        }

        GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
        GL.DeleteBuffer(this.IndexBufferHandle);

        base.Deconstruct();
    }
}
