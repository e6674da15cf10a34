namespace Quamerio.Nas.Render.Engine.Models;

/// <summary>
/// Marks a struct laid out as one vertex of a vertex buffer.
/// </summary>
internal interface IVertex
{
}
