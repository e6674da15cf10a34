/*
 * Maps a zero-based button index to a KsdSpecialKey by adding one, returning NoOp when the result
 * is not a defined member.
 */
namespace Quamerio.Nas.Crc.Ui.Hardware;

internal static class KsdSpecialKeyExtensions
{
    public static KsdSpecialKey ToKsdSpecialKey(this int buttonIndex)
    {
        try
        {
            var key = (KsdSpecialKey)(buttonIndex + 1);
            return Enum.IsDefined(key) ? key : KsdSpecialKey.NoOp;
        }
        catch
        {
            return KsdSpecialKey.NoOp;
        }
    }
}
