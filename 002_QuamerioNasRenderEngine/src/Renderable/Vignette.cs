/*
 * Describes a colored vignette around a center point with inner and outer radii, always in screen
 * view whatever the caller wants. Render passes only itself, the shader manager and the view
 * manager to PrimitiveRenderer.RenderVignette, so the model matrix and options have no effect.
 */
using System.Drawing;
using System.Numerics;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Views;

namespace Quamerio.Nas.Render.Engine.Renderable;

internal class Vignette : RenderableElement
{
    internal Vector2 Center { get; }
    internal Color Color { get; }
    internal double InnerRadius { get; }
    internal double OuterRadius { get; }

    /// <summary>
    /// Radii are stored as given, with no check that inner is below outer.
    /// </summary>
    internal Vignette(Vector2 center, double innerRadius, double outerRadius, double zIndex, Color color)
        : base(zIndex, ViewType.Screen)
    {
        Center = center;
        InnerRadius = innerRadius;
        OuterRadius = outerRadius;
        Color = color;
    }

    internal override void Render(
        ShaderManager shaderManager,
        ViewManager viewManager,
        TextRenderer textRenderer,
        PrimitiveRenderer primitiveRenderer,
        Matrix4x4 modelMatrix,
        IRenderOptions options)
    {
        primitiveRenderer.RenderVignette(this, shaderManager, viewManager);
    }
}
