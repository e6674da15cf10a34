/*
 * An icon with a location and aircraft id, passed to HandleIconSlew.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

using Quamerio.Nas.Common;

public interface ISelectableIcon
{
    public GeoPoint Location { get; }
    public string AircraftId { get; }
}
