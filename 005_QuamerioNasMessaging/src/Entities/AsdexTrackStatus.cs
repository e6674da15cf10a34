/*
 * Seven track states; Unassociated is zero and therefore the default value.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum AsdexTrackStatus
{
    Unassociated,
    Associated,
    ManuallyTagged,
    Coasting,
    CoastingVisible,
    Dropped,
    Suspended
}
