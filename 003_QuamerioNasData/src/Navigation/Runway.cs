/*
 * Protobuf runway record holding heading, landing distance, width and both end points. The member
 * numbers fix the wire layout, so renumbering them breaks reading existing data.
 */
using Quamerio.Nas.Common;
using ProtoBuf;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Runway()
{
    [ProtoMember(1)] public string Id { get; init; } = "";
    [ProtoMember(2)] public double TrueHeading { get; init; }
    [ProtoMember(3)] public int LandingDistanceAvailable { get; init; }
    [ProtoMember(4)] public int Width { get; init; }
    [ProtoMember(5)] public GeoPoint StartLocation { get; init; } = GeoPoint.Zero;
    [ProtoMember(6)] public GeoPoint EndLocation { get; init; } = GeoPoint.Zero;
}
