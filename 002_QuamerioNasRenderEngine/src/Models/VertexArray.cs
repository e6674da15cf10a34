/*
 * Builds a vertex array object that records how a vertex buffer's bytes map to shader inputs. Each
 * attribute in the buffer's VertexInfo becomes an enabled, non-normalized float attribute at its
 * index, using its byte offset and the layout size as the shared stride. Deconstruct deletes the
 * VAO once.
 */
#region Using Directives

using OpenTK.Graphics.OpenGL;

#endregion

namespace Quamerio.Nas.Render.Engine.Models;

internal class VertexArray : Deconstructable
{
    internal int VertexArrayHandle { get; }

    internal VertexArray(VertexBuffer vertexBuffer)
    {
        int vertexSize = vertexBuffer.VertexInfo.SizeInBytes;
        VertexAttribute[] attributes = vertexBuffer.VertexInfo.VertexAttributes;

        this.VertexArrayHandle = GL.GenVertexArray();
        // The VAO must be bound before the pointer calls so that it, rather than whatever VAO was
        // current, stores the layout.
        GL.BindVertexArray(this.VertexArrayHandle);

        GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBuffer.VertexBufferHandle);

        for (int i = 0; i < attributes.Length; i++)
        {
            VertexAttribute attribute = attributes[i];

            GL.VertexAttribPointer(
                attribute.Index,
                attribute.ComponentCount,
                VertexAttribPointerType.Float,
                false,
                vertexSize,
                attribute.Offset);
            GL.EnableVertexAttribArray(attribute.Index);
        }

        // The attribute pointers already captured the array buffer, so unbinding it after the VAO
        // changes nothing stored in the VAO.
        GL.BindVertexArray(0);
        GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    internal override void Deconstruct()
    {
        if (this.mIsDeconstructed)
        {
            return;
        }

        GL.BindVertexArray(0);
        GL.DeleteVertexArray(this.VertexArrayHandle);

        base.Deconstruct();
    }
}
