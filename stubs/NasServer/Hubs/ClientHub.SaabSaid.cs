// Stands in for the network's SAAB SAID services: the temp data sets clients save, toggle and delete.
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public partial class ClientHub
{
    private const int MAX_SAAB_PRESET_ID = 88;

    public Task<int> SaveSaabSaidTempDataPreset(string facilityId, SaabSaidTempDataPresetDto preset) =>
        SaveTempDataPreset(Topic.SaabSaidTempDataPresets(facilityId), Topic.SaabSaidTempData(facilityId), preset, preset.Id,
            MAX_SAAB_PRESET_ID, p => ((SaabSaidTempDataPresetDto)p).DataId,
            d => d is SaabSaidTempDataDto data ? data with { PresetId = preset.Id } : null);

    public Task ToggleSaabSaidTempDataPreset(string facilityId, int presetId) =>
        ToggleTempDataPreset(Topic.SaabSaidTempDataPresets(facilityId), presetId,
            p => p is SaabSaidTempDataPresetDto preset ? preset with { IsActive = !preset.IsActive } : null);

    public Task DeleteSaabSaidTempDataPreset(string facilityId, int presetId) =>
        DeleteTempDataPreset(Topic.SaabSaidTempDataPresets(facilityId), Topic.SaabSaidTempData(facilityId), presetId,
            p => (p as SaabSaidTempDataPresetDto)?.DataId);
}
