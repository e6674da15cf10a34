/*
 * Two hold bar states; Suppressed, being first, is zero and the default.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum AsdexHoldBarStatus
{
    Suppressed,
    Active
}
