namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// An enum that represents the different STARS TPA types.
/// </summary>
public enum StarsTpaType
{
    /// <summary>
    /// None
    /// </summary>
    None,

    /// <summary>
    /// J Ring
    /// </summary>
    JRing,

    /// <summary>
    /// Cone
    /// </summary>
    Cone,

    /// <summary>
    /// ATPA Monitor Cone
    /// </summary>
    AtpaMonitorCone,

    /// <summary>
    /// ATPA Warning Cone
    /// </summary>
    AtpaWarningCone,

    /// <summary>
    /// ATPA Alert Cone
    /// </summary>
    AtpaAlertCone
}
