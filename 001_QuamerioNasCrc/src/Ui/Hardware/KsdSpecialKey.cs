/*
 * Enumerates NoOp, K1 to K9, then RangeInc, VectorInc, RangeDec and VectorDec.
 */
namespace Quamerio.Nas.Crc.Ui.Hardware;

public enum KsdSpecialKey
{
    NoOp,
    K1,
    K2,
    K3,
    K4,
    K5,
    K6,
    K7,
    K8,
    K9,
    RangeInc,
    VectorInc,
    RangeDec,
    VectorDec,
}
