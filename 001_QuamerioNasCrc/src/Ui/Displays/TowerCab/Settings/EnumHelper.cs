using System.ComponentModel;
using System.Reflection;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;

public static class EnumHelper
{
    /// <summary>
    /// Each value with its DescriptionAttribute text, or its name when it has none.
    /// </summary>
    public static Dictionary<T, string> GetEnumDescriptions<T>() where T : struct, Enum =>
        Enum.GetValues<T>().ToDictionary(v => v,
            v => typeof(T).GetField(v.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? v.ToString());
}
