namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// A setting value kept so that it can be undone on the window it was changed on.
/// </summary>
public record StoredSetting(SettingType Type, object Value, string WindowId);
