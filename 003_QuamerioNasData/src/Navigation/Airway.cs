/*
 * Protobuf record for an airway; a new instance has an empty Id and an empty fix-name list.
 */
using MessagePack;
using ProtoBuf;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Navigation;

[ProtoContract]
public record Airway
{
    public Airway()
    {
        Id = "";
        Fixes = new List<string>();
    }

    [ProtoMember(1)]
    public string Id { get; init; }
    [ProtoMember(2)]
    public List<string> Fixes { get; init; }
}
