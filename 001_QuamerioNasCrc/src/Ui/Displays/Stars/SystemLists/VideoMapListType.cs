namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Geo and Current match the MapsGeoMaps and MapsCurrent button keys.
/// </summary>
public enum VideoMapListType
{
    Geo,
    Current,
    SysProc,
}
