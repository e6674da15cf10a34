/*
 * Three track states; Normal is zero and therefore the default value.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum EramTrackStatus
{
    Normal,
    Coasting,
    Frozen
}
