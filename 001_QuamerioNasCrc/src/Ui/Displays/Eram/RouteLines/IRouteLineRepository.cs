using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.RouteLines;

/// <summary>
/// Read access to the route lines that are shown.
/// </summary>
public interface IRouteLineRepository
{
    /// <summary>
    /// Returns a copy of the route line collection.
    /// </summary>
    IEnumerable<EramRouteLineDto> GetAll();
}
