/*
 * Five position kinds; Artcc is zero and the default, and Other is four.
 */
namespace Quamerio.Nas.Messaging.Entities;

public enum PositionType
{
    Artcc,
    NonNas,
    Tracon,
    Atct,
    Other
}
