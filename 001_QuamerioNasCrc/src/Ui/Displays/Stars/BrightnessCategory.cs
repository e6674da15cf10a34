/*
 * Lists the brightness categories, valued 0 to 16 by declaration order.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public enum BrightnessCategory
{
    Dcb,
    Bkc,
    Mpa,
    Mpb,
    Fdb,
    Lst,
    Pos,
    Ldb,
    Oth,
    Tls,
    Rr,
    Cmp,
    Bcn,
    Pri,
    Hst,
    Wx,

    Wxc
}
