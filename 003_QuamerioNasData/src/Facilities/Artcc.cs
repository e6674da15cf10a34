/*
 * Gathers everything kept for one ARTCC around a single Facility. Each related collection starts
 * as an empty list, so callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Data.Facilities;

public class Artcc
{
    public string Id { get; set; }

    public DateTime LastUpdatedAt { get; set; }

    public Facility Facility { get; set; }

    public List<GeoPoint> VisibilityCenters { get; set; } = [];

    public List<VideoMap> VideoMaps { get; set; } = [];

    public List<Transceiver> Transceivers { get; set; } = [];

    public List<Restriction> Restrictions { get; set; } = [];

    public List<AirportGroup> AirportGroups { get; set; } = [];

    public List<AutoAtcRule> AutoAtcRules { get; set; } = [];

    /// <summary>
    /// Nullable, unlike LastUpdatedAt, so an unset alias timestamp is null rather than DateTime's
    /// default value.
    /// </summary>
    public DateTime? AliasesLastUpdatedAt { get; set; }

    public List<CommonUrl> CommonUrls { get; set; } = [];

    public List<AirspaceConfiguration> AirspaceConfigurations { get; set; } = [];
}
