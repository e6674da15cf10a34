/*
 * Location restriction pairing a restriction type with a location string.
 */
namespace Quamerio.Nas.Data.Facilities;

public class LocationRestriction
{
    public LocationRestrictionType Type { get; set; }

    public string? Location { get; set; }
}
