using MessagePack;

namespace Quamerio.Nas.Messaging.Topics;

/// <summary>
/// A subscription topic: a category of entities within one facility, narrowed to one sector for
/// the sector-scoped ERAM categories. Topics compare by value, so two built alike name the same
/// subscription.
/// </summary>
[MessagePackObject]
public record Topic(
    [property: Key(0)] TopicCategory Category,
    [property: Key(1)] string FacilityId,
    [property: Key(2)] string? SectorId = null)
{
    /// <summary>
    /// The Key(0) to Key(2) numbers fix the MessagePack field order, so both ends must use the same
    /// numbers.
    /// </summary>
    public static Topic OpenPositions(string facilityId) => new(TopicCategory.OpenPositions, facilityId);

    public static Topic AsdexTargets(string facilityId) => new(TopicCategory.AsdexTargets, facilityId);

    public static Topic AsdexTracks(string facilityId) => new(TopicCategory.AsdexTracks, facilityId);

    public static Topic AsdexTempData(string facilityId) => new(TopicCategory.AsdexTempData, facilityId);

    public static Topic AsdexTempDataPresets(string facilityId) => new(TopicCategory.AsdexTempDataPresets, facilityId);

    public static Topic AsdexSafetyLogicConfiguration(string facilityId) => new(TopicCategory.AsdexSafetyLogicConfiguration, facilityId);

    public static Topic AsdexHoldBars(string facilityId) => new(TopicCategory.AsdexHoldBars, facilityId);

    public static Topic AsdexAlerts(string facilityId) => new(TopicCategory.AsdexAlerts, facilityId);

    public static Topic SaabSaidTargets(string facilityId) => new(TopicCategory.SaabSaidTargets, facilityId);

    public static Topic TowerCabAircraft(string facilityId) => new(TopicCategory.TowerCabAircraft, facilityId);

    public static Topic GroundTargets(string facilityId) => new(TopicCategory.GroundTargets, facilityId);

    /// <summary>
    /// Only EramSectorConfiguration, EramDataBlocks and EramCrrGroups carry a sector; every other
    /// topic leaves SectorId null and covers the whole facility.
    /// </summary>
    public static Topic EramSectorConfiguration(string facilityId, string sectorId) => new(TopicCategory.EramSectorConfiguration, facilityId, sectorId);

    public static Topic EramTargets(string facilityId) => new(TopicCategory.EramTargets, facilityId);

    public static Topic EramTargetHistories(string facilityId) => new(TopicCategory.EramTargetHistories, facilityId);

    public static Topic EramTracks(string facilityId) => new(TopicCategory.EramTracks, facilityId);

    public static Topic EramDataBlocks(string facilityId, string sectorId) => new(TopicCategory.EramDataBlocks, facilityId, sectorId);

    public static Topic EramCrrGroups(string facilityId, string sectorId) => new(TopicCategory.EramCrrGroups, facilityId, sectorId);

    public static Topic StarsTracks(string facilityId) => new(TopicCategory.StarsTracks, facilityId);

    public static Topic StarsLineNumbers(string facilityId) => new(TopicCategory.StarsLineNumbers, facilityId);

    public static Topic StarsCoordination(string facilityId) => new(TopicCategory.StarsCoordination, facilityId);

    public static Topic StarsConsolidation(string facilityId) => new(TopicCategory.StarsConsolidation, facilityId);

    public static Topic StarsConfiguration(string facilityId) => new(TopicCategory.StarsConfiguration, facilityId);

    public static Topic SaabSaidTracks(string facilityId) => new(TopicCategory.SaabSaidTracks, facilityId);

    public static Topic SaabSaidTempData(string facilityId) => new(TopicCategory.SaabSaidTempData, facilityId);

    public static Topic SaabSaidTempDataPresets(string facilityId) => new(TopicCategory.SaabSaidTempDataPresets, facilityId);
}
