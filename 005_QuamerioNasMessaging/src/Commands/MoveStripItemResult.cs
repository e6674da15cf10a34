namespace Quamerio.Nas.Messaging.Commands;

/// <summary>
/// Both results are successes; PushedToVacantFacility only adds a condition on the section.
/// </summary>
public enum MoveStripItemResult
{
    Succeeded,
    /// <summary>
    ///     The move succeeded but the section contained one or more items pushed to a vacant facility.
    /// </summary>
    PushedToVacantFacility
}
