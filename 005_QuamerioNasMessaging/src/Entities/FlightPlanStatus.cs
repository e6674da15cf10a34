/*
 * Flight plan states numbered zero to two; Proposed is the default.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum FlightPlanStatus
{
    Proposed,
    Tentative,
    Active
}
