/*
 * Holds a triangle's bounding rectangle, color and rotation, and draws it by passing itself to
 * PrimitiveRenderer.RenderTriangle with the shader manager, view manager and model matrix, so
 * render options and the text renderer have no effect.
 */
using System.Drawing;
using System.Numerics;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Views;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Render.Engine.Renderable;

internal class Triangle : RenderableElement
{
    internal RectangleF Rectangle { get; }

    internal Color Color { get; }

    internal double Rotation { get; }

    /// <summary>
    /// Rotation defaults to 0, and the view type given here becomes the base element's view.
    /// </summary>
    internal Triangle(RectangleF rectangle, double zIndex, ViewType viewType, Color color, double rotation = 0d)
        : base(zIndex, viewType)
    {
        Rectangle = rectangle;
        Color = color;
        Rotation = rotation;
    }

    internal override void Render(
        ShaderManager shaderManager,
        ViewManager viewManager,
        TextRenderer textRenderer,
        PrimitiveRenderer primitiveRenderer,
        Matrix4x4 modelMatrix,
        IRenderOptions options)
    {
        primitiveRenderer.RenderTriangle(this, shaderManager, viewManager, modelMatrix);
    }
}
