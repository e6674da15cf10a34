/*
 * Three temp data kinds in the same order as TempDataType, so the numeric values line up.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum SaabSaidTempDataType
{
    RestrictedArea,
    ClosedArea,
    Text
}
