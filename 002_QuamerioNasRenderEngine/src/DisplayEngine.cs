using System.Drawing;
using System.Numerics;
using System.Runtime.CompilerServices;
using Avalonia.Input;
using Avalonia.Threading;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Windowing.Common;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Models;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using Quamerio.Nas.Render.Engine.Views;

namespace Quamerio.Nas.Render.Engine;

/// <summary>
/// Use this class to render <see cref="RenderableElement"/>s, convert between screen points and <see cref="GeoPoint"/>s, and control the view manager.
/// </summary>
public class DisplayEngine : Deconstructable
{
    private const int FRAME_INTERVAL_MS = 100;

    /// <summary>
    /// The minimum version of OpenGL that is required.
    /// </summary>
    private static readonly Version sRequiredOpenGlVersion = new(3, 2);

    private readonly GLControl mGlControl;
    private readonly DispatcherTimer? mFrameTimer;
    private readonly ViewManager mViewManager;
    private readonly ShaderManager mShaderManager;
    private readonly FrameBuffer mFrameBuffer;
    private readonly TextRenderer mTextRenderer;
    private readonly PrimitiveRenderer mPrimitiveRenderer;
    private readonly List<RenderInstruction> mRenderInstructions = [];
    private readonly Dictionary<FontSizePair, Size> mSymbolSizes = [];
    private readonly bool mEnableAntiAliasing;

    /// <summary>
    /// Gets the visual element that is being rendered.
    /// </summary>
    public Avalonia.Visual Visual => mGlControl;

    /// <summary>
    /// The background color to render the display with.
    /// </summary>
    public Color BackgroundColor { get; set; } = Color.Black;

    /// <summary>
    /// The maximum texture size supported by the OpenGL context.
    /// </summary>
    public int MaxTextureSize { get; private set; }

    /// <summary>
    /// Occurs when the display should render. This is where you would call <see cref="Render(RenderableElement, IRenderOptions?)"/>.
    /// </summary>
    public event Action? OnRender;

    /// <summary>
    /// Occurs when the display wants to render a frame.
    /// </summary>
    public event Action? RenderRequested;

    /// <summary>
    /// A global offset to add to every world point.
    /// </summary>
    private Vector2 WorldOffset => mViewManager.WorldOffset;

    /// <summary>
    /// A cached value of the scale factor. This should be set to <see cref="WindowScaleFactor"/> at the beginning of
    /// the frame.
    /// </summary>
    private double mScale = 1d;

    /// <summary>
    /// The size of the display in pixels.
    /// </summary>
    public Size Size => mViewManager.Size;

    /// <summary>
    /// The size to render into.
    /// </summary>
    public Size RenderSize => mViewManager.RenderSize;

    /// <summary>
    /// The location of the display on the screen.
    /// </summary>
    public Point ScreenLocation => mGlControl.PointToScreen(Point.Empty);

    /// <summary>
    /// Gets a multiplier that relates physical pixels to (physical) points.
    ///
    /// See https://github.com/AvaloniaUI/Avalonia/wiki/ScreenAPI
    /// </summary>
    public double WindowScaleFactor => mGlControl.DeviceDpi / 96d;

    /// <summary>
    /// Gets whether the GL screen is focused.
    /// </summary>
    public bool HasKeyboardFocus => ((InputElement)mGlControl).IsFocused;

    /// <summary>
    /// Creates a display engine for the given GL control with the given settings.
    /// </summary>
    /// <param name="glControl">The GL control that will be rendered into.</param>
    /// <param name="settings">The settings that determine whether to use antialiasing and frame timer.</param>
    /// <param name="mainScreenSize">The size of the main screen, if any.</param>
    public DisplayEngine(GLControl glControl, IEngineSettings settings, Size? mainScreenSize)
    {
        mGlControl = glControl;

        // This size is captured before the view manager exists and is in control units, not device
        // pixels.
        var size = new Size(mGlControl.Width, mGlControl.Height);
        // The GL context must be current and checked before any GL resources are created below.
        // This also fills MaxTextureSize.
        InitializeOpenGl();

        mViewManager = new ViewManager(size, settings, WindowScaleFactor, mainScreenSize);
        mShaderManager = new ShaderManager();
        mFrameBuffer = new FrameBuffer(RenderSize);
        mTextRenderer = new TextRenderer();
        mPrimitiveRenderer = new PrimitiveRenderer(ConstructUnitLine(), ConstructUnitQuad(), ConstructUnitTriangle());

        mEnableAntiAliasing = settings.DisplayType.EnableAntiAliasing();

        ((Avalonia.Controls.Control)glControl).SizeChanged += Handle_SizeChanged;

        // Only display types that use the frame timer hook Paint, so other types render only
        // through RenderRequested.
        if (settings.DisplayType.UsesFrameTimer())
        {
            glControl.Paint += Handle_Render;

            // The timer invalidates the control every 100 ms, which gives a redraw rate of about
            // 10 frames per second.
            mFrameTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(FRAME_INTERVAL_MS)
            };

            mFrameTimer.Tick += FrameTimer_Tick;
            mFrameTimer.Start();
        }
    }

    /// <summary>
    /// Initializes OpenGL settings and verifies that the current GL context is valid.
    /// </summary>
    private void InitializeOpenGl()
    {
        // GL queries read from the current context, so it is made current before the version
        // check.
        MakeCurrent();

        GL.GetInteger(GetPName.MajorVersion, out var major);
        GL.GetInteger(GetPName.MinorVersion, out var minor);

        // This throws if the context is older than OpenGL 3.2, before any resource is built.
        if (new Version(major, minor) < sRequiredOpenGlVersion)
            throw new ApplicationException($"OpenGL version {sRequiredOpenGlVersion} or greater is required. Found version {major}.{minor}.");

        GL.GetInteger(GetPName.MaxTextureSize, out var maxSize);
        MaxTextureSize = maxSize;

        // Blending uses straight alpha. The depth test uses less-or-equal so that elements at the
        // same depth still pass.
        GL.Enable(EnableCap.Multisample);
        GL.DepthFunc(DepthFunction.Lequal);
        GL.Enable(EnableCap.Blend);
        GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactor.OneMinusSrcAlpha);
    }

    /// <summary>
    /// Triggers a render event.
    /// </summary>
    private void FrameTimer_Tick(object? sender, EventArgs e)
        => UpdateDisplay();

    /// <summary>
    /// Triggers a render event by re-rendering the display.
    /// </summary>
    public void UpdateDisplay()
    {
        // This returns after teardown so a pending timer tick or request cannot touch released GL
        // objects.
        if (mIsDeconstructed)
            return;

        // RenderRequested fires only when no frame timer exists. In that mode the owner is
        // expected to drive rendering, while with a timer the Paint handler does it.
        if (mFrameTimer is null)
            RenderRequested?.Invoke();
        mGlControl.Invalidate();
    }

    private LineStrip ConstructUnitLine()
    {
        var buffer = new List<Vector2>(2);
        buffer.Add(Vector2.Zero);
        buffer.Add(Vector2.UnitX);
        return ConstructLineStrip(buffer, 0, ViewType.Screen);
    }

    public LineStrip ConstructLineStrip(GeoJSON.Text.Geometry.LineString geoJsonLineString, double zIndex, double thickness = 1, LineStyle style = LineStyle.Solid, Color color = default)
    {
        // GeoJSON coordinates are only offset here, with no GeoPointToVector step, unlike the
        // GeoPoint overloads.
        var points = geoJsonLineString.Coordinates.Select(p => p.Offset(WorldOffset)).ToList();
        return ConstructLineStrip(points, zIndex, ViewType.World, thickness, style, color);
    }

    public LineStrip ConstructLineStrip(List<PointF> points, double zIndex, double thickness = 1, LineStyle style = LineStyle.Solid, Color color = default, bool renderToMainScreen = false)
    {
        var buffer = points.Select(p => p.PointToVector()).ToList();
        var viewType = renderToMainScreen ? ViewType.MainScreen : ViewType.Screen;
        return ConstructLineStrip(buffer, zIndex, viewType, thickness, style, color);
    }

    public LineStrip ConstructLineStrip(List<GeoPoint> geoPoints, double zIndex, double thickness = 1, LineStyle style = LineStyle.Solid, Color color = default)
    {
        // Points already centred at the origin are not shifted by the world offset.
        var isCenteredAtOrigin = RenderUtils.IsCenteredAtOrigin(geoPoints);
        var points = geoPoints.Select(p =>
            p.Offset(isCenteredAtOrigin ? Vector2.Zero : WorldOffset)
            .GeoPointToVector()).ToList();
        return ConstructLineStrip(points, zIndex, ViewType.World, thickness, style, color);
    }

    private LineStrip ConstructLineStrip(List<Vector2> points, double zIndex, ViewType viewType, double thickness = 1, LineStyle style = LineStyle.Solid, Color color = default)
    {
        // The GL context is made current before any constructor that may create GL buffers.
        MakeCurrent();

        var buffers = new List<List<Vector2>>(1);
        buffers.Add(points);
        return new LineStrip(buffers, zIndex, viewType, thickness, style, color);
    }

    public LineStrip ConstructMultiLineStrip(List<List<GeoPoint>> geoPoints, double zIndex, double thickness = 1, LineStyle style = LineStyle.Solid, Color color = default)
    {
        var buffers = new List<List<Vector2>>();
        foreach (var points in geoPoints)
        {
            var buffer = points.Select(p => p.Offset(WorldOffset).GeoPointToVector()).ToList();
            buffers.Add(buffer);
        }

        MakeCurrent();
        return new LineStrip(buffers, zIndex, ViewType.World, thickness, style, color);
    }

    private Polygon ConstructUnitQuad()
    {
        var buffers = new List<List<List<Vector2>>>(1);
        buffers.Add([[
            Vector2.Zero,
            Vector2.UnitX,
            Vector2.One,
            Vector2.UnitY
        ]]);

        return ConstructPolygon(buffers, 0, ViewType.Screen);
    }

    private Polygon ConstructUnitTriangle()
    {
        var buffers = new List<List<List<Vector2>>>(1);
        buffers.Add([[
            Vector2.Zero,
            Vector2.UnitX,
            Vector2.One
        ]]);

        return ConstructPolygon(buffers, 0, ViewType.Screen);
    }

    public Polygon ConstructPolygon(List<GeoPoint> geoPoints, double zIndex, Color color = default, byte[]? pixels = null, Size? imageSize = null)
    {
        var isCenteredAtOrigin = RenderUtils.IsCenteredAtOrigin(geoPoints);
        var points = geoPoints.Select(p => p.Offset(isCenteredAtOrigin ? Vector2.Zero : WorldOffset).GeoPointToVector()).ToList();
        var polygons = new List<List<Vector2>>(1);
        polygons.Add(points);

        List<List<List<Vector2>>> all = new(1);
        all.Add(polygons);

        return ConstructPolygon(all, zIndex, ViewType.World, color, pixels, imageSize);
    }

    public Polygon ConstructPolygon(List<List<List<GeoPoint>>> geoPoints, double zIndex, Color color = default, byte[]? pixels = null, Size? imageSize = null)
    {
        var buffers = new List<List<List<Vector2>>>();
        foreach (var polygon in geoPoints)
        {
            var pBuffer = new List<List<Vector2>>();
            foreach (var points in polygon)
            {
                var buffer = points.Select(p => p.Offset(WorldOffset).GeoPointToVector()).ToList();
                pBuffer.Add(buffer);
            }
            buffers.Add(pBuffer);
        }
        return ConstructPolygon(buffers, zIndex, ViewType.World, color, pixels, imageSize);
    }

    public Polygon ConstructPolygon(GeoJSON.Text.Geometry.Polygon geoJsonPolygon, double zIndex, Color color = default, byte[]? pixels = null, Size? imageSize = null)
    {
        var buffers = new List<List<Vector2>>();
        foreach (var polygon in geoJsonPolygon.Coordinates)
        {
            var buffer = polygon.Coordinates.Select(p => p.Offset(WorldOffset)).ToList();
            buffers.Add(buffer);
        }

        List<List<List<Vector2>>> all = new(1);
        all.Add(buffers);

        return ConstructPolygon(all, zIndex, ViewType.World, color, pixels, imageSize);
    }

    private Polygon ConstructPolygon(List<List<List<Vector2>>> polygons, double zIndex, ViewType viewType, Color color = default, byte[]? pixels = null, Size? imageSize = null)
    {
        MakeCurrent();
        return new Polygon(polygons, zIndex, viewType, color, pixels, imageSize);
    }

    public PolygonGeometry PrepareGeometry(List<List<List<GeoPoint>>> geoPoints)
    {
        var buffers = new List<List<List<Vector2>>>();
        foreach (var polygon in geoPoints)
        {
            var pBuffer = new List<List<Vector2>>();
            foreach (var points in polygon)
            {
                var buffer = points.Select(p => p.Offset(WorldOffset).GeoPointToVector()).ToList();
                pBuffer.Add(buffer);
            }
            buffers.Add(pBuffer);
        }

        return Polygon.Tessellate(buffers);
    }

    public Polygon ConstructPolygon(PolygonGeometry geometry, double zIndex, Color color = default, byte[]? pixels = null, Size? imageSize = null)
    {
        MakeCurrent();
        return new Polygon(geometry, zIndex, ViewType.World, color, pixels, imageSize);
    }

    public WorldImagery ConstructWorldImagery(PointF bottomLeft, PointF topRight, Size imageSize, byte[] pixels, double zIndex, bool isHighRes)
    {
        MakeCurrent();
        return new WorldImagery(bottomLeft, topRight, imageSize, pixels, zIndex, isHighRes, WorldOffset);
    }

    /// <summary>
    /// Queues a <see cref="Triangle"/> to be rendered on this frame.
    /// </summary>
    /// <param name="rectangle">The region on the screen to render the triangle inside.</param>
    /// <param name="zIndex">The z coordinate at which to position the triangle.</param>
    /// <param name="fillColor">The triangle's fill color.</param>
    /// <param name="rotation">The rotation of the triangle, in degrees.</param>
    public void RenderTriangle(RectangleF rectangle, double zIndex, Color fillColor = default, double rotation = 0)
    {
        var element = new Triangle(rectangle, zIndex, ViewType.Screen, fillColor, rotation);

        this.Render(element);
    }

    /// <summary>
    /// Queues a <see cref="Quad"/> to be rendered on this frame.
    /// </summary>
    /// <param name="rectangle">The region to render the quad in.</param>
    /// <param name="zIndex">The z coordinate at which to render the quad.</param>
    /// <param name="fillColor">The quad's fill color.</param>
    /// <param name="borderColor">The quad's border color.</param>
    /// <param name="borderThickness">The quad's border width, in pixels.</param>
    /// <param name="rotation">The rotation of the quad, in degrees.</param>
    /// <param name="renderToMainScreen">Whether to render this quad to the main screen.</param>
    public void RenderQuad(RectangleF rectangle, double zIndex, Color fillColor = default, Color borderColor = default, int borderThickness = 0, double rotation = 0, bool renderToMainScreen = false)
    {
        var viewType = renderToMainScreen ? ViewType.MainScreen : ViewType.Screen;
        var element = new Quad(rectangle, zIndex, viewType, fillColor, borderColor, borderThickness, rotation);
        this.Render(element);
    }

    public void RenderQuad(GeoPoint geoPoint, SizeF sizeInFeet, double zIndex, Color fillColor)
    {
        var size = new SizeF(FeetToPixels(sizeInFeet.Width), FeetToPixels(sizeInFeet.Height));
        var location = GeoPointToPointToVector(geoPoint);

        // The rectangle is centred on the origin, then translated to the projected point, so the
        // quad sits centred on the geo point.
        var rect = new RectangleF(new PointF(-size.Width / 2f, -size.Height / 2f), size);
        var element = new Quad(rect, zIndex, ViewType.Screen, fillColor, default, 0, 0);

        Render(element, location);
    }

    public void RenderVignette(PointF center, double innerRadius, double outerRadius, double zIndex, Color color)
    {
        var element = new Vignette(center.PointToVector(), innerRadius, outerRadius, zIndex, color);
        this.Render(element);
    }

    public void RenderCircle(PointF center, double zIndex, Color color, double radius = 1)
    {
        var element = new Circle(center.PointToVector(), radius, zIndex, color, Color.Transparent);

        Render(element);
    }

    public void RenderCircle(GeoPoint center, double radiusInNm, double zIndex, Color color)
    {
        // The radius is converted at 6076 ft per nautical mile. For example, 2 nm becomes 12152 ft
        // before being turned into pixels.
        var radiusInFeet = radiusInNm * 6076d;
        var radiusInPixels = FeetToPixels(radiusInFeet);

        var element = new Circle(GeoPointToPointToVector(center), radiusInPixels, zIndex, color, Color.Transparent);

        Render(element);
    }

    public void RenderCircle(GeoPoint center, double radiusInNm, double zIndex, Color color, Color borderColor)
    {
        var radiusInFeet = radiusInNm * 6076d;
        var radiusInPixels = FeetToPixels(radiusInFeet);

        var element = new Circle(GeoPointToPointToVector(center), radiusInPixels, zIndex, color, borderColor);

        Render(element);
    }

    /// <summary>
    /// Queues a <see cref="Line"/> to be rendered on this frame.
    /// </summary>
    /// <param name="point1">The starting point of the line.</param>
    /// <param name="point2">The ending point of the line.</param>
    /// <param name="zIndex">The z coordinate at which to put the line.</param>
    /// <param name="color">The line's color.</param>
    /// <param name="thickness">The line's thickness, in pixels.</param>
    /// <param name="style">The style of the line.</param>
    /// <param name="mask">The rectangle on the screen that the line will be clipped to.</param>
    public void RenderLine(GeoPoint point1, GeoPoint point2, double zIndex, Color color, double thickness = 1, LineStyle style = LineStyle.Solid, RectangleF? mask = null)
    {
        var element = new Line(GeoPointToPointToVector(point1), GeoPointToPointToVector(point2), zIndex, ViewType.World, color, thickness, style, mask);
        this.Render(element);
    }

    /// <inheritdoc cref="RenderLine(GeoPoint, GeoPoint, double, Color, double, LineStyle, RectangleF?)"/>
    public void RenderLine(PointF point1, PointF point2, double zIndex, Color color, double thickness = 1, LineStyle style = LineStyle.Solid, bool renderToMainScreen = false, RectangleF? mask = null)
    {
        var viewType = renderToMainScreen ? ViewType.MainScreen : ViewType.Screen;
        var element = new Line(point1.PointToVector(), point2.PointToVector(), zIndex, viewType, color, thickness, style, mask);

        this.Render(element);
    }

    public void RenderHorizontalLine(PointF point, int length, double zIndex, Color color, double thickness = 1, LineStyle style = LineStyle.Solid, RectangleF? mask = null)
    {
        var element = new Line(point.PointToVector(), new PointF(point.X + length, point.Y).PointToVector(), zIndex, ViewType.Screen, color, thickness, style, mask);

        this.Render(element);
    }

    public void RenderVerticalLine(PointF point, int length, double zIndex, Color color, double thickness = 1, LineStyle style = LineStyle.Solid, RectangleF? mask = null)
    {
        var element = new Line(point.PointToVector(), new PointF(point.X, point.Y + length).PointToVector(), zIndex, ViewType.Screen, color, thickness, style, mask);

        this.Render(element);
    }

    public void RenderDashedLine(GeoPoint start, GeoPoint end, double zIndex, double dashWidth, double gapWidth, double longitudeScalingFactor, Color color, double thickness = 1)
    {
        // Equal endpoints return early, before any bearing is taken between identical points.
        if (start.Equals(end))
            return;

        var currentPoint = start;
        GeoPoint nextPoint;

        var bearing = start.BearingTo(end, longitudeScalingFactor);
        var done = false;

        // The line is walked in steps of a dash plus a gap along the initial bearing. The loop
        // exits when the remaining distance is shorter than a dash, in which case a final short
        // dash is drawn to the end. It also exits when the remainder after a dash is shorter than
        // a gap.
        do
        {
            var distance = currentPoint.DistanceTo(end, longitudeScalingFactor);

            // The final dash is cut short so it ends exactly on the end point instead of
            // overshooting it.
            if (distance < dashWidth)
            {
                nextPoint = end;
                done = true;
                RenderLine(currentPoint, nextPoint, zIndex, color, thickness);
            }
            else
            {
                nextPoint = currentPoint.AddVector(dashWidth, bearing, longitudeScalingFactor);
                RenderLine(currentPoint, nextPoint, zIndex, color, thickness);

                distance = nextPoint.DistanceTo(end, longitudeScalingFactor);

                if (distance < gapWidth)
                    done = true;
                else
                    currentPoint = nextPoint.AddVector(gapWidth, bearing, longitudeScalingFactor);
            }
        } while (!done);
    }

    public void RenderLineStrip(List<GeoPoint> points, double zIndex, Color color, int thickness = 1, LineStyle style = LineStyle.Solid, bool closed = false)
    {
        // Fewer than two points draw nothing. The closing segment is added only when there are at
        // least two points.
        for (var i = 0; i < points.Count - 1; i++)
            Render(new Line(GeoPointToPointToVector(points[i]), GeoPointToPointToVector(points[i + 1]), zIndex, ViewType.World, color, thickness, style));

        if (closed && points.Count >= 2)
            Render(new Line(GeoPointToPointToVector(points[^1]), GeoPointToPointToVector(points[0]), zIndex, ViewType.World, color, thickness, style));
    }

    public void RenderText(string text, Color color, Point location, double zIndex, FontType fontType, int fontSize, bool renderToMainScreen = false)
        => RenderText(new TextFragment(text, color, default), location, zIndex, fontType, fontSize, renderToMainScreen);

    public void RenderText(TextFragment fragment, Point location, double zIndex, FontType fontType, int fontSize, bool renderToMainScreen = false)
        => RenderText(new TextBlock(fragment), location, zIndex, fontType, fontSize, renderToMainScreen);

    public void RenderText(TextBlock textBlock, Point location, double zIndex, FontType fontType, int fontSize, bool renderToMainScreen = false)
    {
        var textElements = new List<TextElement>(1)
        {
            new(textBlock, location)
        };
        RenderText(textElements, zIndex, fontType, fontSize, renderToMainScreen);
    }

    public void RenderText(List<TextElement> textElements, double zIndex, FontType fontType, int fontSize, bool renderToMainScreen = false)
    {
        var textElement = new Text(textElements.Select((t, i) => new LocatedTextBlock(t.TextBlock, t.Position.PointToVector())), zIndex, fontType, fontSize, renderToMainScreen);

        var instruction = new RenderInstruction(textElement, Matrix4x4.Identity);
        mRenderInstructions.Add(instruction);
    }

    public void RenderText(TextFragment textFragment, GeoPoint geoPoint, double zIndex, FontType fontType)
        => RenderText(new TextBlock(textFragment), geoPoint, zIndex, fontType);

    public void RenderText(TextBlock textBlock, GeoPoint geoPoint, double zIndex, FontType fontType)
    {
        // Only these two fonts are accepted here, and the fixed size 7 below is used for both.
        if (fontType != FontType.Asdex && fontType != FontType.SaabSaid)
            throw new ArgumentException("FontType does not have a mega font size", nameof(fontType));
        var fontSize = 7;

        var textSize = MeasureText(textBlock, fontType, fontSize);

        double primaryCharPixelWidth = GetCharSize(fontType, fontSize).Width;
        // This gives a text scale where one character of the primary font covers 0.3 times its own
        // pixel width measured as feet on the ground. The text therefore grows and shrinks with
        // the range. For example, an 8 px wide char where FeetToPixels(8) = 40 gives 40 * 0.3 / 8
        // = 1.5.
        var scaleFactor = FeetToPixels(primaryCharPixelWidth) * 0.3 / primaryCharPixelWidth;

        var location = GeoPointToPointToVector(geoPoint);
        // This offset is half of the scaled text size, so the block ends up centred on the geo
        // point rather than having its corner there.
        location -= new Vector2(textSize.Width / 2 * (float)scaleFactor, textSize.Height / 2 * (float)scaleFactor);

        var locatedBlock = new LocatedTextBlock(textBlock, Vector2.Zero);
        var asdexText = new Text([locatedBlock], zIndex, fontType, fontSize, false);

        Render(asdexText, location, scaleFactor);
    }

    public void RenderSymbol(int symbol, GeoPoint geoPoint, double zIndex, FontType symbolFont, Color color, int fontSize = 1)
    {
        var point = (PointF)GeoPointToPoint(geoPoint);
        RenderSymbol(symbol, point, zIndex, symbolFont, color, fontSize);
    }

    public void RenderSymbol(int symbol, IEnumerable<GeoPoint> geoPoints, double zIndex, FontType symbolFont, Color color, int fontSize = 1)
    {
        var symbolPoints = geoPoints.Select(p => new SymbolSpec(symbol, (PointF)GeoPointToPoint(p), color));
        RenderSymbol(symbolPoints, zIndex, symbolFont, fontSize);
    }

    public void RenderSymbol(int symbol, PointF location, double zIndex, FontType symbolFont, Color color, int fontSize = 1)
        => RenderSymbol([new(symbol, location, color)], zIndex, symbolFont, fontSize);

    public void RenderSymbol(IEnumerable<SymbolSpec> symbols, double zIndex, FontType symbolFont, int fontSize = 1)
    {
        var textElements = new List<TextElement>();
        var pair = new FontSizePair(symbolFont, fontSize);
        foreach (var spec in symbols)
        {
            var text = ((char)spec.Symbol).ToString();
            // The size is cached per font and size pair only, not per symbol character. Every
            // symbol in a pair is therefore centred using the size measured for whichever symbol
            // was measured first.
            if (!mSymbolSizes.TryGetValue(pair, out var size))
            {
                size = MeasureText(text, symbolFont, fontSize);
                mSymbolSizes.Add(pair, size);
            }
            // This subtracts half the cached size so the glyph is centred on the requested point.
            var adjustedLocation = new PointF(spec.Location.X - size.Width / 2, spec.Location.Y - size.Height / 2);
            textElements.Add(TextElement.Create(text, spec.Color, adjustedLocation));
        }
        RenderText(textElements, zIndex, symbolFont, fontSize);
    }

    /// <summary>
    /// Queues a <see cref="RenderableElement"/> to be rendered on this frame at a given <see cref="GeoPoint"/>.
    /// </summary>
    /// <param name="element">The element to render.</param>
    /// <param name="geoPoint">The point to render the element at.</param>
    /// <param name="rotation">The rotation to render the element at, in degrees.</param>
    /// <param name="scaleFactor">The scale factor to render the element at.</param>
    /// <param name="rotateWithWorld">Whether to keep the object's rotation relative to the world.</param>
    /// <param name="options">The render options to use.</param>
    public void RenderAtGeoPoint(RenderableElement element, GeoPoint geoPoint, double rotation = 0, double scaleFactor = 1, bool rotateWithWorld = true, IRenderOptions? options = null)
    {
        if (element.ViewType != ViewType.World)
            throw new ArgumentException("Element must be rendered in the world view", nameof(element));

        RenderWorldElementAtGeoPoint(element, geoPoint, rotation, scaleFactor, rotateWithWorld, options);
    }

    private void RenderWorldElementAtGeoPoint(RenderableElement element, GeoPoint geoPoint, double rotation, double scaleFactor, bool rotateWithWorld, IRenderOptions? options)
    {
        // When rotateWithWorld is true, no view rotation is added and the element turns with the
        // map. Otherwise the view rotation is folded in so the element keeps its own on-screen
        // orientation.
        var worldRotation = rotateWithWorld ? 0 : mViewManager.Rotation;

        // The angle is negated because headings run clockwise while CreateRotationZ turns
        // counterclockwise.
        var rotMatrix = Matrix4x4.CreateRotationZ(-(float)GeoCalc.DegreesToRadians(rotation + worldRotation));
        var transMatrix = Matrix4x4.CreateTranslation(new Vector3(geoPoint.Offset(WorldOffset).GeoPointToVector(), 0));
        // X is divided by LongitudeScaleFactor to undo the world view's longitude compression. For
        // example, with a factor of 0.5 and a scaleFactor of 1, X is scaled by 2 while Y and Z
        // stay at 1.
        var scaleMatrix = Matrix4x4.CreateScale((float)(scaleFactor / mViewManager.LongitudeScaleFactor), (float)scaleFactor, (float)scaleFactor);

        // System.Numerics uses row vectors, so this product applies rotation first, then the
        // scale, then the translation to the geo point. The rotation is applied before the X axis
        // is divided by the longitude scale factor, so the element is stretched east-west in its
        // world frame and ends up square on screen after the world projection.
        var finalMatrix = rotMatrix * scaleMatrix * transMatrix;

        var instruction = new RenderInstruction(element, finalMatrix, options);
        mRenderInstructions.Add(instruction);
    }

    /// <summary>
    /// Queues a <see cref="RenderableElement"/> to be rendered on this frame.
    /// </summary>
    /// <param name="element">The element to render.</param>
    /// <param name="options">The render options to use.</param>
    public void Render(RenderableElement element, IRenderOptions? options = null)
    {
        var instruction = new RenderInstruction(element, Matrix4x4.Identity, options);
        mRenderInstructions.Add(instruction);
    }

    /// <summary>
    /// Queues a <see cref="RenderableElement"/> to be rendered at a given pixel translation.
    /// </summary>
    /// <param name="element">The element to render.</param>
    /// <param name="translation">The translation to apply.</param>
    /// <param name="scale">The scaling factor to apply.</param>
    /// <param name="rotation">The rotation to apply, in degrees.</param>
    /// <param name="options">The render options to use.</param>
    public void Render(RenderableElement element, Vector2 translation, double scale = 1, double rotation = 0, IRenderOptions? options = null)
    {
        var scaleMatrix = Matrix4x4.CreateScale((float)scale);
        var rotMatrix = Matrix4x4.CreateRotationZ((float)GeoCalc.DegreesToRadians(rotation));
        var transMatrix = Matrix4x4.CreateTranslation(translation.X, translation.Y, 0);

        //Order matters below. First create our scale, rotate, and translate matrices and multiply them together in that order.
        var finalMatrix = scaleMatrix * rotMatrix * transMatrix;

        var instruction = new RenderInstruction(element, finalMatrix, options);
        mRenderInstructions.Add(instruction);
    }

    /// <summary>
    /// The callback for when the GL control is rendered.
    /// </summary>
    internal void Handle_Render(object? sender, FrameEventArgs e)
    {
        // The DPI scale is read once per frame and pushed to the view manager only when it
        // changes. The resize handler relies on this cached value.
        var scaleFactor = WindowScaleFactor;
        if (mScale != scaleFactor)
        {
            mScale = scaleFactor;
            mViewManager.Scale = mScale;
        }

        // Instructions are cleared before OnRender so only elements queued during this frame are
        // drawn.
        mRenderInstructions.Clear();

        MakeCurrent();
        // Depth testing is enabled only while OnRender queues work. It is then disabled before the
        // queued elements are drawn, so draw order comes from the z sort, not the depth buffer.
        GL.Enable(EnableCap.DepthTest);
        OnRender?.Invoke();
        GL.Disable(EnableCap.DepthTest);

        RenderElements();
    }

    public void RenderElements()
    {
        var prevFrameBufferBinding = 0;
        MakeCurrent();

        // Alpha is forced to 1 so the background is always opaque, whatever the color's alpha.
        GL.ClearColor(BackgroundColor.R / 255f, BackgroundColor.G / 255f, BackgroundColor.B / 255f, 1f);

        // With anti-aliasing on, drawing goes into an offscreen frame buffer. The binding that was
        // active before is saved so the frame buffer can resolve back into it.
        if (mEnableAntiAliasing)
        {
            prevFrameBufferBinding = GL.GetInteger(GetPName.DrawFramebufferBinding);
            GL.BindFramebuffer(FramebufferTarget.DrawFramebuffer, mFrameBuffer.FrameBufferHandle);
        }

        GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

        // Instructions are drawn in ascending z order, with the per-call options' z index
        // overriding the element's own. OrderBy is a stable sort, so elements with equal z keep
        // the order they were queued in. The order is materialized with ToList before drawing.
        mRenderInstructions
            .OrderBy(i => i.Options?.ZIndex ?? i.Element.ZIndex)
            .ToList()
            .ForEach(i => i.Element.Render(mShaderManager, mViewManager, mTextRenderer, mPrimitiveRenderer,
                i.ModelMatrix, i.Options));

        if (mEnableAntiAliasing)
            mFrameBuffer.Render(mViewManager, prevFrameBufferBinding);

        mGlControl.SwapBuffers();

        // Instructions are cleared again after drawing, so a direct call to this method cannot
        // draw the same queue twice.
        mRenderInstructions.Clear();
    }

    /// <summary>
    /// The callback for when the GL control is resized.
    /// </summary>
    public void Handle_SizeChanged(object? sender, Avalonia.Controls.SizeChangedEventArgs e)
    {
        var size = new Size(mGlControl.Width, mGlControl.Height);
        // The view size is in logical units, while the buffer is sized in device pixels using the
        // current window scale factor.
        var scaleFactor = WindowScaleFactor;
        var bufferSize = new Size((int)(mGlControl.Width * scaleFactor), (int)(mGlControl.Height * scaleFactor));
        MakeCurrent();
        mViewManager.Size = size;
        mFrameBuffer.Resize(bufferSize);
    }

    /// <summary>
    /// Sets the main screen size and offset to use for the <see cref="ViewType.MainScreen"/> view type.
    /// </summary>
    /// <param name="size">The size of the main screen, in pixels.</param>
    /// <param name="offset">The offset of the main screen.</param>
    public void SetMainScreen(Size size, Vector2 offset)
    {
        MakeCurrent();
        // The offset arrives in logical units and is converted to device pixels before reaching
        // the view manager.
        offset *= (float)WindowScaleFactor;
        mViewManager.SetMainScreen(size, offset);
    }

    /// <summary>
    /// Rotates the view.
    /// </summary>
    public void Rotate(IEngineSettings settings, bool rotateRight)
    {
        // Each call changes the rotation by exactly one degree, wrapped into the range 0 to 359.
        var rotation = settings.Rotation + (rotateRight ? 1 : -1);
        if (rotation >= 360)
            rotation -= 360;
        else if (rotation < 0)
            rotation += 360;

        settings.Rotation = rotation;

        MakeCurrent();
        mViewManager.Rotation = settings.Rotation;
        UpdateDisplay();
    }

    /// <summary>
    /// Sets the view rotation.
    /// </summary>
    public void SetRotation(IEngineSettings settings, double heading)
    {
        settings.Rotation = heading;
        MakeCurrent();
        mViewManager.Rotation = settings.Rotation;
        UpdateDisplay();
    }

    /// <summary>
    /// Changes the zoom level of the view.
    /// </summary>
    /// <param name="delta">The amount of miles by which to change the range.</param>
    public void IncrementalZoom(IEngineSettings settings, double delta)
    {
        // The range is kept inside the display type's own minimum and maximum.
        settings.Range = Math.Clamp(settings.Range + delta, settings.DisplayType.MinRange(), settings.DisplayType.MaxRange());

        MakeCurrent();
        mViewManager.Range = settings.Range;
        UpdateDisplay();
    }

    /// <summary>
    /// Changes the zoom level of the view while moving the specified point closer to or farther from the view center.
    /// </summary>
    /// <param name="delta">The amount of miles by which to change the range.</param>
    /// <param name="point">The screen point to zoom to, relative to this view.</param>
    public void ZoomToPoint(IEngineSettings settings, double delta, Point point)
    {
        // 1) A direction relative to screen center from a hypothetical origin position.

        var origin = PointToGeoPoint(point);
        // A single longitude scaling is taken at the cursor's geo point. It is used for the
        // bearing, the distance and the offset, so all three are computed the same way.
        var scaling = GeoCalc.LongitudeScalingFactor(origin);
        var degrees = origin.BearingTo(settings.Center, scaling);

        // 2) A percent change in zoom

        var distance = origin.DistanceTo(settings.Center, scaling);

        var range = Math.Clamp(settings.Range + delta, settings.DisplayType.MinRange(), settings.DisplayType.MaxRange());

        // If clamping leaves the range unchanged, the method returns here and the center is not
        // moved.
        if (range.DEquals(settings.Range))
            return;

        // Negative deltas represent zooming in
        var percentChange = range / settings.Range;

        var distanceNeeded = distance * percentChange;

        settings.Range = range;
        settings.Center = origin.AddVector(distanceNeeded, degrees, scaling);
        MakeCurrent();
        mViewManager.Range = settings.Range;
        mViewManager.Center = settings.Center;
        UpdateDisplay();
    }

    /// <summary>
    /// Sets the view center to the given screen point.
    /// </summary>
    public void SetCenter(IEngineSettings settings, Point point)
        => SetCenter(settings, PointToGeoPoint(point));

    /// <summary>
    /// Sets the view center to the given geographic point.
    /// </summary>
    public void SetCenter(IEngineSettings settings, GeoPoint loc)
    {
        // Latitude is clamped to -90 to 90 and longitude to -180 to 180. These are clamps, not
        // wraps, so a longitude past 180 stops at 180.
        if (loc.Lat < -90)
            loc = new GeoPoint(-90, loc.Lon);
        else if (loc.Lat > 90)
            loc = new GeoPoint(90, loc.Lon);

        if (loc.Lon < -180)
            loc = new GeoPoint(loc.Lat, -180);
        else if (loc.Lon > 180)
            loc = new GeoPoint(loc.Lat, 180);

        settings.Center = loc;
        MakeCurrent();
        mViewManager.Center = settings.Center;
        UpdateDisplay();
    }

    /// <summary>
    /// Sets the view range.
    /// </summary>
    public void SetRange(IEngineSettings settings, double range)
    {
        settings.Range = range;
        MakeCurrent();
        mViewManager.Range = settings.Range;
        UpdateDisplay();
    }

    /// <summary>
    /// Gets the pixel dimensions of a single character using the given font type and size.
    /// The returned <see cref="Size"/> is useful for creating monospace layouts.
    /// </summary>
    /// <param name="fontType">The font type to use in the calculation.</param>
    /// <param name="fontSize">The font size to use in the calculation.</param>
    /// <returns>The size that an 'A' character will render in, using the given parameters.</returns>
    public Size GetCharSize(FontType fontType, int fontSize)
        => MeasureText(new TextFragment("A"), fontType, fontSize);

    /// <summary>
    /// Gets the pixel width that a character of the given font type will occupy.
    /// </summary>
    /// <param name="fontType">The font type to use in the calculation.</param>
    /// <param name="fontSize">The font size to use in the calculation.</param>
    /// <returns>The horizontal advance, in pixels, of the monospace character.</returns>
    public int GetCharAdvance(FontType fontType, int fontSize)
        => mTextRenderer.GetCharAdvance(fontType, fontSize);

    /// <summary>
    /// Gets the pixel dimensions of a a single non-monospace character using the given font type and size.
    /// </summary>
    /// <param name="fontType">The font type to use in the calculation.</param>
    /// <param name="fontSize">The font size to use in the calculation.</param>
    /// <returns>The size that an <see cref="char"/>.Null character will render in, using the given parameters.</returns>
    public Size GetSymbolSize(FontType fontType, int fontSize)
        => MeasureText(new TextFragment(char.MinValue.ToString()), fontType, fontSize);

    /// <summary>
    /// Gets the horizontal space, in pixels, between two characters that are adjacent.
    /// </summary>
    public int GetFontSpacing(FontType fontType, int fontSize)
    {
        var charWidth = GetCharSize(fontType, fontSize).Width;
        var twiceCharWidth = MeasureText("AA", fontType, fontSize).Width;
        // The spacing is the width of "AA" minus twice the width of "A". For example, if "A" is 7
        // px and "AA" is 15 px, the spacing is 1 px.
        return twiceCharWidth - 2 * charWidth;
    }

    /// <summary>
    /// Gets the horizontal dimension of a string of monospace characters of arbitrary characters.
    /// </summary>
    public int MeasureText(int charLength, FontType fontType, int fontSize)
        => MeasureText(new TextFragment(new string(' ', charLength)), fontType, fontSize).Width;

    /// <summary>
    /// Gets the pixel dimensions of a given string using the given font type and size.
    /// </summary>
    /// <param name="text">The string to measure.</param>
    /// <param name="fontType">The font type to use in the calculation.</param>
    /// <param name="fontSize">The font size to use in the calculation.</param>
    /// <returns>The size that the string will render in, using the given parameters.</returns>
    public Size MeasureText(string text, FontType fontType, int fontSize)
        => MeasureText(new TextFragment(text), fontType, fontSize);

    public Size MeasureText(TextFragment textFragment, FontType fontType, int fontSize)
        => MeasureText(new TextBlock(textFragment), fontType, fontSize);

    public Size MeasureText(List<TextFragment> textFragments, FontType fontType, int fontSize, int lineSpacing = 0)
        => MeasureText(new TextBlock(textFragments, lineSpacing), fontType, fontSize);

    public Size MeasureText(TextBlock textBlock, FontType fontType, int fontSize)
    {
        // Font creation needs the GL context, so it is made current only when the font is not yet
        // loaded.
        if (!mTextRenderer.FontExists(fontType, fontSize))
        {
            MakeCurrent();
            mTextRenderer.GetOrAddFont(fontType, fontSize);
        }
        return mTextRenderer.MeasureText(textBlock, fontType, fontSize);
    }

    /// <summary>
    /// Gets the <see cref="GeoPoint"/> that corresponds to the given pixel coordinate.
    /// </summary>
    public GeoPoint PointToGeoPoint(Point point)
        => mViewManager.PointToGeoPoint(point);


    /// <summary>
    /// Gets the pixel coordinate that corresponds to the given <see cref="GeoPoint"/>.
    /// </summary>
    public Point GeoPointToPoint(GeoPoint geoPoint)
        => mViewManager.GeoPointToPoint(geoPoint);

    /// <summary>
    /// Converts the given point from client coordinates to screen coordinates.
    /// </summary>
    public Point PointToScreen(Point pt)
        => mGlControl.PointToScreen(pt);

    /// <summary>
    /// Converts the given screen point to client coordinates.
    /// </summary>
    public Point PointToClient(Point pt)
        => mGlControl.PointToClient(pt);

    /// <summary>
    /// Converts the given rectangle from client coordinates to screen coordinates.
    /// </summary>
    public Rectangle RectangleToScreen(Rectangle rect) => mGlControl.RectangleToScreen(rect);

    /// <summary>
    /// Converts the given screen rectangle to client coordinates.
    /// </summary>
    public Rectangle RectangleToClient(Rectangle rect) => mGlControl.RectangleToClient(rect);

    /// <summary>
    /// Determines whether the given screen point is occupied by this control.
    /// </summary>
    public bool PointIsOnScreen(Point pt)
        => pt.X > 0 && pt.X <= mGlControl.Size.Width && pt.Y > 0 && pt.Y <= mGlControl.Size.Height;

    /// <summary>
    /// Gets the pixel dimensions of the specified distance in feet, at the current range setting.
    /// </summary>
    /// <param name="feet">The distance to convert to pixels, in feet.</param>
    /// <returns>The number of pixels that the given number of feet is equal to.</returns>
    public int FeetToPixels(double feet) => mViewManager.FeetToPixels(feet);

    /// <summary>
    /// Deconstructs the given element. This should only be used for top-down elements.
    /// </summary>
    public void Deconstruct(RenderableElement element)
    {
        // The element's GL objects must be released while this display's context is current.
        MakeCurrent();
        element.Deconstruct();
    }

    /// <summary>
    /// Converts the given <see cref="GeoPoint"/> to a pixel coordinate vector.
    /// </summary>
    internal Vector2 GeoPointToPointToVector(GeoPoint geoPoint) => ((PointF)GeoPointToPoint(geoPoint)).PointToVector();

    /// <summary>
    /// Makes the current OpenGL context the one for the active display.
    /// </summary>
    private void MakeCurrent() => mGlControl.MakeCurrent();

    /// <summary>
    /// Deconstructs this display engine.
    /// </summary>
    internal override void Deconstruct()
    {
        if (mIsDeconstructed)
            return;

        if (mFrameTimer is not null)
        {
            mFrameTimer.Stop();
            mFrameTimer.Tick -= FrameTimer_Tick;
            mGlControl.Paint -= Handle_Render;
        }
        ((Avalonia.Controls.Control)mGlControl).SizeChanged -= Handle_SizeChanged;

        // The engine's GL-owning helpers are released before the base class marks the engine as
        // deconstructed. After that, UpdateDisplay does nothing.
        MakeCurrent();
        mShaderManager.Deconstruct();
        mFrameBuffer.Deconstruct();
        mPrimitiveRenderer.Deconstruct();
        mTextRenderer.Deconstruct();

        base.Deconstruct();
    }

    private sealed record RenderInstruction(RenderableElement Element, Matrix4x4 ModelMatrix, IRenderOptions? Options = null);
}
