using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

/// <summary>
/// A saved view of the display that a bookmark index recalls.
/// </summary>
public record EramDisplayBookmark(int Index, GeoPoint Center, double Range, bool TopDownModeEnabled, MapFilters Filters);
