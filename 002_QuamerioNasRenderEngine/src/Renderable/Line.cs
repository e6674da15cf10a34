/*
 * Holds a fixed line segment between two points, with a view type and z-index passed to the base
 * class, plus color, thickness, dash style and an optional mask rectangle. Drawing is handed off:
 * Render passes the instance to PrimitiveRenderer.RenderLine, which reads these properties.
 */
using System.Numerics;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Views;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Render.Engine.Renderable
{
  /// <summary>
  /// A Line with the given properties.
  /// </summary>
  internal class Line : RenderableElement
  {
    internal Vector2 Point1 { get; }
    internal Vector2 Point2 { get; }
    internal double Thickness { get; }
    internal Color Color { get; }
    internal LineStyle Style { get; }
    /// <summary>
    /// Null unless a mask is given, because the constructor parameter defaults to null.
    /// </summary>
    internal RectangleF? Mask { get; }

    internal Line(Vector2 point1,
                  Vector2 point2,
                  double zIndex,
                  ViewType viewType,
                  Color color,
                  double thickness,
                  LineStyle style,
                  RectangleF? mask = null) : base(zIndex, viewType)
    {
      Point1 = point1;
      Point2 = point2;
      Thickness = thickness;
      Color = color;
      Style = style;
      Mask = mask;
    }

    /// <summary>
    /// Only the shader and view managers are passed on. The text renderer, model matrix and render
    /// options are unused, so per-call overrides do not change how a Line is drawn.
    /// </summary>
    internal override void Render(ShaderManager shaderManager, ViewManager viewManager, TextRenderer textRenderer, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions options)
    {
      primitiveRenderer.RenderLine(this, shaderManager, viewManager);
    }
  }
}
