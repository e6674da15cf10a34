/*
 * Internal choice of range unit, either _100sFeet or NauticalMiles.
 */
namespace Quamerio.Nas.Render.Engine;

internal enum RangeUnits
{
    _100sFeet,
    NauticalMiles,
}
