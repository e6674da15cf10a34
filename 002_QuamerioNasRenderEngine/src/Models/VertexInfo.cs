/*
 * Describes a vertex layout: its CLR type, its attributes, and a stride summed as each attribute's
 * component count times four bytes.
 */
namespace Quamerio.Nas.Render.Engine.Models;

internal record VertexInfo
{
    internal Type Type { get; }

    internal int SizeInBytes { get; }

    internal VertexAttribute[] VertexAttributes { get; }

    internal VertexInfo(Type type, params VertexAttribute[] attributes)
    {
        this.Type = type;
        this.SizeInBytes = 0;
        this.VertexAttributes = attributes;

        for (int i = 0; i < this.VertexAttributes.Length; i++)
        {
            VertexAttribute attribute = this.VertexAttributes[i];
            // For example, two 2-component attributes give 8 + 8 = 16 bytes; attribute offsets
            // play no part in the sum.
            this.SizeInBytes += attribute.ComponentCount * sizeof(float);
        }
    }
}
