/*
 * Keeps a stored setting, keyed by a SettingType with an untyped value, for Undo and
 * RevertSetting.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

using System.Threading.Tasks;

public interface IAsdexUndoManager
{
    public void SetStoredSetting(SettingType type, object? value);
    public void ClearStoredSetting();
    public Task<bool> Undo();
    public Task RevertSetting(StoredSetting setting);
    public void ResetDefaults();
}
