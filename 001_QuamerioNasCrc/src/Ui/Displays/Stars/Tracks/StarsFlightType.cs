/*
 * Combinable flags: Departure|Arrival is 3, and None is 0.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

[Flags]
public enum StarsFlightType
{
    None = 0,
    Departure = 1 << 0,
    Arrival = 1 << 1,
    Overflight = 1 << 2,
}
