/*
 * Something selectable on the display, with a geographic location and an aircraft id.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

public interface ISelectableIcon
{
    GeoPoint Location { get; }
    string AircraftId { get; }
}
