using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Quamerio.Nas.Crc.Ui.Extensions;

namespace Quamerio.Nas.Crc.Ui.Converters;

/// <summary>
/// Turns an enum value into the matching item of an EnumBindingSource list, and back.
/// </summary>
public class EnumDescriptionConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Enum e ? EnumBindingSourceExtension.Describe(e) : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        (value as EnumerationMember)?.Value;
}
