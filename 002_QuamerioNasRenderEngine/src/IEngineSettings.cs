/*
 * Engine settings: display type and maximum depth are read-only, while center, range and rotation
 * can also be set.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Render.Engine;

public interface IEngineSettings
{
    DisplayType DisplayType { get; }

    double MaxDepth { get; }
    GeoPoint Center { get; set; }
    double Range { get; set; }
    double Rotation { get; set; }
}
