using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.ScopeMarkers;

/// <summary>
/// A runway extended centerline from a point on the approach to the threshold.
/// </summary>
public class ScopeMarkerCenterline(GeoPoint startPoint, GeoPoint endPoint, EramDisplayContext displayContext, IStyleManager styleManager) : IScopeMarker
{
    public void Render(double z) =>
        displayContext.Engine.RenderLine(startPoint, endPoint, z, styleManager.ScopeMarkerCenterlines.ForegroundColor);
}
