/*
 * Protobuf record pairing a fix identifier with its location; both default to non-null values.
 */
using System.Numerics;
using ProtoBuf;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Fix()
{
    [ProtoMember(1)] public string Id { get; init; } = "";
    [ProtoMember(2)] public GeoPoint Location { get; init; } = GeoPoint.Zero;
}
