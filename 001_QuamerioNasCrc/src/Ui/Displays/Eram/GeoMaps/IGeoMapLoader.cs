using System.Collections.Generic;
using System.Threading.Tasks;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;

/// <summary>
/// Loads geography elements.
/// </summary>
public interface IGeoMapLoader
{
    /// <summary>
    /// Loads geography elements.
    /// </summary>
    /// <returns>The loaded elements.</returns>
    Task<List<BaseElement>> Load(Artcc artcc, GeoMap geoMap);
}
