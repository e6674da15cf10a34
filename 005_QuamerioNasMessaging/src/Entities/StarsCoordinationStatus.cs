/*
 * Nine coordination states numbered zero to eight; Unsent is the default.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum StarsCoordinationStatus
{
    Unsent,
    Unacknowledged,
    Acknowledged,
    Recalled,
    DepartureExpirationWarning,
    VoidUnacknowledged,
    Released,
    Amended,
    Transfer
}
