/*
 * Flag helpers for GiTextLines that return a new value and never change their input.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public static class GiTextLinesExtensions
{
    public static bool IsSet(this GiTextLines lines, GiTextLines flags)
    {
        // True only when every bit in flags is set. One set bit out of two required bits gives
        // false.
        return (lines & flags) == flags;
    }

    public static GiTextLines Set(this GiTextLines lines, GiTextLines flags)
    {
        return lines | flags;
    }

    public static GiTextLines Clear(this GiTextLines lines, GiTextLines flags)
    {
        return lines & ~flags;
    }

    public static GiTextLines Toggle(this GiTextLines lines, GiTextLines flags)
    {
        return lines ^ flags;
    }
}
