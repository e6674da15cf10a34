/*
 * Maps each brightness category to its minimum level: Fdb gives 0, Dcb and Lst give 25, the five
 * listed map categories give 5, and any other category gives 0.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public static class BrightnessCategoryExtensions
{
    public static int Minimum(this BrightnessCategory category) => category switch
    {
        BrightnessCategory.Fdb => 0,
        BrightnessCategory.Dcb or
            BrightnessCategory.Lst => 25,
        BrightnessCategory.Bkc or
            BrightnessCategory.Mpa or
            BrightnessCategory.Mpb or
            BrightnessCategory.Rr or
            BrightnessCategory.Wx => 5,
        _ => 0
    };
}
