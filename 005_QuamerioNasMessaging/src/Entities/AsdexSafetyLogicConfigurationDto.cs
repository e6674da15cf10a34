using MessagePack;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// The configuration for safety logic in ASDE-X.
/// </summary>
/// <param name="Runways">The set of runways.</param>
/// <param name="RunwayConfigurationId">The ID of the configuration specifying the landing runways.</param>
/// <param name="InhibitedArrivalAlertPositionIds">The positions for which arrival alerts are inhibited.</param>
[MessagePackObject]
public record AsdexSafetyLogicConfigurationDto(
	[property: Key(0)] List<AsdexRunwayDto> Runways,
	[property: Key(1)] string RunwayConfigurationId,
	[property: Key(2)] List<string> InhibitedArrivalAlertPositionIds) : IEntity;
