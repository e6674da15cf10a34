/*
 * Protobuf record holding one transition's fix identifiers, empty by default.
 */
using Quamerio.Nas.Common;
using ProtoBuf;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Transition
{
    [ProtoMember(1)] public List<string> Fixes { get; init; } = [];
}
