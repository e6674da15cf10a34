/*
 * Groups aircraft types under a named class; AircraftTypes starts empty rather than null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AircraftClass
{
    public string Id { get; set; }

    public string Name { get; set; }

    public List<AircraftType> AircraftTypes { get; set; } = [];
}
