namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public static class SystemListTypesExtensions
{
    /// <summary>
    /// True only when every bit in flags is set.
    /// </summary>
    public static bool IsSet(this SystemListTypes lists, SystemListTypes flags) => (lists & flags) == flags;

    public static SystemListTypes Set(this SystemListTypes lists, SystemListTypes flags) => lists | flags;

    public static SystemListTypes Clear(this SystemListTypes lists, SystemListTypes flags) => lists & ~flags;
}
