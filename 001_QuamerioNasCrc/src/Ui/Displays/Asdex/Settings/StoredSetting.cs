namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

/// <summary>
/// POCO for storing ASDE-X UI system settings OTHER than those represented in <see cref="AsdexDisplaySettings"/>
/// </summary>
public record StoredSetting(SettingType Type, object Value, string WindowId);
