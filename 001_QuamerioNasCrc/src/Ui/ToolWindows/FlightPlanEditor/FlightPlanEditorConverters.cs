using System.Globalization;
using Avalonia.Data.Converters;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;

/// <summary>
/// Shows dashes while no CID is assigned.
/// </summary>
public class CidNullToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value as string ?? "---";

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>
/// Beacon codes show as four digits, or nothing while none is assigned.
/// </summary>
public class BeaconCodeToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is int code ? code.ToString("D4") : "";

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
