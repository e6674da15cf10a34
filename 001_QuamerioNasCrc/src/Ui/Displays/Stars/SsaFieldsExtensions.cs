/*
 * Flag helpers for SsaFields that return a new value and never change their input.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public static class SsaFieldsExtensions
{
    public static bool IsSet(this SsaFields fields, SsaFields flags)
    {
        // True only when every bit in flags is set. If flags is empty, the result is always true.
        return (fields & flags) == flags;
    }

    public static SsaFields Set(this SsaFields fields, SsaFields flags)
    {
        return fields | flags;
    }

    public static SsaFields Clear(this SsaFields fields, SsaFields flags)
    {
        return fields & ~flags;
    }

    public static SsaFields Toggle(this SsaFields fields, SsaFields flags)
    {
        return fields ^ flags;
    }
}
