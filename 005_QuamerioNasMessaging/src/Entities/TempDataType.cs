/*
 * Three temp data kinds: RestrictedArea is zero, ClosedArea is one and Text is two.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum TempDataType
{
    RestrictedArea,
    ClosedArea,
    Text
}
