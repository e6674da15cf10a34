/*
 * Shows a DisplayType through DisplayTypeName and any other value through ToString, giving null
 * for null; converting back is not supported.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Converters;

public class DisplayTypeToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is DisplayType type ? type.DisplayTypeName() : value?.ToString();

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
