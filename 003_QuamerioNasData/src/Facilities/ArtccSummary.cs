/*
 * Positional record of ARTCC identifiers, name and update times; the ERAM time may be null.
 */
using System;

namespace Quamerio.Nas.Data.Facilities;

public record ArtccSummary(
    string Id,
    string NasId,
    string Name,
    DateTime LastUpdatedAt,
    DateTime? EramDataLastUpdatedAt
);
