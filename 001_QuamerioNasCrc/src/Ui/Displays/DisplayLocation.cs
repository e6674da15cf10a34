using System.Drawing;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
///     Represents a location on a generic display.
///     Records any Geo location, and the matching screen location.
/// </summary>
/// <param name="GeoLocation">Geo location</param>
/// <param name="ScreenLocation">Screen location</param>
public record DisplayLocation(GeoPoint GeoLocation, Point ScreenLocation);
