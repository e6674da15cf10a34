// Stands in for the network's SAAB SAID services: the temp data sets clients save, toggle and delete, and
// the track calls (tag, edit, suspend, terminate) on the tracks the hub holds.
using Quamerio.Nas.Messaging.Commands;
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

    public Task TagSaabSaidTarget(string facilityId, string aircraftId) =>
        TagTarget<SaabSaidTrackDto>(Topic.SaabSaidTracks(facilityId), aircraftId, t => t.AircraftId,
            t => t with { Status = SaabSaidTrackStatus.ManuallyTagged, Callsign = aircraftId, CoastListId = null });

    public Task EditSaabSaidDbFields(EditSaabSaidDbFieldsDto dto) =>
        AmendTrack<SaabSaidTrackDto>(Topic.SaabSaidTracks(dto.FacilityId), dto.TrackId, t => t with
        {
            Callsign = dto.Callsign, BeaconCode = int.TryParse(dto.BeaconCode, out var code) ? code : null, Category = dto.Category,
            AircraftType = dto.AircraftType, Fix = dto.Fix, Scratchpad1 = dto.Scratchpad1, Scratchpad2 = dto.Scratchpad2
        });

    public Task SuspendSaabSaidTrack(string facilityId, string trackId) =>
        SuspendTrack<SaabSaidTrackDto>(Topic.SaabSaidTracks(facilityId), trackId, t => t.CoastListId,
            (t, coastListId) => t with { Status = SaabSaidTrackStatus.Suspended, CoastListId = coastListId });

    public Task UnsuspendSaabSaidTrack(string facilityId, string trackId) =>
        AmendTrack<SaabSaidTrackDto>(Topic.SaabSaidTracks(facilityId), trackId, t => t with { Status = SaabSaidTrackStatus.Associated, CoastListId = null });

    public Task TerminateSaabSaidTrack(string facilityId, string trackId) => TerminateTrack(Topic.SaabSaidTracks(facilityId), trackId);
}
