/*
 * Exposes a settable flag that turns top-down mode on or off.
 */
namespace Quamerio.Nas.Crc.Ui.Displays;

public interface ISupportsTopDownMode
{
    public bool TopDownModeEnabled { get; set; }
}
