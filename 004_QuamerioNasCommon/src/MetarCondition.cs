namespace Quamerio.Nas.Common;

/// <summary>
/// Flight category of a METAR, from its ceiling and visibility.
/// </summary>
public enum MetarCondition
{
    Vfr,
    Mvfr,
    Ifr,
    Lifr
}
