using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

/// <summary>
/// Describes whether targets or conflict list entries are to be displayed.
/// </summary>
/// <remarks>
/// This is essentially an ALL option.
/// </remarks>
[Flags]
public enum RadarFilters
{
    /// <summary>
    /// Independent bits that can be combined, for example AllLdbs | StrobeLines = 0b1000_0001 =
    /// 129.
    /// </summary>
    None = 0,
    AllLdbs = 1 << 0,
    PairedLdbs = 1 << 1,
    UnpairedLdbs = 1 << 2,
    AllPrimary = 1 << 3,
    NonModeC = 1 << 4,
    SelectBeacon = 1 << 5,

    /// <summary>
    /// Describes a filter that is only applicable when looking at conflict lists.
    /// </summary>
    PermanentEcho = 1 << 6,
    /// <summary>
    /// Strobe line display uses its own bit, separate from the target filters above.
    /// </summary>
    StrobeLines = 1 << 7,
}
