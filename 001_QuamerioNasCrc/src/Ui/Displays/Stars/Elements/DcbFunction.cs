/*
 * Enumerates DcbFunction values; None is first, so it is the default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public enum DcbFunction
{
    None,
    OffCenter,
    LeaderLength,
    RangeRingSpacing,
    Range,
    Maps,
    Brite,
    CharSize,
    PrefSet,
}
