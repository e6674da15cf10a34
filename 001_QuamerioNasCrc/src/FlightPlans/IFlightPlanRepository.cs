/*
 * Synchronous flight plan access: lookup by aircraft ID, CID or integer beacon code, plus listing
 * all plans and existence checks.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.FlightPlans;

public interface IFlightPlanRepository
{
    FlightPlan Get(string aircraftId);
    List<FlightPlan> GetAll();
    bool Exists(string aircraftId);
    FlightPlan FindByCid(string cid);
    FlightPlan FindByBeaconCode(int beaconCode);
}
