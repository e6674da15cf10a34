/*
 * Describes an airport for protobuf serialization: identifiers, name, elevation, location and
 * runways. The parameterless constructor fills the non-null defaults (empty name, zero location,
 * empty runway list) but leaves IcaoId unset.
 */
using MessagePack;
using ProtoBuf;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Airport
{
    public Airport()
    {
        FaaId = null;
        ArtccId = null;
        Name = "";
        Location = GeoPoint.Zero;
        Runways = new List<Runway>();
    }

    /// <summary>
    /// The ProtoMember numbers are the protobuf field numbers, so changing one stops older
    /// serialized data from mapping onto the property.
    /// </summary>
    [ProtoMember(1)]
    public string FaaId { get; init; }
    [ProtoMember(2)]
    public string IcaoId { get; init; }
    [ProtoMember(3)]
    public string ArtccId { get; init; }
    [ProtoMember(4)]
    public string Name { get; init; }
    [ProtoMember(5)]
    public double Elevation { get; init; }
    [ProtoMember(6)]
    public GeoPoint Location { get; init; }
    [ProtoMember(7)]
    public List<Runway> Runways { get; init; }

    /// <summary>
    /// Sorts by LandingDistanceAvailable, highest first, and takes the first; with no runways it
    /// yields null, and on a tie the earlier runway in the list wins.
    /// </summary>
    public Runway LongestRunway => Runways.OrderByDescending(r => r.LandingDistanceAvailable).FirstOrDefault();
}
