/*
 * Shows a PhysicalKey as its enum name, with None as empty text, and reads typed text back into a
 * key.
 */
using System;
using System.Globalization;
using Avalonia.Input;
using Avalonia.Data.Converters;

namespace Quamerio.Nas.Crc.Ui.Converters;

/// <summary>
/// PhysicalKey.None shows as an empty box.
/// </summary>
public class PhysicalKeyToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is PhysicalKey.None ? "" : value?.ToString();

    /// <summary>
    /// Text that doesn't parse, including null or empty, becomes PhysicalKey.None, which Convert
    /// shows again as an empty box; the generic TryParse used here is case-sensitive.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Enum.TryParse<PhysicalKey>(value as string, out var key) ? key : PhysicalKey.None;
}
