// Stands in for the network's SAAB SAID services: the temp data sets clients save, toggle and delete.
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public partial class ClientHub
{
    private const int MAX_SAAB_PRESET_ID = 88;

    /// <summary>
    /// Returns the set already holding the data, -1 for a set number out of range, else 0 once saved;
    /// the saved data is put in the set.
    /// </summary>
    public async Task<int> SaveSaabSaidTempDataPreset(string facilityId, SaabSaidTempDataPresetDto preset)
    {
        var topic = Topic.SaabSaidTempDataPresets(facilityId);
        if (preset.Id < 1 || preset.Id > MAX_SAAB_PRESET_ID)
        {
            return -1;
        }

        var holder = Enumerable.Range(1, MAX_SAAB_PRESET_ID).Select(i => mState.FindEntity(topic, i.ToString()))
            .OfType<SaabSaidTempDataPresetDto>().FirstOrDefault(p => p.DataId == preset.DataId);
        if (holder != null)
        {
            return holder.Id;
        }

        await Publish(topic, preset.Id.ToString(), preset);
        var dataTopic = Topic.SaabSaidTempData(facilityId);
        if (mState.FindEntity(dataTopic, preset.DataId) is SaabSaidTempDataDto data)
        {
            await Publish(dataTopic, data.Id, data with { PresetId = preset.Id });
        }

        return 0;
    }

    public async Task ToggleSaabSaidTempDataPreset(string facilityId, int presetId)
    {
        var topic = Topic.SaabSaidTempDataPresets(facilityId);
        if (mState.FindEntity(topic, presetId.ToString()) is SaabSaidTempDataPresetDto preset)
        {
            await Publish(topic, preset.Id.ToString(), preset with { IsActive = !preset.IsActive });
        }
    }

    public async Task DeleteSaabSaidTempDataPreset(string facilityId, int presetId)
    {
        var topic = Topic.SaabSaidTempDataPresets(facilityId);
        if (mState.FindEntity(topic, presetId.ToString()) is SaabSaidTempDataPresetDto preset)
        {
            await Publish(topic, preset.Id.ToString(), null);
            await Publish(Topic.SaabSaidTempData(facilityId), preset.DataId, null);
        }
    }
}
