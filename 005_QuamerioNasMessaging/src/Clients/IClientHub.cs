using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Messaging.Clients;

/// <summary>
/// The calls a client makes on the network hub. Facility-scoped calls name the facility whose
/// display sent them.
/// </summary>
public interface IClientHub
{
    Task StartSession(StartSessionDto dto);
    Task EndSession();
    Task ActivateSession();
    Task DeactivateSession();
    Task SetFrequencies(SetFrequenciesDto dto);

    Task Subscribe(Topic topic);
    Task Unsubscribe(Topic topic);

    Task SendRadioMessage(string text);
    Task SendPrivateMessage(string to, string text);
    Task SendAtcMessage(string text);
    Task SendBroadcastMessage(string text);
    Task SendVnasBroadcastMessage(string text);
    Task SendWallopMessage(string text);

    /// <summary>
    /// Null when the callsign is not known to the server.
    /// </summary>
    Task<string?> GetRealName(string callsign);
    Task RequestControllerInfo(string callsign);
    Task SetControllerInfo(string controllerInfo);

    Task SetVoiceType(string aircraftId, VoiceType voiceType);
    Task RequestNewBeaconCode(string aircraftId);
    Task AmendFlightPlan(FlightPlanDto flightPlan);

    /// <summary>
    /// Returns the position's auto-track airport list as the server holds it after the update; an
    /// empty request only reads it.
    /// </summary>
    Task<List<string>> UpdateAutoTrackAirports(UpdateAutoTrackAirportsDto dto);

    Task<EramMessageProcessingResultDto> ProcessEramMessage(ProcessEramMessageDto dto);
    Task SetEramSectorConfiguration(EramSectorConfigurationDto configuration);
    Task SetEramCrrGroupColor(string label, CrrColor color);
    Task ClearOrDeleteEramCrrGroup(string label);
    Task ToggleEramDwellLock(string aircraftId);
    Task ClearEramPointout(string aircraftId, string pointoutId);

    Task UpdateStarsSharedTrackState(UpdateStarsSharedTrackStateDto dto);
    Task<StarsCommandProcessingResultDto> ProcessStarsCommand(ProcessStarsCommandDto dto);

    Task AddAsdexTempData(string facilityId, AsdexTempDataDto tempData);
    Task DeleteAsdexTempData(string facilityId, string tempDataId);

    /// <summary>
    /// Returns the set already holding the data (positive), -1 for a refused set, anything else
    /// once saved.
    /// </summary>
    Task<int> SaveAsdexTempDataPreset(string facilityId, AsdexTempDataPresetDto preset);
    Task DeleteAsdexTempDataPreset(string facilityId, int presetId);
    Task ToggleAsdexTempDataPreset(string facilityId, int presetId);
    Task EditAsdexDbFields(EditAsdexDbFieldsDto dto);
    Task TagAsdexTarget(string facilityId, string aircraftId);
    Task TerminateAsdexTrack(string facilityId, string trackId);
    Task SuspendAsdexTrack(string facilityId, string trackId);
    Task UnsuspendAsdexTrack(string facilityId, string trackId);
    Task InhibitAsdexAlerts(string facilityId, string aircraftId);
    Task EnableAllAsdexAlerts(string facilityId);
    Task UpdateAsdexSafetyLogicConfiguration(string facilityId, AsdexSafetyLogicConfigurationDto configuration);

    Task AddSaabSaidTempData(string facilityId, SaabSaidTempDataDto tempData);
    Task DeleteSaabSaidTempData(string facilityId, string tempDataId);

    /// <summary>
    /// Same results as <see cref="SaveAsdexTempDataPreset"/>.
    /// </summary>
    Task<int> SaveSaabSaidTempDataPreset(string facilityId, SaabSaidTempDataPresetDto preset);
    Task DeleteSaabSaidTempDataPreset(string facilityId, int presetId);
    Task ToggleSaabSaidTempDataPreset(string facilityId, int presetId);
    Task EditSaabSaidDbFields(EditSaabSaidDbFieldsDto dto);
    Task TagSaabSaidTarget(string facilityId, string aircraftId);
    Task TerminateSaabSaidTrack(string facilityId, string trackId);
    Task SuspendSaabSaidTrack(string facilityId, string trackId);
    Task UnsuspendSaabSaidTrack(string facilityId, string trackId);
}
