/*
 * Draws one or more polylines as GPU line strips, with an optional dash style and an optional
 * stencil mask. The constructor checks the input and uploads the vertices once. Each polyline with
 * three or more points gets its own vertex buffer and array, while all two-point lines go into one
 * shared buffer that is drawn as separate segments. Render applies per-call overrides and sets up
 * the stencil and shader uniforms. For non-solid styles it also recomputes each vertex's running
 * length along its line when the world view version, the strip count or the model scale changes.
 * Deconstruct releases the GPU objects.
 */
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Utils;
using Quamerio.Nas.Render.Engine.Views;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Render.Engine.Renderable
{
  /// <summary>
  /// A Renderable object that draws lines using line strips with the given properties.
  /// </summary>
  public class LineStrip : RenderableElement
  {
    private static readonly int MIN_POINT_COUNT = 2;
    /// <summary>
    /// Both bounds are inclusive and are checked in the constructor and again in Render, so a
    /// thickness of 1 or 10 passes while 0.5 or 10.5 throws.
    /// </summary>
    private static readonly int MIN_THICKNESS = 1;
    private static readonly int MAX_THICKNESS = 10;

    private readonly Color mColor;
    private readonly LineStyle mStyle;
    private readonly double mThickness;
    /// <summary>
    /// Holds one entry per polyline of three or more points. Index i here matches index i in
    /// mVertexBuffers, mVertexArrays and mDistances, and Render relies on that match when it
    /// uploads the buffers again.
    /// </summary>
    private readonly List<List<VertexPositionDistance>> mVertices = [];
    private readonly List<VertexBuffer> mVertexBuffers = [];
    private readonly List<VertexArray> mVertexArrays = [];
    /// <summary>
    /// These stay null when no input line has exactly two points, so Render and Deconstruct check
    /// for null before using them.
    /// </summary>
    private readonly VertexArray mShortLinesVertexArray;
    private readonly VertexBuffer mShortLinesVertexBuffer;
    private readonly List<List<double>> mDistances = [];
    /// <summary>
    /// Two-point lines are stored flat as consecutive pairs (0-1, 2-3, ...), the order in which
    /// PrimitiveType.Lines reads vertices. mShortLineDistances runs parallel to this list.
    /// </summary>
    private readonly List<VertexPositionDistance> mShortLineVertices = [];
    private readonly List<double> mShortLineDistances = [];

    /// <summary>
    /// These are the cache keys of the last distance calculation: the model scale and the world
    /// view version it used.
    /// </summary>
    private double mScale = 1;
    private ushort mWorldViewVersion = 0;

    internal LineStrip(List<List<Vector2>> lines, double zIndex, ViewType viewType, double thickness, LineStyle style, Color color) : base(zIndex, viewType)
    {
      // Every inner line needs at least two points. An empty outer list passes and gives a strip
      // that draws nothing.
      if (lines.Exists(l => l.Count < MIN_POINT_COUNT))
        throw new ArgumentOutOfRangeException(nameof(lines));

      if (thickness < MIN_THICKNESS || thickness > MAX_THICKNESS)
        throw new ArgumentOutOfRangeException(nameof(thickness));


      mColor = color;
      mStyle = style;
      mThickness = thickness;

      // Keep track of length lines with two vertices
      // -- OpenGL seems to have issues with LineStyle for 
      //    lines with only 2 vertices, to finding a workaround
      //    to draw those separately without LineStyle.

      foreach (var line in lines)
      {
        // Lines of exactly two points take the shared path, and the check above means every other
        // line has three or more.
        if (line.Count == 2)
        {
          // Group short lines into a single line strip
          foreach (var point in line)
          {
            // Distances start at zero, and Render replaces them only when a non-solid style
            // triggers a recalculation.
            mShortLineVertices.Add(new VertexPositionDistance(new Vector2(point.X, point.Y), 0));
          }
        }
        else
        {
          // Group longer lines into different line strips
          List<VertexPositionDistance> vertices = [];
          foreach (var point in line)
          {
            vertices.Add(new VertexPositionDistance(new Vector2(point.X, point.Y), 0));
          }

          mVertices.Add(vertices);
          VertexBuffer vertexBuffer = new(VertexPositionDistance.VertexInfo, vertices.Count);
          mVertexBuffers.Add(vertexBuffer);
          mVertexArrays.Add(new(vertexBuffer));
          vertexBuffer.SetData([.. vertices]);
        }
      }

      // The short-line GPU objects are created only when at least one two-point line exists.
      if (mShortLineVertices.Count > 0)
      {
        mShortLinesVertexBuffer = new(VertexPositionDistance.VertexInfo, mShortLineVertices.Count);
        mShortLinesVertexArray = new(mShortLinesVertexBuffer);
        mShortLinesVertexBuffer.SetData([.. mShortLineVertices]);
      }
    }

    /// <summary>
    /// Lines need no text renderer, so this forwards to the overload below.
    /// </summary>
    internal override void Render(ShaderManager shaderManager, ViewManager viewManager, TextRenderer textRenderer, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions options)
    {
      Render(shaderManager, viewManager, primitiveRenderer, modelMatrix, options);
    }

    internal void Render(ShaderManager shaderManager, ViewManager viewManager, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions options)
    {
      var color = mColor;
      var thickness = mThickness;
      var linestyle = mStyle;
      // Without LineStripRenderOptions the mask is a zero-sized rectangle, not null, so the
      // stencil block below still runs. Only options whose Mask is null skip it.
      RectangleF? mask = new RectangleF();

      if (options is LineStripRenderOptions lineStripOptions)
      {
        // Null option values fall back to the constructor values, and an overriding thickness is
        // checked against the same 1 to 10 range.
        color = lineStripOptions.Color ?? mColor;
        thickness = lineStripOptions.Thickness ?? mThickness;
        if (thickness < MIN_THICKNESS || thickness > MAX_THICKNESS)
          throw new ArgumentException("Invalid thickness", nameof(options));

        linestyle = lineStripOptions.Style ?? mStyle;
        mask = lineStripOptions.Mask;
      }

      // The mask quad is drawn only into the stencil buffer, with color and depth writes off, and
      // marks its pixels with 1. The test is then set to pass only where the value is still 0, so
      // lines appear only outside the mask rectangle. StencilMask 0x00 keeps the line draw from
      // writing to the stencil, and the clear resets both stencil and depth.
      if (mask is RectangleF maskRect)
      {
        GL.Enable(EnableCap.StencilTest);
        GL.StencilFunc(StencilFunction.Always, 1, 0xFF);
        GL.StencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.Replace);
        GL.StencilMask(0xFF);
        GL.Clear(ClearBufferMask.StencilBufferBit | ClearBufferMask.DepthBufferBit);

        GL.ColorMask(false, false, false, false);
        GL.DepthMask(false);
        primitiveRenderer.RenderQuad(new Quad(maskRect, 0, ViewType, Color.Empty, Color.Empty, 0, 0), shaderManager, viewManager, Matrix4x4.Identity);
        GL.ColorMask(true, true, true, true);
        GL.DepthMask(true);
        GL.StencilFunc(StencilFunction.Equal, 0, 0xFF);
        GL.StencilMask(0x00);
      }

      // Set shader uniforms
      var shader = shaderManager.Get(Shader.Line);
      // Color bytes are scaled to 0..1, for example R=255 becomes 1.0 and 128 becomes about 0.502.
      shader.SetUniform(ShaderUniform.Color, new Vector4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f));
      // World lines use the world projection and model matrices. Every other view uses the screen
      // projection, with MainScreen choosing its own model matrix. The element's modelMatrix is on
      // the left, so with System.Numerics row vectors it applies before the view's model matrix.
      if (ViewType == ViewType.World)
      {
        shader.SetUniform(ShaderUniform.Projection, viewManager.WorldViewProjectionMatrix);
        shader.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.WorldViewModelMatrix);
      }
      else
      {
        shader.SetUniform(ShaderUniform.Projection, viewManager.ScreenViewProjectionMatrix);
        if (ViewType == ViewType.MainScreen)
        {
          shader.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.MainScreenViewModelMatrix);
        }
        else
        {
          shader.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.ScreenViewModelMatrix);
        }
      }

      // The stipple values come from the LineStyleExtensions mapping for the effective style,
      // which may be an override.
      shader.SetUniform(ShaderUniform.StipplePattern, linestyle.GetStipplePattern());
      shader.SetUniform(ShaderUniform.StippleFactor, linestyle.GetStippleFactor());
      shader.SetUniform(ShaderUniform.PatternLength, linestyle.GetPatternLength());

      // The scale is the length of the matrix's first row, its X-axis scale. A uniform scale of 2
      // gives the row (2,0,0) and a length of 2.
      var scale = ExtractScaleFromMatrix(modelMatrix);

      // Calculate distances
      if (linestyle is not LineStyle.Solid)
      {
        // The recalculation runs if the world view version changed, if there are fewer distance
        // lists than polylines (as on the first dashed render with any three-point line), or if
        // the scale differs from the cached one. Solid lines skip this block.
        if (mWorldViewVersion != viewManager.WorldViewModelVersion ||
        mDistances.Count < mVertices.Count ||
        !Common.Utils.DEquals(mScale, scale))
        {
          // mScale must be stored before CalculateDistances runs, because both distance helpers
          // multiply by it.
          mScale = scale;
          mWorldViewVersion = viewManager.WorldViewModelVersion;
          CalculateDistances(viewManager);
          // Update vertex buffer data
          List<List<VertexPositionDistance>> vertices = [];
          // Each polyline is rebuilt with its positions kept and its distances replaced by the new
          // running lengths, then every buffer is uploaded again. This needs mVertexBuffers[i] to
          // still match mVertices[i].
          for (int i = 0; i < mVertices.Count; i++)
          {
            var vertexPos = mVertices[i].Select(v => v.Position).ToList();
            var vertex = new List<VertexPositionDistance>();
            for (int j = 0; j < vertexPos.Count; j++)
            {
              vertex.Add(new(vertexPos[j], (float)mDistances[i][j]));
            }
            vertices.Add(vertex);
          }
          mVertices.Clear();
          mVertices.AddRange(vertices);
          for (int i = 0; i < mVertices.Count; i++)
          {
            mVertexBuffers[i].SetData([.. mVertices[i]]);
          }

          if (mShortLinesVertexBuffer is not null)
          {
            List<VertexPositionDistance> shortLineVertices = [];
            // Short-line distances pair up by index: even entries are 0 and odd entries are that
            // segment's scaled length.
            for (int i = 0; i < mShortLineVertices.Count; i++)
            {
              shortLineVertices.Add(new(mShortLineVertices[i].Position, (float)mShortLineDistances[i]));
            }
            mShortLineVertices.Clear();
            mShortLineVertices.AddRange(shortLineVertices);
            mShortLinesVertexBuffer.SetData([.. mShortLineVertices]);
          }
        }
      }

      // Draw the segments
      shader.Use();
      // The effective thickness sets the line width for every draw in this call.
      GL.LineWidth((float)thickness);

      // Each polyline is drawn with its own LineStrip call, so separate strips are never joined.
      for (int i = 0; i < mVertexArrays.Count; i++)
      {
        var vao = mVertexArrays[i];
        var vbo = mVertexBuffers[i];
        GL.BindVertexArray(vao.VertexArrayHandle);
        GL.DrawArrays(PrimitiveType.LineStrip, 0, vbo.VertexCount);
      }

      if (mShortLinesVertexArray is not null)
      {
        GL.BindVertexArray(mShortLinesVertexArray.VertexArrayHandle);
        // The Lines primitive draws each consecutive pair of vertices as its own segment, so one
        // short line never connects to the next.
        GL.DrawArrays(PrimitiveType.Lines, 0, mShortLineVertices.Count);
      }

      // The program and vertex array are unbound and the stencil test is turned off, so later
      // draws start from a plain state.
      GL.UseProgram(0);
      GL.BindVertexArray(0);
      GL.Disable(EnableCap.StencilTest);
    }

    private void CalculateDistances(ViewManager viewManager)
    {
      // Both lists are cleared and refilled, which keeps mDistances matched one-to-one with
      // mVertices.
      mDistances.Clear();
      mShortLineDistances.Clear();
      mVertices.ForEach(v => mDistances.Add(CalculateDistance(v, viewManager)));
      for (int i = 0; i < mShortLineVertices.Count; i++)
      {
        // An even index is a segment's start and gets 0, so each short line's dash pattern
        // restarts at its own start point.
        if (i % 2 == 0)
        {
          mShortLineDistances.Add(0);
        }
        else
        {
          var startVertex = mShortLineVertices[i - 1];
          var endVertex = mShortLineVertices[i];
          var d = CalculateShortLineDistance(startVertex, endVertex, viewManager);
          mShortLineDistances.Add(d);
        }
      }
    }

    private List<double> CalculateDistance(List<VertexPositionDistance> vertices, ViewManager viewManager)
    {
      List<Vector2> worldSpacePoints = [];
      foreach (var pt in vertices.Select(v => v.Position))
      {
        // World-view positions hold longitude in X and latitude in Y, so they are swapped into a
        // (lat, lon) GeoPoint and projected through the view manager. Other view types are
        // measured as they are.
        if (ViewType is ViewType.World)
        {
          worldSpacePoints.Add(RenderUtils.PointToVector(viewManager.GeoPointToPoint(new(pt.Y, pt.X))));
        }
        else
        {
          worldSpacePoints.Add(pt);
        }
      }

      var distances = new List<double>();
      // This is the running length along the polyline: each vertex gets the scaled distance
      // covered before it. With mScale 1, the points (0,0), (3,4), (3,10) give 0, 5, 11.
      double cumulative = 0;
      for (int i = 0; i < worldSpacePoints.Count; i++)
      {
        distances.Add(cumulative);
        if (i < worldSpacePoints.Count - 1)
        {
          cumulative += mScale * Vector2.Distance(new(worldSpacePoints[i].X, worldSpacePoints[i].Y), new(worldSpacePoints[i + 1].X, worldSpacePoints[i + 1].Y));
        }
      }
      return distances;
    }

    private double CalculateShortLineDistance(VertexPositionDistance startVertex, VertexPositionDistance endVertex, ViewManager viewManager)
    {
      // Calculate distance for a short line.
      // A different approach has to be used since
      // shortlines likely don't overlap with other
      // lines.
      List<Vector2> worldSpacePoints = [];
      if (ViewType is ViewType.World)
      {
        worldSpacePoints.Add(RenderUtils.PointToVector(viewManager.GeoPointToPoint(new(startVertex.Position.Y, startVertex.Position.X))));
        worldSpacePoints.Add(RenderUtils.PointToVector(viewManager.GeoPointToPoint(new(endVertex.Position.Y, endVertex.Position.X))));
      }
      else
      {
        worldSpacePoints.Add(startVertex.Position);
        worldSpacePoints.Add(endVertex.Position);
      }
      // Returns the scaled straight-line length between the two ends. For example, (0,0) to (6,8)
      // with mScale 0.5 gives 5.
      return mScale * Vector2.Distance(new(worldSpacePoints[0].X, worldSpacePoints[0].Y), new(worldSpacePoints[1].X, worldSpacePoints[1].Y));
    }

    private static float ExtractScaleFromMatrix(Matrix4x4 matrix)
    {
      var scaleVector = new Vector3(matrix.M11, matrix.M12, matrix.M13);
      return scaleVector.Length();
    }

    internal override void Deconstruct()
    {
      // Returns early if already deconstructed, so the GPU objects are not released twice.
      if (mIsDeconstructed) return;

      // Vertex arrays are released before the buffers they use. The short-line objects need null
      // checks because they exist only when a two-point line was given.
      mVertexArrays.ForEach(a => a.Deconstruct());
      mVertexBuffers.ForEach(b => b.Deconstruct());
      mShortLinesVertexArray?.Deconstruct();
      mShortLinesVertexBuffer?.Deconstruct();

      base.Deconstruct();
    }
  }
}
