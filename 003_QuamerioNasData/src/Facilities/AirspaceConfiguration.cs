/*
 * Names one airspace configuration as a list of sector assignments; all three properties are
 * required, so every object initializer must set each.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AirspaceConfiguration
{
    public required string Id { get; set; }

    public required string Name { get; set; }

    public required List<SectorAssignment> SectorAssignments { get; set; }
}
