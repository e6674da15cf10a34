using MessagePack;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Marks an item published on a topic. The union keys let an entity travel as IEntity (as in a UDP
/// entity update) and come back as its own type; append new entities with the next key.
/// </summary>
[Union(0, typeof(OpenPositionDto))]
[Union(1, typeof(FlightPlanDto))]
[Union(2, typeof(AsdexTargetDto))]
[Union(3, typeof(AsdexTrackDto))]
[Union(4, typeof(AsdexTempDataDto))]
[Union(5, typeof(AsdexTempDataPresetDto))]
[Union(6, typeof(AsdexSafetyLogicConfigurationDto))]
[Union(7, typeof(AsdexHoldBarDto))]
[Union(8, typeof(SaabSaidTargetDto))]
[Union(9, typeof(GroundTargetDto))]
[Union(10, typeof(EramSectorConfigurationDto))]
[Union(11, typeof(EramTargetDto))]
[Union(12, typeof(EramTargetHistoryEntryDto))]
[Union(13, typeof(EramTrackDto))]
[Union(14, typeof(EramDataBlockDto))]
[Union(15, typeof(EramRouteLineDto))]
[Union(16, typeof(EramCrrGroupDto))]
[Union(17, typeof(EramShortTermConflictDto))]
[Union(18, typeof(NexradDataDto))]
[Union(19, typeof(StarsTrackDto))]
[Union(20, typeof(StarsLineNumberDto))]
[Union(21, typeof(StarsShortTermConflictDto))]
[Union(22, typeof(StarsCoordinationListDto))]
[Union(23, typeof(StarsConsolidationItemDto))]
[Union(24, typeof(StarsConfigurationItemDto))]
[Union(25, typeof(SaabSaidTrackDto))]
[Union(26, typeof(SaabSaidTempDataDto))]
[Union(27, typeof(SaabSaidTempDataPresetDto))]
[Union(28, typeof(TowerCabAircraftDto))]
[Union(29, typeof(AsdexAlertDto))]
public interface IEntity
{
}
