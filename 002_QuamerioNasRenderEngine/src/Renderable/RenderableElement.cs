using Quamerio.Nas.Render.Engine.Models;
using System.Numerics;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Views;

namespace Quamerio.Nas.Render.Engine.Renderable;

/// <summary>
/// Represents a renderable element on the map.
/// </summary>
public abstract class RenderableElement : Deconstructable
{
    /// <summary>
    /// The Z-index of the element in the scene. Elements with lower Z-indices are
    /// rendered first.
    /// </summary>
    internal double ZIndex { get; }
    
    /// <summary>
    /// The view type of the element.
    /// </summary>
    internal ViewType ViewType { get; set; }

    /// <summary>
    /// Private protected so only derived types in this assembly can create elements.
    /// </summary>
    private protected RenderableElement(double zIndex, ViewType viewType)
    {
        ZIndex = zIndex;
        ViewType = viewType;
    }

    /// <summary>
    /// Options may be null or of a type the element does not use; each implementation decides what
    /// it reads.
    /// </summary>
    internal abstract void Render(ShaderManager shaderManager, ViewManager viewManager, TextRenderer textRenderer, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions? options);
}
