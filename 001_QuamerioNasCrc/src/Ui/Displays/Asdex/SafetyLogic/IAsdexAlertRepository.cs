/*
 * Reads the current Asdex alerts, whole or as aircraft ids, and tests whether an aircraft, or any
 * aircraft at all, is in alert.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;

using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

public interface IAsdexAlertRepository
{
    public bool AircraftIsInAlert(string aircraftId);
    public bool AlertInProgress();
    public IEnumerable<AsdexAlertDto> GetAll();
    public IEnumerable<string> GetAllAlertAircraftIds();
}
