/*
 * Three conflict states; NoConflict is zero, so an unset value reads as NoConflict.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum EramConflictStatus
{
    NoConflict,
    ControlledControlled,
    ControlledUncontrolled
}
