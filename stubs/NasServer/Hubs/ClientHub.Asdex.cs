// Stands in for the network's ASDE-X services: the safety logic configuration of a tower (first read from
// data/asdex/<facility>.json, then as clients set it), the temp data sets clients save and toggle, and the
// track calls (tag, edit, suspend, terminate) and alert inhibits on the tracks and targets the hub holds.
using System.Text.Json;
using Quamerio.Nas.Messaging.Commands;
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

    public Task TagAsdexTarget(string facilityId, string aircraftId) =>
        TagTarget<AsdexTrackDto>(Topic.AsdexTracks(facilityId), aircraftId, t => t.AircraftId,
            t => t with { Status = AsdexTrackStatus.ManuallyTagged, Callsign = aircraftId, CoastListId = null });

    public Task EditAsdexDbFields(EditAsdexDbFieldsDto dto) =>
        AmendTrack<AsdexTrackDto>(Topic.AsdexTracks(dto.FacilityId), dto.TrackId, t => t with
        {
            Callsign = dto.Callsign, BeaconCode = int.TryParse(dto.BeaconCode, out var code) ? code : null, Category = dto.Category,
            AircraftType = dto.AircraftType, Fix = dto.Fix, Scratchpad1 = dto.Scratchpad1, Scratchpad2 = dto.Scratchpad2
        });

    public Task SuspendAsdexTrack(string facilityId, string trackId) =>
        SuspendTrack<AsdexTrackDto>(Topic.AsdexTracks(facilityId), trackId, t => t.CoastListId,
            (t, coastListId) => t with { Status = AsdexTrackStatus.Suspended, CoastListId = coastListId });

    public Task UnsuspendAsdexTrack(string facilityId, string trackId) =>
        AmendTrack<AsdexTrackDto>(Topic.AsdexTracks(facilityId), trackId, t => t with { Status = AsdexTrackStatus.Associated, CoastListId = null });

    public Task TerminateAsdexTrack(string facilityId, string trackId) => TerminateTrack(Topic.AsdexTracks(facilityId), trackId);

    /// <summary>
    /// Turns the aircraft's alerts off or, when off, on again, as the display toggles them.
    /// </summary>
    public Task InhibitAsdexAlerts(string facilityId, string aircraftId) =>
        mState.FindEntity(Topic.AsdexTargets(facilityId), aircraftId) is AsdexTargetDto target
            ? Amend<AsdexTargetDto>(Topic.AsdexTargets(facilityId), aircraftId, t => t with { AlertsInhibited = !target.AlertsInhibited })
            : Task.CompletedTask;

    public async Task EnableAllAsdexAlerts(string facilityId)
    {
        var topic = Topic.AsdexTargets(facilityId);
        foreach (var target in mState.GetEntities(topic).OfType<AsdexTargetDto>().Where(t => t.AlertsInhibited))
        {
            await Amend<AsdexTargetDto>(topic, target.AircraftId, t => t with { AlertsInhibited = false });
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
