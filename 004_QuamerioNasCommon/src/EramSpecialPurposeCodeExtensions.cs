namespace Quamerio.Nas.Common;

/// <summary>
/// Maps beacon codes (octal digits written as a decimal number) to ERAM special purpose codes.
/// </summary>
public static class EramSpecialPurposeCodeExtensions
{
    public static EramSpecialPurposeCode ToSpc(this int beaconCode) => beaconCode switch
    {
        7500 => EramSpecialPurposeCode.HIJK,
        7600 => EramSpecialPurposeCode.RDOF,
        7700 => EramSpecialPurposeCode.EMRG,
        1276 => EramSpecialPurposeCode.ADIZ,
        7777 => EramSpecialPurposeCode.AFIO,
        7400 => EramSpecialPurposeCode.LLNK,
        _ => EramSpecialPurposeCode.None
    };

    public static bool IsSpc(this int beaconCode) => beaconCode.ToSpc() != EramSpecialPurposeCode.None;
}
