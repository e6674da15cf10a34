/*
 * Describes one float vertex attribute: shader location, component count, and byte offset.
 */
namespace Quamerio.Nas.Render.Engine.Models;

internal record VertexAttribute(int Index, int ComponentCount, int Offset);
