/*
 * Turns nested 2D contour lists into GPU vertex, index and optional texture objects, and draws
 * them as indexed triangles under several shader programs. Tessellate runs LibTessDotNet once per
 * polygon with the even-odd rule. It merges every result into one vertex array and one index
 * array, shifting indices by the number of vertices already emitted. The constructor uploads that
 * geometry and holds the resulting vertex array, index buffer and texture handle. Render,
 * RenderVignette and RenderCircle each choose a program, set its colour and matrix uniforms and
 * call Use; RenderBuffers then binds, draws and unbinds, and Deconstruct frees the GL objects.
 */
using System.Drawing;
using System.Numerics;
using LibTessDotNet;
using OpenTK.Graphics.OpenGL;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Views;
using ContourVertex = LibTessDotNet.ContourVertex;
using Vec3 = LibTessDotNet.Vec3;

namespace Quamerio.Nas.Render.Engine.Renderable;

public class Polygon : RenderableElement
{
    // a polygon must have at least one contour
    private static readonly int MIN_CONTOURS_COUNT = 1;

    // a contour must have at least three vertices.
    private static readonly int MIN_POINT_COUNT = 3;

    /// <summary>
    /// Fallback fill colour; a non-null PolygonRenderOptions.Color replaces it for a single draw.
    /// </summary>
    private readonly Color mColor;
    private readonly VertexArray mVertexArray;
    private readonly IndexBuffer mIndexBuffer;
    /// <summary>
    /// -1 marks that no texture was created; Deconstruct checks for it before deleting anything.
    /// </summary>
    private readonly int mTextureHandle = -1;
    
    
    
    // Constructors
    internal Polygon(List<List<List<Vector2>>> polygons, double zIndex, ViewType viewType, Color color, byte[]? texturePixels = null, Size? imageSize = null)
        : this(Tessellate(polygons), zIndex, viewType, color, texturePixels, imageSize)
    {
        
        
        
    }
    
    /// <summary>
    /// Uploads already tessellated geometry. A texture is created only when both texturePixels and
    /// imageSize are given; otherwise the polygon has no texture object.
    /// </summary>
    internal Polygon(PolygonGeometry geometry, double zIndex, ViewType viewType, Color color, byte[]? texturePixels = null, Size? imageSize = null)
        : base(zIndex, viewType)
    {
        mColor = color;

        // Generate a texture object and bind the image data to it
        if (texturePixels != null && imageSize != null)
        {
            mTextureHandle = GL.GenTexture();
            
            var pixels = texturePixels;

            // Binding comes first because the TexParameter and TexImage2D calls below act on
            // whatever texture is currently bound to Texture2D.
            GL.BindTexture(TextureTarget.Texture2D, mTextureHandle);
            
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Linear);
            // Repeat wrapping makes texture coordinates outside 0–1 sample the image again, so it
            // tiles across the polygon.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)All.Repeat);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)All.Repeat);
            // Uploads mip level 0 with no border, reading three unsigned bytes (R, G, B) per pixel
            // from texturePixels for the given width and height.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, imageSize.Value.Width, imageSize.Value.Height, 0, PixelFormat.Rgb, PixelType.UnsignedByte, pixels);
            
            // Unbind the texture
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }

        // Create Vertex Position buffer
        var vertexPositions = new VertexPosition[geometry.Vertices.Length];
        // Each geometry vertex becomes one VertexPosition in the same order, so the geometry's
        // indices stay valid against this buffer.
        for (int i = 0; i < geometry.Vertices.Length; i++)
        {
            vertexPositions[i] = new VertexPosition(geometry.Vertices[i]);
        }
        
        var vertexBuffer = new VertexBuffer(VertexPosition.VertexInfo, vertexPositions.Length);
        vertexBuffer.SetData(vertexPositions);
        
        // Create index buffer
        mIndexBuffer = new IndexBuffer(geometry.Indices.Length);
        // Indices are uploaded unchanged, and each must be below the vertex count because they
        // address vertexPositions directly.
        mIndexBuffer.SetData(geometry.Indices);

        // Create vertex array
        mVertexArray = new VertexArray(vertexBuffer);
        
        // Ditch the vertex buffer; the vertex array has taken ownership of it
        vertexBuffer.Deconstruct();
    }

    // Because (for now) the geometry of a polygon is not going to change I'm choosing
    // to do the tessellation in the constructor. It could be done at render time
    // but the tessellation may become costly for complex shapes.

    internal static PolygonGeometry Tessellate(List<List<List<Vector2>>> polygons)
    {
        // Collects the triangle indices of every polygon in one flat list, three per triangle.
        var elements = new List<int>();
        var vertices = new List<Vector2>();
        // Counts the vertices emitted by earlier polygons and is added to each local index.
        // Example: if the first polygon yields 4 vertices, its indices stay 0–3 and the offset
        // becomes 4, so a second polygon's local index 2 is stored as 6.
        var contourOffset = 0;
        // Each outer entry is one polygon made of one or more contours. If any polygon throws, no
        // geometry is returned for any of them.
        foreach (var contours in polygons)
        {
            if (contours.Count < MIN_CONTOURS_COUNT)
            {
                throw new ApplicationException("Invalid number of contours");
            }

            // A new tessellator per polygon means contours only interact within their own polygon.
            // Separate polygons that overlap are not merged, and both get drawn.
            var tess = new Tess();
            for (var i = 0; i < contours.Count; i++)
            {
                var contour = contours[i];
                // A contour with fewer than three points throws ApplicationException.
                if (contour.Count < MIN_POINT_COUNT)
                {
                    throw new ApplicationException("Invalid number of points");
                }

                var c = new ContourVertex[contour.Count];
                for (int j = 0; j < contour.Count; j++)
                {
                    // The input is 2D, so Z is fixed at 0 for the tessellator and dropped again
                    // when the vertices are read back.
                    c[j].Position = new(contour[j].X, contour[j].Y, 0.0f);
                }

                // Original keeps the input winding. Under the even-odd rule below, a region
                // covered by an odd number of contours is filled, so a contour lying inside
                // another becomes a hole.
                tess.AddContour(c, ContourOrientation.Original);
            }

            // We could specify polygon filling rule, but be default it's fille based on odd rule.
            tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);
            // Now we can get back triangle information for rendering.
            foreach (int index in tess.Elements)
            {
                // tess.Elements indexes this tessellator's own vertex list, so each index is
                // shifted into the combined list.
                elements.Add(index + contourOffset);
            }

            // Copies the tessellator's output vertices rather than the input points, since these
            // can differ, for example where contours cross.
            for (int i = 0; i < tess.VertexCount; i++)
            {
                Vec3 p = tess.Vertices[i].Position;
                vertices.Add(new(p.X, p.Y));
            }
            
            // Updated only after this polygon's vertices are appended, ready for the next polygon.
            contourOffset = vertices.Count;
        }
        
        // An empty polygons list gives geometry with no vertices and no indices.
        return new(vertices.ToArray(), elements.ToArray());
    }

    // Render method to draw the polygon
    internal override void Render(
        ShaderManager shaderManager, ViewManager viewManager, TextRenderer textRenderer, PrimitiveRenderer primitiveRenderer, Matrix4x4 modelMatrix, IRenderOptions? options)
    {
        // A polygon needs neither the text renderer nor the primitive renderer, so both are
        // dropped.
        Render(shaderManager, viewManager, modelMatrix, options);
    }
    
    /// <summary>
    /// Draws using PolygonRenderOptions when given. With any other options type or null, it uses
    /// the stored colour, the SolidColor shader and no extra uniforms.
    /// </summary>
    internal void Render(ShaderManager shaderManager, ViewManager viewManager, Matrix4x4 modelMatrix, IRenderOptions? options)
    {
        var color = mColor;
        var shader = Models.Shaders.Shader.SolidColor;
        var shaderUniforms = new Dictionary<ShaderUniform, object>();

        if (options is PolygonRenderOptions polygonOptions)
        {
            // Each option falls back on its own: a null Color keeps mColor, a null Shader selects
            // SolidColor, and a null ShaderUniforms gives an empty set.
            color = polygonOptions.Color ?? mColor;
            shader = polygonOptions.Shader ?? Models.Shaders.Shader.SolidColor;
            shaderUniforms = polygonOptions.ShaderUniforms ?? new Dictionary<ShaderUniform, object>();
        }
        
        var program = shaderManager.Get(shader);
        // Colour bytes become 0–1 floats; for example, R = 128 becomes about 0.502.
        program.SetUniform(ShaderUniform.Color, new Vector4(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f));

        if (shader == Models.Shaders.Shader.TiledTextured)
        {
            // With TiledTextured the uniforms must contain ContrastColor, because the Dictionary
            // indexer throws KeyNotFoundException when it is absent. A value there that is not a
            // Color is not sent.
            var contrastColorObj = shaderUniforms[ShaderUniform.ContrastColor];
            if (contrastColorObj is Color contrastColor)
            {
                program.SetUniform(ShaderUniform.ContrastColor, new Vector4(contrastColor.R / 255.0f, contrastColor.G / 255.0f, contrastColor.B / 255.0f, contrastColor.A / 255.0f));
            }
        }
        
        // Set the projection matrix
        if (ViewType == ViewType.World)
        {
            program.SetUniform(ShaderUniform.Projection, viewManager.WorldViewProjectionMatrix);
            // System.Numerics uses row vectors, so modelMatrix on the left applies the element's
            // own transform before the view's.
            program.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.WorldViewModelMatrix);
        }
        else
        {
            program.SetUniform(ShaderUniform.Projection, viewManager.ScreenViewProjectionMatrix);
            
            if (ViewType == ViewType.MainScreen)
            {
                program.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.MainScreenViewModelMatrix);
            }
            else
            {
                program.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.ScreenViewModelMatrix);
            }
        }

        // Set any uniforms in the options
        foreach (var key in shaderUniforms.Keys)
        {
            var uniformValueObj = shaderUniforms[key];
            if (uniformValueObj is float floatValue)
            {
                program.SetUniform(key, floatValue);
            }
            else
            {
                uniformValueObj = shaderUniforms[key];
                if (uniformValueObj is Vector2 vector2Value)
                {
                    program.SetUniform(key, vector2Value);
                }
                else
                {
                    uniformValueObj = shaderUniforms[key];
                    if (uniformValueObj is int intValue)
                    {
                        program.SetUniform(key, intValue);
                    }
                }
            }
        }
        
        // If we're using a tiled texture we need to bind the texture
        if (shader == Models.Shaders.Shader.TiledTextured)
        {
            // Binds to whichever texture unit is active, and the texture stays bound after the
            // draw because RenderBuffers does not unbind textures.
            GL.BindTexture(TextureTarget.Texture2D, mTextureHandle);
        }
        
        // The program is put in use just before RenderBuffers draws, and RenderBuffers clears it
        // again afterwards.
        program.Use();
        
        RenderBuffers();
    }
    
    internal void RenderVignette(
        Vignette vignette, ShaderManager shaderManager, ViewManager viewManager)
    {
        // Scales the geometry by the render size, so a shape spanning 0–1 covers the whole render
        // area.
        var modelMatrix = Matrix4x4.CreateScale(viewManager.RenderSize.Width, viewManager.RenderSize.Height, 1.0f);
        
        var program = shaderManager.Get(Models.Shaders.Shader.Vignette);
        // Converts the centre to pixels and measures its Y from the bottom edge. Example: Center
        // (100, 50), Scale 2 and render height 800 give (200, 700).
        program.SetUniform(ShaderUniform.Center, new Vector2(vignette.Center.X * (float)viewManager.Scale, viewManager.RenderSize.Height - vignette.Center.Y * (float)viewManager.Scale));
        program.SetUniform(ShaderUniform.InnerRadius, (float)(vignette.InnerRadius * viewManager.Scale));
        // Radii are scaled by the same factor as the centre.
        program.SetUniform(ShaderUniform.OuterRadius, (float)(vignette.OuterRadius * viewManager.Scale));
        program.SetUniform(ShaderUniform.Color, new Vector4(vignette.Color.R / 255.0f, vignette.Color.G / 255.0f, vignette.Color.B / 255.0f, vignette.Color.A / 255.0f));
        
        // Set the projection matrix
        program.SetUniform(ShaderUniform.Projection, viewManager.ScreenViewProjectionMatrix);
        program.SetUniform(ShaderUniform.Model, modelMatrix * viewManager.ScreenViewModelMatrix);
        
        program.Use();
        
        RenderBuffers();
    }
    
    internal void RenderCircle(
        Circle circle, ShaderManager shaderManager, ViewManager viewManager)
    {
        // Scaling by the diameter and translating by Center minus Radius places a 0–1 shape on the
        // circle's bounding square. For example, Center (50, 50) with Radius 10 gives a 20 by 20
        // square starting at (40, 40).
        var modelMatrix = Matrix4x4.CreateScale((float)(circle.Radius * 2.0));
        var translationMatrix = Matrix4x4.CreateTranslation(new Vector3(circle.Center.X - (float)circle.Radius, circle.Center.Y - (float)circle.Radius, 0.0f));
        
        var program = shaderManager.Get(Models.Shaders.Shader.Circle);
        // Uses the same pixel conversion as RenderVignette, with Y counted from the bottom.
        program.SetUniform(ShaderUniform.Center, new Vector2(circle.Center.X * (float)viewManager.Scale, viewManager.RenderSize.Height - circle.Center.Y * (float)viewManager.Scale));
        program.SetUniform(ShaderUniform.Radius, (float)(circle.Radius * viewManager.Scale));
        program.SetUniform(ShaderUniform.Color, new Vector4(circle.Color.R / 255.0f, circle.Color.G / 255.0f, circle.Color.B / 255.0f, circle.Color.A / 255.0f));
        program.SetUniform(ShaderUniform.BorderColor, new Vector4(circle.BorderColor.R / 255.0f, circle.BorderColor.G / 255.0f, circle.BorderColor.B / 255.0f, circle.BorderColor.A / 255.0f));
        
        // Set the projection matrix
        program.SetUniform(ShaderUniform.Projection, viewManager.ScreenViewProjectionMatrix);
        // Applies scale first, then the translation, then the screen view matrix.
        program.SetUniform(ShaderUniform.Model, modelMatrix * translationMatrix * viewManager.ScreenViewModelMatrix);
        
        program.Use();
        
        RenderBuffers();
    }

    // The core render method
    private void RenderBuffers()
    {
        // Binds the vertex array and index buffer and draws IndexCount 32-bit unsigned indices as
        // triangles from offset 0. It then clears the bindings and the current program, so each
        // caller must call Use again before drawing.
        GL.BindVertexArray(mVertexArray.VertexArrayHandle);

        // Bind the index buffer
        GL.BindBuffer(BufferTarget.ElementArrayBuffer, mIndexBuffer.IndexBufferHandle);

        // Draw the vertex array using the index buffer
        GL.DrawElements(PrimitiveType.Triangles, mIndexBuffer.IndexCount, DrawElementsType.UnsignedInt, 0);

        // The vertex array is unbound before the element buffer because the element array binding
        // is part of vertex array state. Clearing it while the array is still bound would detach
        // the index buffer from the array.
        GL.BindVertexArray(0);
        GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
        GL.UseProgram(0);
    }

    internal override void Deconstruct()
    {
        // Returns at once when mIsDeconstructed is already set, so a repeated call does not delete
        // the GL objects twice.
        if (mIsDeconstructed) return;
        
        // Destroy the vertex array
        mVertexArray.Deconstruct();
        
        // Destroy the index buffer
        mIndexBuffer.Deconstruct();
        
        // Destroy the texture
        if (mTextureHandle != -1)
        {
            // Runs only when a texture was created, and unbinds Texture2D before deleting the
            // texture.
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.DeleteTexture(mTextureHandle);
        }
        
        base.Deconstruct();
    }
}
