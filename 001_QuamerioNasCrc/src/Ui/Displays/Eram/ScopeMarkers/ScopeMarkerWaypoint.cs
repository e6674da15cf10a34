/*
 * Draws one waypoint scope marker. The symbol glyph goes at the location's projected screen point,
 * and the id text is then moved 7 units in x and by minus half the text font's character height in
 * y. For example, a character height of 14 gives an offset of (7, -7). Both symbol and text use
 * the current waypoint style's colour and font size.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.ScopeMarkers;

/// <summary>
/// A fix or airport marker: its symbol with the id written beside it.
/// </summary>
public class ScopeMarkerWaypoint(string id, GeoPoint location, SymbolStyle symbolStyle, EramDisplayContext displayContext, IStyleManager styleManager) : IScopeMarker
{
    private DisplayEngine Engine => displayContext.Engine;

    public void Render(double z)
    {
        var style = styleManager.ScopeMarkerWaypoints;
        var point = Engine.GeoPointToPoint(location);

        Engine.RenderSymbol((int)symbolStyle, point, z, FontType.EramGeomapSymbols, style.ForegroundColor, style.FontSize);

        var charHeight = Engine.GetCharSize(FontType.EramText, style.FontSize).Height;
        point.Offset(7, -charHeight / 2);
        Engine.RenderText(id, style.ForegroundColor, point, z, FontType.EramText, style.FontSize);
    }
}
