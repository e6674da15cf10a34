/*
 * Enumerates five button kinds: normal, toggle, spinner, enable and weather.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public enum DcbButtonType
{
    Normal,
    Toggle,
    Spinner,
    Enable,
    Weather,
}
