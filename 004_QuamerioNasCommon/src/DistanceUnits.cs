namespace Quamerio.Nas.Common;

/// <summary>
/// Values are implicitly 0, 1 and 2; reordering changes any stored number.
/// </summary>
public enum DistanceUnits
{
    NauticalMile,
    StatuteMile,
    Feet
}
