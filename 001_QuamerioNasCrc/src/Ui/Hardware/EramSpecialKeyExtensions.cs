/*
 * Maps a zero-based button index to an EramSpecialKey by adding one, returning NoOp when the
 * result is not a defined member.
 */
namespace Quamerio.Nas.Crc.Ui.Hardware;

internal static class EramSpecialKeyExtensions
{
    public static EramSpecialKey ToEramSpecialKey(this int buttonIndex)
    {
        try
        {
            var key = (EramSpecialKey)(buttonIndex + 1);
            return Enum.IsDefined(key) ? key : EramSpecialKey.NoOp;
        }
        catch
        {
            return EramSpecialKey.NoOp;
        }
    }
}
