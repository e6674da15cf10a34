using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public static class StarsSpecialPurposeCodesExtensions
{
    private const StarsSpecialPurposeCodes ALERT_CODES = StarsSpecialPurposeCodes.HJ | StarsSpecialPurposeCodes.RF |
        StarsSpecialPurposeCodes.EM | StarsSpecialPurposeCodes.LL | StarsSpecialPurposeCodes.MI |
        StarsSpecialPurposeCodes.CA | StarsSpecialPurposeCodes.LA;

    /// <summary>
    /// The special purpose code a beacon code squawks: 7500 hijack, 7600 radio failure, 7700
    /// emergency, 7400 lost link, 7777 military intercept; None for any other code.
    /// </summary>
    public static StarsSpecialPurposeCodes ToStarsSpecialPurposeCodes(this int beaconCode) => beaconCode switch
    {
        7500 => StarsSpecialPurposeCodes.HJ,
        7600 => StarsSpecialPurposeCodes.RF,
        7700 => StarsSpecialPurposeCodes.EM,
        7400 => StarsSpecialPurposeCodes.LL,
        7777 => StarsSpecialPurposeCodes.MI,
        _ => StarsSpecialPurposeCodes.None
    };

    public static bool IsStarsSpecialPurposeCode(this int beaconCode) =>
        beaconCode.ToStarsSpecialPurposeCodes() != StarsSpecialPurposeCodes.None;

    /// <summary>
    /// Alert codes are drawn in the alert colour, the others in the caution colour.
    /// </summary>
    public static bool HasAlertCode(this StarsSpecialPurposeCodes codes) => (codes & ALERT_CODES) != 0;

    public static StarsSpecialPurposeCodes Set(this StarsSpecialPurposeCodes codes, StarsSpecialPurposeCodes flags) => codes | flags;
}
