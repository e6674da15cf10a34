using System.Numerics;

namespace Quamerio.Nas.Render.Engine.Renderable
{
  /// <summary>
  /// A Circle whose center is defined by a cartesian point in screen space and takes a radius and a color.
  /// </summary>
  internal class Circle : RenderableElement
  {
    internal Vector2 Center { get; }

    internal double Radius { get; }

    internal System.Drawing.Color Color { get; }

    internal System.Drawing.Color BorderColor { get; }

    /// <summary>
    /// Circles are always placed in screen space, whatever view the caller is using.
    /// </summary>
    internal Circle(Vector2 center, double radius, double zIndex, System.Drawing.Color color, System.Drawing.Color borderColor) : base(zIndex, Views.ViewType.Screen) 
    { 
      Center = center;
      Radius = radius;
      Color = color;
      BorderColor = borderColor;
    }

    internal override void Render(Models.Shaders.ShaderManager shaderManager, Views.ViewManager viewManager, Text.TextRenderer textRenderer, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions options)
    {
      // Drawing is delegated to the shared renderer, which reads the centre, radius and colours
      // from this instance.
      primitiveRenderer.RenderCircle(this, shaderManager, viewManager);
    }
  }
}
