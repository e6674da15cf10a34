namespace Quamerio.Nas.Messaging.Topics;

/// <summary>
/// Categories for grouping topics.
/// </summary>
public enum TopicCategoryGroup
{
    /// <summary>
    /// Values follow declaration order; inserting or reordering members renumbers them.
    /// </summary>
    Eram,
    Stars,
    Asdex,
    TowerCab,
    OpenPositions,
    GroundTargets,
    FlightStrips,
    FlightPlans,
    NexradData,
    SaabSaid
}
