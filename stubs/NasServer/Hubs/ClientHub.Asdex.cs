// Stands in for the network's ASDE-X services: the safety logic configuration of a tower (first read from
// data/asdex/<facility>.json, then as clients set it) and the temp data sets clients save and toggle.
using System.Text.Json;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public partial class ClientHub
{
    private const int MAX_ASDEX_PRESET_ID = 88;

    public Task UpdateAsdexSafetyLogicConfiguration(string facilityId, AsdexSafetyLogicConfigurationDto configuration) =>
        Publish(Topic.AsdexSafetyLogicConfiguration(facilityId), facilityId, configuration);

    public Task<int> SaveAsdexTempDataPreset(string facilityId, AsdexTempDataPresetDto preset) =>
        SaveTempDataPreset(Topic.AsdexTempDataPresets(facilityId), Topic.AsdexTempData(facilityId), preset, preset.Id,
            MAX_ASDEX_PRESET_ID, p => ((AsdexTempDataPresetDto)p).DataId,
            d => d is AsdexTempDataDto data ? data with { PresetId = preset.Id } : null);

    public Task ToggleAsdexTempDataPreset(string facilityId, int presetId) =>
        ToggleTempDataPreset(Topic.AsdexTempDataPresets(facilityId), presetId,
            p => p is AsdexTempDataPresetDto preset ? preset with { IsActive = !preset.IsActive } : null);

    public Task DeleteAsdexTempDataPreset(string facilityId, int presetId) =>
        DeleteTempDataPreset(Topic.AsdexTempDataPresets(facilityId), Topic.AsdexTempData(facilityId), presetId,
            p => (p as AsdexTempDataPresetDto)?.DataId);

    private void SeedAsdexSafetyLogic(Topic topic)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "data", "asdex", $"{topic.FacilityId}.json");
        if (topic.Category == TopicCategory.AsdexSafetyLogicConfiguration && File.Exists(path)
            && mState.FindEntity(topic, topic.FacilityId) == null)
        {
            var configuration = JsonSerializer.Deserialize<AsdexSafetyLogicConfigurationDto>(File.ReadAllText(path), JsonSerializerOptions.Web)!;
            mState.Store(topic, topic.FacilityId, configuration);
        }
    }
}
