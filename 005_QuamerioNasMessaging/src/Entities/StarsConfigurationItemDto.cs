namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A DTO representing a single item of a configuration plan.
/// </summary>
/// <param name="ConfigurationPlanId">The id of the configuration plan.</param>
/// <param name="TerminalSector">The id of the terminal sector.</param>
[MessagePack.MessagePackObject]
public record StarsConfigurationItemDto([property: MessagePack.Key(0)] string ConfigurationPlanId, [property: MessagePack.Key(1)] string TerminalSector) : IEntity;
