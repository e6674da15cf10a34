/*
 * Lists the topic categories, grouped into regions by system. Regions only group members in the
 * editor. With no explicit values, each member's number is its position across the whole list.
 */
namespace Quamerio.Nas.Messaging.Topics;

public enum TopicCategory
{
    OpenPositions,
    FlightPlans,

    #region Asdex
    AsdexTargets,
    AsdexTracks,
    AsdexTempData,
    AsdexTempDataPresets,
    AsdexSafetyLogicConfiguration,
    AsdexHoldBars,
    AsdexAlerts,
    #endregion
    #region Said
    SaabSaidTargets,
    #endregion
    #region Tower Cab
    TowerCabAircraft,
    FlightStrips,
    GroundTargets,
    #endregion
    #region Eram
    EramSectorConfiguration,
    EramTargets,
    EramTargetHistories,
    EramTracks,
    EramDataBlocks,
    EramRouteLines,
    EramCrrGroups,
    EramShortTermConflicts,
    #endregion
    #region Nexrad
    NexradData,
    #endregion
    #region Stars
    StarsTracks,
    StarsLineNumbers,
    StarsShortTermConflicts,
    StarsCoordination,
    StarsConsolidation,
    StarsConfiguration,
    #endregion
    #region Said
    /// <summary>
    /// This second Said region continues the numbering after the Stars members, so these values are
    /// not next to SaabSaidTargets.
    /// </summary>
    SaabSaidTracks,
    SaabSaidTempData,
    SaabSaidTempDataPresets
    #endregion
}
