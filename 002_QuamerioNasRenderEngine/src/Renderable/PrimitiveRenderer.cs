/*
 * Draws lines, quads, triangles, vignettes and circles by reusing three shapes given at
 * construction and transforming them per call. Each method derives scale, rotation and translation
 * from the primitive's points or rectangle and multiplies them in that order. It passes the result
 * to the shared shape's Render, with options carrying the colour. Because the shapes are shared, a
 * ViewType set on one of them in a call stays until a later call changes it. RenderQuad calls
 * itself to draw border strips as plain quads.
 */
using System.Drawing;
using System.Numerics;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Views;

namespace Quamerio.Nas.Render.Engine.Renderable;

internal class PrimitiveRenderer : Deconstructable
{
    /// <summary>
    /// Its X extent is multiplied by each line's length, and it is rotated about its origin.
    /// </summary>
    private readonly LineStrip mUnitLine;
    private readonly Polygon mUnitQuad;
    private readonly Polygon mUnitTriangle;

    internal PrimitiveRenderer(LineStrip unitLine, Polygon unitQuad, Polygon unitTriangle)
    {
        mUnitLine = unitLine;
        mUnitQuad = unitQuad;
        mUnitTriangle = unitTriangle;
    }

    internal void RenderLine(Line line, ShaderManager shaderManager, ViewManager viewManager)
    {
        var translation = new Vector2(line.Point1.X, line.Point1.Y);
        // Scales X to the segment length. For example, Point1 (0, 0) and Point2 (3, 4) give length
        // 5 and an angle of about 53.13 degrees.
        var scale = new Vector3((float)Vector2.Distance(line.Point1, line.Point2), 1.0f, 1.0f);
        // The angle is found in degrees and turned back into radians when the rotation matrix is
        // built.
        var angle = (float)(Math.Atan2(line.Point2.Y - line.Point1.Y, line.Point2.X - line.Point1.X) * 180.0 / Math.PI);
        
        var scaleMatrix = Matrix4x4.CreateScale(scale);
        var translationMatrix = Matrix4x4.CreateTranslation(translation.X, translation.Y, 0);
        var rotationMatrix = Matrix4x4.CreateRotationZ((float)(GeoCalc.DegreesToRadians(angle)));
        
        // Scales first, then rotates about the origin, then moves that origin onto Point1.
        var modelMatrix = scaleMatrix * rotationMatrix * translationMatrix;

        // MainScreen is kept; every other view type, World included, is drawn as Screen.
        mUnitLine.ViewType = line.ViewType == ViewType.MainScreen ? ViewType.MainScreen : ViewType.Screen;
        mUnitLine.Render(shaderManager, viewManager, this, modelMatrix, new LineStripRenderOptions(line.Color, line.Thickness, line.Style, null, line.Mask));
    }

    internal void RenderQuad(Quad quad, ShaderManager shaderManager, ViewManager viewManager, Matrix4x4 modelMatrix)
    {
        var translation = new Vector2(quad.Rectangle.Left, quad.Rectangle.Top);
        var scale = new Vector3(quad.Rectangle.Width, quad.Rectangle.Height, 1.0f);
        
        var scaleMatrix = Matrix4x4.CreateScale(scale);
        var translationMatrix = Matrix4x4.CreateTranslation(translation.X, translation.Y, 0);
        // The pivot (width/2, height/2) is the centre of the scaled shape, since rotation is
        // applied after scaling.
        var rotationMatrix = Matrix4x4.CreateRotationZ((float)GeoCalc.DegreesToRadians(quad.Rotation), new Vector3(scale.X / 2, scale.Y / 2, 0.0f));
        
        var model = scaleMatrix * rotationMatrix * translationMatrix;

        mUnitQuad.ViewType = quad.ViewType == ViewType.MainScreen ? ViewType.MainScreen : ViewType.Screen;
        // Border strips use the magnitude, and the sign only picks the branch below. The
        // normalised rect turns Left 10 with Width -4 into X 6 with Width 4.
        var borderThickness = Math.Abs(quad.BorderThickness);

        // Get normalized rectangle
        var rect = new RectangleF(Math.Min(quad.Rectangle.Left, quad.Rectangle.Right),
            Math.Min(quad.Rectangle.Top, quad.Rectangle.Bottom),
            Math.Abs(quad.Rectangle.Width),
            Math.Abs(quad.Rectangle.Height));

        // A positive thickness draws four strips outside the rectangle and then the fill. The top
        // and bottom strips span width + 2 × thickness to cover the corners, so rect (10, 10, 20,
        // 20) with thickness 2 gives a top strip (8, 8, 24, 2). A negative thickness draws the
        // fill first, then four strips inside its edges, some with negative sizes so they extend
        // back into the rectangle. Strips are quads of thickness 0, so the recursion ends in the
        // fill-only branch. They get an Identity matrix and no rotation.
        if (quad.BorderThickness > 0)
        {
            // Top border
            RenderQuad(new Quad(new RectangleF(rect.X - borderThickness, rect.Y - borderThickness, rect.Width + borderThickness * 2, borderThickness), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Right border
            RenderQuad(new Quad(new RectangleF(rect.X + rect.Width, rect.Y - borderThickness, borderThickness, rect.Height + borderThickness * 2), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Bottom border
            RenderQuad(new Quad(new RectangleF(rect.X - borderThickness, rect.Y + rect.Height, rect.Width + borderThickness * 2, borderThickness), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Left border
            RenderQuad(new Quad(new RectangleF(rect.X - borderThickness, rect.Y - borderThickness, borderThickness, rect.Height + borderThickness * 2), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Render the fill
            mUnitQuad.Render(shaderManager, viewManager, model * modelMatrix, new PolygonRenderOptions(quad.Color));
        }
        else if (quad.BorderThickness < 0)
        {
            // Render the fill
            mUnitQuad.Render(shaderManager, viewManager, model * modelMatrix, new PolygonRenderOptions(quad.Color));
            
            // Top border
            RenderQuad(new Quad(new RectangleF(rect.X, rect.Y, rect.Width, borderThickness), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Right border
            RenderQuad(new Quad(new RectangleF(rect.X + rect.Width, rect.Y, -borderThickness, rect.Height), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Bottom border
            RenderQuad(new Quad(new RectangleF(rect.X + rect.Width, rect.Y + rect.Height, -rect.Width, -borderThickness), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
            
            // Left border
            RenderQuad(new Quad(new RectangleF(rect.X, rect.Y + rect.Height, borderThickness, -rect.Height), quad.ZIndex, quad.ViewType, quad.BorderColor, Color.Empty, 0), shaderManager, viewManager, Matrix4x4.Identity);
        }
        else
        {
            // Zero thickness draws the fill alone.
            mUnitQuad.Render(shaderManager, viewManager, model * modelMatrix, new PolygonRenderOptions(quad.Color));
        }
    }
    
    /// <summary>
    /// Uses the same transform as RenderQuad but draws no border, and leaves the shared triangle's
    /// ViewType unchanged.
    /// </summary>
    internal void RenderTriangle(Triangle triangle, ShaderManager shaderManager, ViewManager viewManager, Matrix4x4 modelMatrix)
    {
        var translation = new Vector2(triangle.Rectangle.Left, triangle.Rectangle.Top) ;
        var scale = new Vector3(triangle.Rectangle.Width, triangle.Rectangle.Height, 1.0f);
        
        var scaleMatrix = Matrix4x4.CreateScale(scale);
        var translationMatrix = Matrix4x4.CreateTranslation(translation.X, translation.Y, 0);
        var rotationMatrix = Matrix4x4.CreateRotationZ((float)GeoCalc.DegreesToRadians(triangle.Rotation), new Vector3(scale.X / 2, scale.Y / 2, 0.0f));
        
        var model = scaleMatrix * rotationMatrix * translationMatrix;

        mUnitTriangle.Render(shaderManager, viewManager, model * modelMatrix, new PolygonRenderOptions(triangle.Color));
    }

    internal void RenderVignette(Vignette vignette, ShaderManager shaderManager, ViewManager viewManager)
    {
        // Vignettes reuse the quad's geometry, which Polygon.RenderVignette stretches over the
        // render area.
        mUnitQuad.RenderVignette(vignette, shaderManager, viewManager);
    }

    internal void RenderCircle(Circle circle, ShaderManager shaderManager, ViewManager viewManager)
    {
        // Circles also reuse the quad's geometry, sized to the circle's bounding square.
        mUnitQuad.RenderCircle(circle, shaderManager, viewManager);
    }

    internal override void Deconstruct()
    {
        // Returns at once when mIsDeconstructed is already set, so the shared shapes are not
        // deconstructed twice.
        if (mIsDeconstructed) return;
        
        mUnitLine.Deconstruct();
        mUnitQuad.Deconstruct();
        base.Deconstruct();
    }
}
