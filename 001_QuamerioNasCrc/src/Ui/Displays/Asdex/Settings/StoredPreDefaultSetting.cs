namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

/// <summary>
/// POCO for storing ASDE-X UI system settings with DB configured settings excluded to compensate for the lack of backend db access
/// Eliminates "server defined default values" vs "present values" conflicts
/// </summary>
/// <param name="DisplaySettings">The ASDE-X UI system settings</param>
/// <param name="ShowDataBlockTracks">DACOT and short DB DSP states</param>
/// <param name="ShowDataBlockTempText">temporary text focus DB state</param>
public record StoredPreDefaultSetting(
    AsdexDisplaySettings DisplaySettings,
    Dictionary<string, bool?> ShowDataBlockTracks,
    Dictionary<string, bool?> ShowDataBlockTempText,
    string[] InhibitedArrivalAlertPositionIds);
