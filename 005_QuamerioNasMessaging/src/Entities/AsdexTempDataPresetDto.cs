// ReSharper disable PropertyCanBeMadeInitOnly.Global
namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// MessagePack serializes these fields by integer key, so renumbering a key breaks already-encoded
/// messages.
/// </summary>
[MessagePackObject]
public record AsdexTempDataPresetDto(
    [property: Key(0)] int Id,
    [property: Key(1)] string DataId,
    [property: Key(2)] string Name,
    [property: Key(3)] bool IsActive) : IEntity;
