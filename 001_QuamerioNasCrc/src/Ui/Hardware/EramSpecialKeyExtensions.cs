namespace Quamerio.Nas.Crc.Ui.Hardware;

internal static class EramSpecialKeyExtensions
{
    /// <summary>
    /// Button indexes start at 0 while key values start at 1, so index 0 gives value 1.
    /// </summary>
    public static EramSpecialKey ToEramSpecialKey(this int buttonIndex)
    {
        try
        {
            return (EramSpecialKey)(buttonIndex + 1);
        }
        catch
        {
            return EramSpecialKey.NoOp;
        }
    }
}
