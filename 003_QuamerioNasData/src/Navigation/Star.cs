/*
 * Same shape as Sid, but here the protobuf member numbers put transitions at 2 and body at 3.
 */
using ProtoBuf;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Star()
{
    [ProtoMember(1)] public string Id { get; init; } = "";
    [ProtoMember(2)] public List<Transition> Transitions { get; init; } = [];
    [ProtoMember(3)] public List<string> Body { get; init; } = [];
}
