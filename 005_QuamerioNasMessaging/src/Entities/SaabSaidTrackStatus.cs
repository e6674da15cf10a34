/*
 * Ten track states; the first seven match AsdexTrackStatus in both name and number.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum SaabSaidTrackStatus
{
    Unassociated,
    Associated,
    ManuallyTagged,
    Coasting,
    CoastingVisible,
    Dropped,
    Suspended,
    Dwell,
    Nil,
    NewlyCorrelated
}
