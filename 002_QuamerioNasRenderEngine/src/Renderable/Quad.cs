using System.Drawing;
using System.Numerics;
using OpenTK.Graphics.OpenGL;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Views;

namespace Quamerio.Nas.Render.Engine.Renderable;

/// <summary>
/// Represents a quad.
/// </summary>
internal class Quad : RenderableElement
{
    /// <summary>
    /// The rectangle that defines the quad.
    /// </summary>
    internal RectangleF Rectangle { get; }
    
    /// <summary>
    /// The fill color of the quad.
    /// </summary>
    internal Color Color { get; }
    
    /// <summary>
    /// The border color of the quad.
    /// </summary>
    internal Color BorderColor { get; }

    /// <summary>
    /// The thickness of the border, in pixels.
    /// </summary>
    internal int BorderThickness { get; }

    /// <summary>
    /// The rotation of the quad, in degrees.
    /// </summary>
    internal double Rotation { get; }
    
    /// <summary>
    /// Constructs a new quad.
    /// </summary>
    /// <param name="rectangle">The rectangle that defines the quad.</param>
    /// <param name="zIndex">The Z-index of the quad.</param>
    /// <param name="viewType">The view type of the quad.</param>
    /// <param name="color">The fill color of the quad.</param>
    /// <param name="borderColor">The border color of the quad.</param>
    /// <param name="borderThickness">The thickness of the border, in pixels.</param>
    /// <param name="rotation">The rotation of the quad, in degrees.</param>
    internal Quad(RectangleF rectangle, double zIndex, ViewType viewType, Color color, Color borderColor, int borderThickness, double rotation = 0)
        : base(zIndex, viewType)
    {
        Rectangle = rectangle;
        Color = color;
        BorderColor = borderColor;
        BorderThickness = borderThickness;
        Rotation = rotation;
    }
    
    /// <summary>
    /// All drawing is handed to the shared PrimitiveRenderer, which expands borders and applies the
    /// rotation.
    /// </summary>
    internal override void Render(ShaderManager shaderManager, ViewManager viewManager, TextRenderer textRenderer, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions? options)
    {
        primitiveRenderer.RenderQuad(this, shaderManager, viewManager, modelMatrix);
    }
}
