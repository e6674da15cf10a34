/*
 * Scratchpad rule: a search pattern, airport IDs, optional minimum and maximum altitudes where
 * null means no bound is set, and a template.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class ScratchpadRule
{
    public string? Id { get; set; }

    public string? SearchPattern { get; set; }

    public List<string> AirportIds { get; set; } = [];

    public int? MinAltitude { get; set; }

    public int? MaxAltitude { get; set; }

    public string? Template { get; set; }
}
