/*
 * Protobuf record of a SID: its body as strings plus its transitions, both starting empty.
 */
using ProtoBuf;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Sid()
{
    [ProtoMember(1)] public string Id { get; init; } = "";
    [ProtoMember(2)] public List<string> Body { get; init; } = [];
    [ProtoMember(3)] public List<Transition> Transitions { get; init; } = [];
}
