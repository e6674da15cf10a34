/*
 * Gives true for any non-null bound value and false for null; ConvertBack throws, so bind it one
 * way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Quamerio.Nas.Crc.Ui.Converters;

public class IsNotNullToBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value != null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
