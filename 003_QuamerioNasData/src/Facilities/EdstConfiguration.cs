/*
 * EDST settings holding only a list of GPD maps, empty by default.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class EdstConfiguration
{
    public List<GpdMap> GpdMaps { get; set; } = [];
}
