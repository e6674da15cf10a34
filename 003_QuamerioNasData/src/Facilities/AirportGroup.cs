/*
 * Names a set of airports by string identifiers; required forces object initializers to set all
 * three properties.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AirportGroup
{
    public required string Id { get; set; }

    public required string Name { get; set; }

    public required List<string> AirportIds { get; set; }
}
