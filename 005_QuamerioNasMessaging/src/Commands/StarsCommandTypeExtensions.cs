/*
 * Classifies STARS command types through two switch-based extension methods.
 */
namespace Quamerio.Nas.Messaging.Commands;

public static class StarsCommandTypeExtensions
{
    /// <summary>
    /// True only for the eight listed types; any other value, including undefined enum values,
    /// gives false.
    /// </summary>
    public static bool IsKeyboardOnly(this StarsCommandType commandType) => commandType switch
    {
        StarsCommandType.Range or
        StarsCommandType.RangeRingSpacing or
        StarsCommandType.Maps or
        StarsCommandType.LeaderLength or
        StarsCommandType.PrefSet or
        StarsCommandType.SavePrefSetAs or
        StarsCommandType.FlightData or
        StarsCommandType.Coordination => true,
        _ => false,
    };

    /// <summary>
    /// Coordination is the only type reported as needing no parameters; every other value returns
    /// true.
    /// </summary>
    public static bool RequiresParameters(this StarsCommandType commandType) => commandType switch
    {
        StarsCommandType.Coordination => false,
        _ => true,
    };
}
