/*
 * Uploads an RGB image as an OpenGL texture stretched over a world-space rectangle and draws it
 * with the textured shader. The constructor shifts the corners by the rendering offset, nudges
 * images that are not high resolution vertically, builds a six-vertex quad and creates the
 * texture. Render binds both and applies brightness from WorldImageryRenderOptions, while
 * Deconstruct frees the vertex array and the texture. All three make GL calls, so they need a
 * current OpenGL context.
 */
using System.Drawing;
using System.Numerics;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Views;
using OpenTK.Graphics.OpenGL;
using System.Runtime;

namespace Quamerio.Nas.Render.Engine.Renderable;

public class WorldImagery : RenderableElement
{
    /// <summary>
    /// OpenGL texture name from GenTexture, deleted in Deconstruct.
    /// </summary>
    private readonly int mTextureHandle;
    private readonly VertexArray mVertexArray;

    internal WorldImagery(PointF bottomLeft, PointF topRight, Size imageSize, byte[] pixels, double zIndex, bool isHighRes, Vector2 renderingOffset)
        : base(zIndex, ViewType.World)
    {
        // Corners become relative to renderingOffset, so a corner at X 10.5 with an offset X of 10
        // ends up at 0.5.
        bottomLeft.X -= renderingOffset.X;
        bottomLeft.Y -= renderingOffset.Y;
        topRight.X -= renderingOffset.X;
        topRight.Y -= renderingOffset.Y;
        
        if (!isHighRes)
        {
            // This is quadratic in the offset's Y and is added to both Y edges, so the quad moves
            // without changing height; at an offset Y of 0 the shift is just 5.697907E-06.
            float verticalCorrection = 5.697907E-06f + 2.067126E-06f * renderingOffset.Y + 7.101807E-08f * (float)Math.Pow(renderingOffset.Y, 2);
            bottomLeft.Y += verticalCorrection;
            topRight.Y += verticalCorrection;
        }
        
        // Two triangles cover the rectangle and share the lower-left and upper-right corners; the
        // six entries match the count passed to DrawArrays.
        var vertices = new[]
        {
            // Note we need to flip the texture along the Y axis since OpenGL thinks that Y coordinates
            // are inverted.
            new VertexPositionTexture(new Vector2(bottomLeft.X, bottomLeft.Y), new Vector2(0.0f, 0.0f)),      // Lower-left
            new VertexPositionTexture(new Vector2(topRight.X, bottomLeft.Y), new Vector2(1.0f, 0.0f)),        // Lower-right
            new VertexPositionTexture(new Vector2(topRight.X, topRight.Y), new Vector2(1.0f, 1.0f)),          // Upper-right

            new VertexPositionTexture(new Vector2(bottomLeft.X, bottomLeft.Y), new Vector2(0.0f, 0.0f)),       // Lower-left
            new VertexPositionTexture(new Vector2(topRight.X, topRight.Y), new Vector2(1.0f, 1.0f)),           // Upper-right
            new VertexPositionTexture(new Vector2(bottomLeft.X, topRight.Y), new Vector2(0.0f, 1.0f))           // Upper-left
        };
        
        // Data is set before the vertex array is built from the buffer, and the buffer is
        // deconstructed right after.
        VertexBuffer sectorBuffer = new(VertexPositionTexture.VertexInfo, vertices.Length);
        sectorBuffer.SetData(vertices);
        mVertexArray = new VertexArray(sectorBuffer);
        sectorBuffer.Deconstruct();

        // Set up the texture
        mTextureHandle = GL.GenTexture();
        GL.BindTexture(TextureTarget.Texture2D, mTextureHandle);
        // Linear filtering with edge clamping, so border texels never blend with the opposite
        // edge.
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Linear);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Linear);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)All.ClampToEdge);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)All.ClampToEdge);

        // Pixels are three-byte RGB, and the first row in the array lands at t 0, which the
        // vertices place at the bottom edge.
        GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, imageSize.Width, imageSize.Height, 0,
            PixelFormat.Rgb, PixelType.UnsignedByte, pixels);

        GL.BindTexture(TextureTarget.Texture2D, 0);

        GC.Collect();
    }

    internal override void Render(
        ShaderManager shaderManager,
        ViewManager viewManager,
        TextRenderer textRenderer,
        PrimitiveRenderer primitiveRenderer,
        Matrix4x4 modelMatrix,
        IRenderOptions options)
    {
        // Any other type, null included, is rejected with an ArgumentException.
        if (options is not WorldImageryRenderOptions typedOptions)
            throw new ArgumentException("RenderOptions were not of type WorldImageryRenderOptions", nameof(options));
        
        var shaderProgram = shaderManager.Get(Shader.Textured);

        GL.BindTexture(TextureTarget.Texture2D, mTextureHandle);
        // Uses the view manager's world matrices, so the modelMatrix parameter has no effect here.
        shaderProgram.SetUniform(ShaderUniform.Projection, viewManager.WorldViewProjectionMatrix);
        shaderProgram.SetUniform(ShaderUniform.Model, viewManager.WorldViewModelMatrix);
        shaderProgram.SetUniform(ShaderUniform.Brightness, typedOptions.Brightness);

        shaderProgram.Use();

        GL.BindVertexArray(mVertexArray.VertexArrayHandle);
        GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
        GL.BindVertexArray(0);
        GL.UseProgram(0);
    }

    internal override void Deconstruct()
    {
        // Once the flag is set, repeated calls do nothing.
        if (mIsDeconstructed) return;
        
        mVertexArray.Deconstruct();
        // The texture is unbound before deletion, and base.Deconstruct runs last.
        GL.BindTexture(TextureTarget.Texture2D, 0);
        GL.DeleteTexture(mTextureHandle);
        
        base.Deconstruct();
    }
}
