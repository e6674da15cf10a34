/*
 * Bit-flag helpers for the four ERAM filter enums: IsSet tests that every bit of flags is present,
 * Toggle flips those bits, and the int conversions turn a one-based index into a single flag.
 */
using System.Numerics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

/// <summary>
/// Flag helpers for the ERAM filter settings. The int conversions are one-based: 1 is the lowest
/// flag.
/// </summary>
public static class FilterExtensions
{
    /// <summary>
    /// With several flags this is true only if all are set; with zero flags it is always true.
    /// </summary>
    public static bool IsSet(this MapFilters filters, MapFilters flags) => (filters & flags) == flags;
    public static MapFilters Toggle(this MapFilters filters, MapFilters flags) => filters ^ flags;
    /// <summary>
    /// Index 3 gives 1L &lt;&lt; 2 = 4, the third flag; the shift is done in 64 bits, unlike the
    /// radar and data-block conversions, which shift an int.
    /// </summary>
    public static MapFilters ToMapFilter(this int index) => (MapFilters)(1L << (index - 1));

    /// <summary>
    /// The zero-based position of the lowest set flag, e.g. Map1 gives 0.
    /// </summary>
    public static int ToInt(this MapFilters filter) => BitOperations.TrailingZeroCount((long)filter);

    public static bool IsSet(this RadarFilters filters, RadarFilters flags) => (filters & flags) == flags;
    public static RadarFilters Toggle(this RadarFilters filters, RadarFilters flags) => filters ^ flags;
    public static RadarFilters ToRadarFilter(this int index) => (RadarFilters)(1 << (index - 1));

    public static bool IsSet(this DbFieldFilters filters, DbFieldFilters flags) => (filters & flags) == flags;
    public static DbFieldFilters Toggle(this DbFieldFilters filters, DbFieldFilters flags) => filters ^ flags;
    public static DbFieldFilters ToDbFieldFilter(this int index) => (DbFieldFilters)(1 << (index - 1));

    /// <summary>
    /// DbFieldOverrides gets Set and Clear instead of Toggle, so repeating a call leaves the value
    /// the same.
    /// </summary>
    public static bool IsSet(this DbFieldOverrides overrides, DbFieldOverrides flags) => (overrides & flags) == flags;
    public static DbFieldOverrides Set(this DbFieldOverrides overrides, DbFieldOverrides flags) => overrides | flags;
    /// <summary>
    /// The complement keeps every bit outside flags, so 0b0111 cleared of 0b0010 gives 0b0101.
    /// </summary>
    public static DbFieldOverrides Clear(this DbFieldOverrides overrides, DbFieldOverrides flags) => overrides & ~flags;
}
