/*
 * Draws a marker; Render takes a double z from the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.ScopeMarkers;

public interface IScopeMarker
{
    void Render(double z);
}
