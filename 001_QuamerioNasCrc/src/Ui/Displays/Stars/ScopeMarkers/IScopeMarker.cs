/*
 * A scope marker that draws itself when Render is called with z.
 */
using Avalonia.Media;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ScopeMarkers;

public interface IScopeMarker
{
    void Render(double z);
}
