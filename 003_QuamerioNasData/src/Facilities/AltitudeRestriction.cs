/*
 * Pairs a restriction type with its altitudes, which are kept as strings and start empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quamerio.Nas.Data.Facilities;

public class AltitudeRestriction
{
    public AltitudeRestrictionType Type { get; set; }

    public List<string> Altitudes { get; set; } = [];
}
