namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A DTO representing a temporary data block preset assigned to a SAID unit. This is used to customize the data displayed on a SAID unit,
/// such as showing a callsign, cleared fl or assigned speed.
/// </summary>
/// <param name="Id">The identifier of the preset.</param>
/// <param name="DataId">The identifier of the data.</param>
/// <param name="Name">The name of the preset.</param>
/// <param name="IsActive">If this preset is currently active.</param>
[MessagePack.MessagePackObject]
public record SaabSaidTempDataPresetDto([property: MessagePack.Key(0)] int Id, [property: MessagePack.Key(1)] string DataId, [property: MessagePack.Key(2)] string Name,
    [property: MessagePack.Key(3)] bool IsActive) : IEntity;
