/*
 * A flags enum backed by long so that 40 map bits fit: Map1 is bit 0 (value 1) and Map40 is bit
 * 39. None is 0, and values combine with OR; for example, Map1 | Map3 = 5.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

/// <summary>
/// Describes whether GeoMaps are to be displayed.
/// </summary>
/// <remarks>
/// This is essentially an ALL option.
/// </remarks>
[Flags]
public enum MapFilters : long
{
    None = 0,
    Map1 = 1 << 0,
    Map2 = 1 << 1,
    Map3 = 1 << 2,
    Map4 = 1 << 3,
    Map5 = 1 << 4,
    Map6 = 1 << 5,
    Map7 = 1 << 6,
    Map8 = 1 << 7,
    Map9 = 1 << 8,
    Map10 = 1 << 9,
    Map11 = 1 << 10,
    Map12 = 1 << 11,
    Map13 = 1 << 12,
    Map14 = 1 << 13,
    Map15 = 1 << 14,
    Map16 = 1 << 15,
    Map17 = 1 << 16,
    Map18 = 1 << 17,
    Map19 = 1 << 18,
    Map20 = 1 << 19,
    Map21 = 1 << 20,
    Map22 = 1 << 21,
    Map23 = 1 << 22,
    Map24 = 1 << 23,
    Map25 = 1 << 24,
    Map26 = 1 << 25,
    Map27 = 1 << 26,
    Map28 = 1 << 27,
    Map29 = 1 << 28,
    Map30 = 1 << 29,
    Map31 = 1 << 30,
    /// <summary>
    /// From bit 31 on, the shift uses long: the int expression 1 &lt;&lt; 31 is negative and
    /// sign-extends, and 1 &lt;&lt; 32 wraps to 1.
    /// </summary>
    Map32 = 1L << 31,
    Map33 = 1L << 32,
    Map34 = 1L << 33,
    Map35 = 1L << 34,
    Map36 = 1L << 35,
    Map37 = 1L << 36,
    Map38 = 1L << 37,
    Map39 = 1L << 38,
    Map40 = 1L << 39,
}
