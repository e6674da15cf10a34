/*
 * Builds a ScopeMarkerWaypoint from an id, a GeoPoint, a SymbolStyle and the StarsDisplayContext.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ScopeMarkers;

public interface IScopeMarkerFactory
{
    ScopeMarkerWaypoint CreateScopeMarkerWaypoint(
        string id,
        GeoPoint location,
        SymbolStyle symbolStyle,
        StarsDisplayContext displayContext);
}
