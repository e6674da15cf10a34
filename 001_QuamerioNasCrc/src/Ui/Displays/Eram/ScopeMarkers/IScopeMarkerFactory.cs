using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.ScopeMarkers;

/// <summary>
/// Builds scope markers tied to a display context.
/// </summary>
public interface IScopeMarkerFactory
{
    /// <summary>
    /// Creates a scope point marker.
    /// </summary>
    ScopeMarkerWaypoint CreateScopeMarkerWaypoint(string id, GeoPoint location, SymbolStyle symbolStyle, EramDisplayContext displayContext);

    /// <summary>
    /// Creates a centerline marker.
    /// </summary>
    ScopeMarkerCenterline CreateScopeMarkerCenterline(GeoPoint startPoint, GeoPoint endPoint, EramDisplayContext displayContext);
}
