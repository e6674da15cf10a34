/*
 * For each route line in the repository, draws the path as a solid line of thickness 2. At the
 * first point it draws a flight-plan-position symbol and the aircraft id. At the last point it
 * draws a route termination symbol when IsToTermination is set, or otherwise a small square
 * truncation marker rotated toward the previous point. Every element uses the RouteDisplay z
 * index, and colors and sizes come from the style manager.
 */
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.RouteLines;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ViewRouteLines(
    EramDisplayContext displayContext, 
    IRouteLineRepository routeLineRepository,
    IStyleManager styleManager) : IView
{
    private const int LINE_THICKNESS = 2;

    private const int ROUTE_TRUNCATION_RECTANGLE_SIDE_LENGTH = 6;
    
    private DisplayEngine Engine => displayContext.Engine;
    private EramDisplaySettings DisplaySettings => displayContext.Settings;
    private double ZIndex =>
        DisplayPrecedenceManager.DisplayPrecedence.RouteDisplay.GetZIndex(DisplaySettings);

    public void Render()
    {
        var enumerable = routeLineRepository.GetAll();
        // With no route lines the method returns before drawing anything.
        if (!enumerable.Any())
            return;
        
        foreach (var routeLine in enumerable)
        {
            var terminalStyle = styleManager.RouteDisplayFlightPlanPositionSymbol;
            
            Engine.RenderLineStrip(routeLine.Points, ZIndex, styleManager.RouteDisplayLineSegments.ForegroundColor, 
                LINE_THICKNESS, LineStyle.Solid, false);
            
            // Each route must have at least one point; indexing an empty list throws.
            var originLocation = routeLine.Points[0];
            var terminationLocation = routeLine.Points[^1];
            
            // Origin
            Engine.RenderSymbol((int) SymbolStyle.FlightPlanPosition, originLocation,
                ZIndex, FontType.EramGeomapSymbols, terminalStyle.ForegroundColor, fontSize: terminalStyle.FontSize);
            // The id is drawn at the unshifted screen position of the origin, on top of the
            // position symbol's spot.
            Engine.RenderText(routeLine.AircraftId, styleManager.RouteDisplayAircraftIdentification.ForegroundColor, 
                Engine.GeoPointToPoint(originLocation), ZIndex, 
                FontType.EramText, styleManager.RouteDisplayAircraftIdentification.FontSize, false);

            if (routeLine.IsToTermination)
            {
                // Termination
                Engine.RenderSymbol((int) SymbolStyle.RouteTermination, terminationLocation, ZIndex,
                    FontType.EramGeomapSymbols, styleManager.RouteDisplayTerminationSymbol.ForegroundColor, fontSize: 4);
            }
            else
            {
                var terminationPoint = Engine.GeoPointToPoint(terminationLocation);
                // A single-point route has the same origin and termination, so the rotation stays
                // 0.
                var angle = 0d;
                if (routeLine.Points.Count > 1)
                {
                    // The bearing runs from the last point back toward the one before it, aligning
                    // the marker with the final segment.
                    angle = terminationLocation.BearingTo(routeLine.Points[^2]);
                }
                
                // Integer division gives 6 / 2 = 3, so the 6-by-6 square spans from point - 3 to
                // point + 3 on each axis, centered on the termination point.
                Engine.RenderQuad(new Rectangle(
                    new Point(terminationPoint.X - ROUTE_TRUNCATION_RECTANGLE_SIDE_LENGTH / 2, terminationPoint.Y - ROUTE_TRUNCATION_RECTANGLE_SIDE_LENGTH / 2),
                    new Size(ROUTE_TRUNCATION_RECTANGLE_SIDE_LENGTH, ROUTE_TRUNCATION_RECTANGLE_SIDE_LENGTH)),
                    ZIndex, styleManager.RouteDisplayTruncationSymbol.ForegroundColor, rotation: angle);
            }
        }
    }
}
