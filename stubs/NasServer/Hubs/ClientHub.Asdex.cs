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

    /// <summary>
    /// Returns the set already holding the data, -1 for a set number out of range, else 0 once saved;
    /// the saved data is put in the set.
    /// </summary>
    public async Task<int> SaveAsdexTempDataPreset(string facilityId, AsdexTempDataPresetDto preset)
    {
        var topic = Topic.AsdexTempDataPresets(facilityId);
        if (preset.Id < 1 || preset.Id > MAX_ASDEX_PRESET_ID)
        {
            return -1;
        }

        var holder = Enumerable.Range(1, MAX_ASDEX_PRESET_ID).Select(i => mState.FindEntity(topic, i.ToString()))
            .OfType<AsdexTempDataPresetDto>().FirstOrDefault(p => p.DataId == preset.DataId);
        if (holder != null)
        {
            return holder.Id;
        }

        await Publish(topic, preset.Id.ToString(), preset);
        var dataTopic = Topic.AsdexTempData(facilityId);
        if (mState.FindEntity(dataTopic, preset.DataId) is AsdexTempDataDto data)
        {
            await Publish(dataTopic, data.Id, data with { PresetId = preset.Id });
        }

        return 0;
    }

    public async Task ToggleAsdexTempDataPreset(string facilityId, int presetId)
    {
        var topic = Topic.AsdexTempDataPresets(facilityId);
        if (mState.FindEntity(topic, presetId.ToString()) is AsdexTempDataPresetDto preset)
        {
            await Publish(topic, preset.Id.ToString(), preset with { IsActive = !preset.IsActive });
        }
    }

    public async Task DeleteAsdexTempDataPreset(string facilityId, int presetId)
    {
        var topic = Topic.AsdexTempDataPresets(facilityId);
        if (mState.FindEntity(topic, presetId.ToString()) is AsdexTempDataPresetDto preset)
        {
            await Publish(topic, preset.Id.ToString(), null);
            await Publish(Topic.AsdexTempData(facilityId), preset.DataId, null);
        }
    }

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
