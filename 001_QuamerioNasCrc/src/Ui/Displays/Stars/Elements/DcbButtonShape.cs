/*
 * Enumerates three button shapes: half height, full height and weather.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public enum DcbButtonShape
{
    HalfHeight,
    FullHeight,
    Weather,
}
