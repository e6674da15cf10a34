/*
 * Checks the OpenGL display engine in DisplayHost's real X11 window. Each fact passes the name of
 * a private static check to DisplayFixture, which runs it inside the isolated load context. The
 * check then does its engine work inside a render pass. One check draws a GeoJSON video map and
 * samples screenshot pixels; the others check projection, range scaling and zooming about a
 * cursor. The checks share DisplayHost.Settings, so any check that changes them restores them
 * afterwards.
 */
using System.Drawing;
using System.Text.Json;
using Avalonia.Threading;
using GeoJSON.Text.Feature;
using GeoJSON.Text.Geometry;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Views;
using Point = System.Drawing.Point;
using Polygon = GeoJSON.Text.Geometry.Polygon;

namespace Quamerio.Nas.Tests.Engine;

/// <summary>
/// The STARS display under test is 400 px square, centred on 40N 75W at a range of 40 nm to the
/// nearer edge: 5 px per nautical mile.
/// </summary>
public class DisplayEngineTests(DisplayFixture display) : IClassFixture<DisplayFixture>
{
    /// <summary>
    /// Only the check's name is passed, because the method has to be found in the copy of this
    /// assembly loaded in the isolated context.
    /// </summary>
    [Fact]
    public void DrawsVideoMapLinesAndFilledConcavePolygon() => display.Run(GetType(), nameof(DrawVideoMap));

    [Fact]
    public void ProjectsGeoPointsByRange() => display.Run(GetType(), nameof(ProjectByRange));

    [Fact]
    public void MeasuresRangeAcrossTheWidthOrToTheNearerEdge() => display.Run(GetType(), nameof(MeasureRange));

    [Fact]
    public void ZoomToPointKeepsTheCursorOnItsGeoPoint() => display.Run(GetType(), nameof(ZoomToPoint));

    /// <summary>
    /// GeoJSON position of a screen offset in pixels from the centre (x right, y down).
    /// </summary>
    private static string Position(int x, int y)
        => FormattableString.Invariant($"[{-75 + (x / 300.0 / Math.Cos(40 * Math.PI / 180))},{40 - (y / 300.0)}]");

    /// <summary>
    /// Wraps a geometry in a GeoJSON Feature with empty properties. The doubled braces are literal
    /// braces in the interpolated string.
    /// </summary>
    private static string Feature(string type, string coordinates)
        => $"{{\"type\":\"Feature\",\"properties\":{{}},\"geometry\":{{\"type\":\"{type}\",\"coordinates\":{coordinates}}}}}";

    private static void DrawVideoMap()
    {
        // A U opening upwards, a straight line and a bent line.
        var u = string.Join(",", new[] { (-120, 20), (-40, 20), (-40, 100), (40, 100), (40, 20), (120, 20), (120, 150), (-120, 150), (-120, 20) }.Select(p => Position(p.Item1, p.Item2)));
        // Position converts pixels to degrees at 300 px per degree (5 px per nm times 60 nm per
        // degree), widens longitude by 1/cos 40°, and negates y because screen y grows downward.
        // The U spans x -120 to 120 and y 20 to 150, with a notch from x -40 to 40 reaching down
        // to y 100.
        var json = "{\"type\":\"FeatureCollection\",\"features\":["
            + Feature("Polygon", $"[[{u}]]") + ","
            + Feature("LineString", $"[{Position(-150, -60)},{Position(150, -60)}]") + ","
            + Feature("LineString", $"[{Position(100, -150)},{Position(100, -100)},{Position(150, -100)}]") + "]}";
        var map = JsonSerializer.Deserialize<FeatureCollection>(json)!;

        // Elements are built inside a render pass, where the GL context is current. Two-point
        // lines are cyan and the bent line is yellow, so the pixel checks can tell them apart.
        var elements = DisplayHost.InRenderPass(engine => map.Features.Select(f => f.Geometry switch
        {
            Polygon polygon => (RenderableElement)engine.ConstructPolygon(polygon, 1, Color.Lime),
            LineString line => engine.ConstructLineStrip(line, 2, 1, LineStyle.Solid, line.Coordinates.Count == 2 ? Color.Cyan : Color.Yellow),
            _ => throw new InvalidDataException(),
        }).ToList());

        void Draw(Render.Engine.DisplayEngine engine) => elements.ForEach(e => engine.Render(e));
        // Draw is hooked to every frame so the elements appear in the screenshot. The finally
        // block unhooks it and frees the elements in one last pass.
        DisplayHost.RenderPass += Draw;
        try
        {
            // The empty passes force several frames, and the sleep gives the last frame time to
            // show before the capture.
            for (var i = 0; i < 3; i++)
                DisplayHost.InRenderPass(_ => 0);
            Thread.Sleep(300);

            // The screenshot covers the whole root window, so the control's screen origin is
            // needed to find its pixels.
            var origin = Dispatcher.UIThread.Invoke(() => Avalonia.VisualExtensions.PointToScreen(DisplayHost.Control, new Avalonia.Point(0, 0)));
            var (rgb, width) = DisplayHost.Screenshot();
            Color At(int x, int y)
            {
                // Pixel (x, y) from the centre sits in row origin.Y + 200 + y and column origin.X
                // + 200 + x, at three bytes per pixel. For example, with origin (0,0) and a width
                // of 1024, At(0,0) reads bytes from (200*1024+200)*3 = 615000.
                var i = (((origin.Y + 200 + y) * width) + origin.X + 200 + x) * 3;
                return Color.FromArgb(rgb[i], rgb[i + 1], rgb[i + 2]);
            }
            // Thin lines may land a pixel off, so the colour is accepted anywhere in the 3x3 block
            // around the point.
            bool Near(int x, int y, Color c)
                => Enumerable.Range(-1, 3).Any(dx => Enumerable.Range(-1, 3).Any(dy => At(x + dx, y + dy).ToArgb() == c.ToArgb()));

            // (-80, 60) is in the U's left arm and (0, 125) is in its base. (0, 60) is inside the
            // notch and must stay black, which shows the concave polygon is not filled as its
            // hull.
            Assert.Equal(Color.Lime.ToArgb(), At(-80, 60).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), At(0, 125).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), At(0, 60).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), At(-100, -120).ToArgb());
            // (-100, -60) lies on the straight line at y -60. (100, -125) is on the bent line's
            // vertical leg and (125, -100) is on its horizontal leg.
            Assert.True(Near(-100, -60, Color.Cyan));
            Assert.True(Near(100, -125, Color.Yellow));
            Assert.True(Near(125, -100, Color.Yellow));
        }
        finally
        {
            DisplayHost.RenderPass -= Draw;
            DisplayHost.InRenderPass(engine =>
            {
                elements.ForEach(engine.Deconstruct);
                return 0;
            });
        }
    }

    private static void ProjectByRange()
    {
        DisplayHost.InRenderPass(engine =>
        {
            var center = DisplayHost.Settings.Center;
            var point = engine.GeoPointToPoint(center);
            // The centre of the 400 px view projects to 199 or 200, which allows for rounding.
            Assert.InRange(point.X, 199, 200);
            Assert.InRange(point.Y, 199, 200);

            // 10 nm north and 10 nm east: 50 px each way.
            var northEast = new GeoPoint(center.Lat + (10 / 60.0), center.Lon + (10 / 60.0 / Math.Cos(center.Lat * Math.PI / 180)));
            point = engine.GeoPointToPoint(northEast);
            Assert.InRange(point.X, 249, 250);
            Assert.InRange(point.Y, 149, 150);

            var geo = engine.PointToGeoPoint(new Point(250, 150));
            // The tolerances are about one pixel: 1/300 ≈ 0.0033 degrees of latitude, and about
            // 0.0044 degrees of longitude at 40N.
            Assert.Equal(northEast.Lat, geo.Lat, 0.004);
            Assert.Equal(northEast.Lon, geo.Lon, 0.005);
            return 0;
        });
    }

    private static void MeasureRange()
    {
        DisplayHost.InRenderPass(_ =>
        {
            var size = new Size(800, 400);

            // ASDE-X spreads 60 hundred feet over the full 800 px width: 7.5 ft per px.
            var asdex = new ViewManager(size, new TestEngineSettings { DisplayType = DisplayType.Asdex, Center = DisplayHost.Settings.Center, Range = 60 });
            // 740 ft at 7.5 ft per px is 98.7 px, which comes back as 99.
            Assert.Equal(99, asdex.FeetToPixels(740));

            // STARS puts 40 nm between the centre and the nearer edge, 200 px away.
            var stars = new ViewManager(size, new TestEngineSettings { DisplayType = DisplayType.Stars, Center = DisplayHost.Settings.Center, Range = 40 });
            // 6076 ft per nm makes this 10.1 nm. At 5 px per nm that is 50.5 px, which comes back
            // as 51.
            Assert.Equal(51, stars.FeetToPixels(6076 * 10.1));

            // At 150 % scaling the same view renders on 1.5 times as many device pixels.
            var scaled = new ViewManager(size, new TestEngineSettings { DisplayType = DisplayType.Stars, Center = DisplayHost.Settings.Center, Range = 40 }, 1.5);
            Assert.Equal(new Size(1200, 600), scaled.RenderSize);
            return 0;
        });
    }

    private static void ZoomToPoint()
    {
        var settings = DisplayHost.Settings;
        DisplayHost.InRenderPass(engine =>
        {
            var center = settings.Center;
            var cursor = new Point(300, 120);
            // The geo point under the cursor is noted first. Zooming from 40 to 20 nm must keep it
            // there, so the centre shifts toward the cursor.
            var under = engine.PointToGeoPoint(cursor);
            try
            {
                engine.ZoomToPoint(settings, -20, cursor);
                Assert.Equal(20, settings.Range);
                var after = engine.PointToGeoPoint(cursor);
                Assert.Equal(under.Lat, after.Lat, 0.002);
                Assert.Equal(under.Lon, after.Lon, 0.003);

                // Zooming out past the largest range changes nothing, the centre included.
                engine.SetRange(settings, DisplayType.Stars.MaxRange());
                var moved = settings.Center;
                engine.ZoomToPoint(settings, 10, cursor);
                Assert.Equal(DisplayType.Stars.MaxRange(), settings.Range);
                Assert.Equal(moved, settings.Center);
            }
            finally
            {
                // The shared settings are restored to the 40N 75W centre and 40 nm range, so later
                // checks start from the documented view.
                engine.SetCenter(settings, center);
                engine.SetRange(settings, 40);
            }
            return 0;
        });
    }
}
