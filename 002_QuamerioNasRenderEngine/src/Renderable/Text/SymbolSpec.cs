using System.Drawing;

namespace Quamerio.Nas.Render.Engine.Renderable.Text;

/// <summary>
/// Represents a spec to construct a composite of graphical symbols as text, eg <c>^</c> for up arrow.
/// </summary>
/// <param name="Symbol">The start of the plus/minus symbols</param>
/// <param name="Location">The pixel location where to start rendering, absolute</param>
/// <param name="Color">The color to use for the symbols</param>
public record SymbolSpec(int Symbol, PointF Location, Color Color);
