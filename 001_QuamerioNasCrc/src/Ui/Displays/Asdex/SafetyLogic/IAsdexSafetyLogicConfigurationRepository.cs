/*
 * Reads runways, the runway configuration and the positions with inhibited arrival alerts. It
 * returns nullable AsdexSafetyLogicConfigurationDto values for three requested changes, whose
 * parameters match the matching IInputManager requests. The exception is runway configuration,
 * which is taken here by id rather than as an object.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;

using System.Collections.Generic;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Entities;

public interface IAsdexSafetyLogicConfigurationRepository
{
    public IEnumerable<AsdexRunwayDto> GetAllRunways();
    public AsdexRunwayDto? GetRunwayById(string id);
    public AsdexRunwayConfiguration? GetRunwayConfiguration();
    public IEnumerable<string> GetAllInhibitedArrivalAlertPositionIds();
    public AsdexSafetyLogicConfigurationDto? GetOpenCloseRunwayDto(string runwayId, bool isClosed);
    public AsdexSafetyLogicConfigurationDto? GetSetRunwayConfigurationDto(string configurationId);
    public AsdexSafetyLogicConfigurationDto? GetEnableInhibitArrivalAlertsDto(string positionId, bool isInhibited);
}
