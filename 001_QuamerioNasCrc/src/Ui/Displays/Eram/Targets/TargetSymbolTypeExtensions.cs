using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

/// <summary>
/// Both checks match on exact enum members, so a new paired or primary symbol type must be added
/// here too.
/// </summary>
internal static class TargetSymbolTypeExtensions
{
    /// <summary>
    /// Returns whether this target is paired to a flight plan.
    /// </summary>
    /// <returns></returns>
    public static bool IsPaired(this EramTargetSymbolType type) => type
            is EramTargetSymbolType.CorrelatedPrimary
            or EramTargetSymbolType.CorrelatedBeacon
            or EramTargetSymbolType.ReducedSeparation;

    /// <summary>
    /// Returns whether this target is a primary radar target.
    /// </summary>
    /// <returns></returns>
    public static bool IsPrimary(this EramTargetSymbolType type) => type
            is EramTargetSymbolType.UncorrelatedPrimaryStrong
            or EramTargetSymbolType.UncorrelatedPrimaryWeak
            or EramTargetSymbolType.CorrelatedPrimary;
}
