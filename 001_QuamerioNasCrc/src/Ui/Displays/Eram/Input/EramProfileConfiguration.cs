namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// ERAM settings kept with the profile rather than with one display.
/// </summary>
public class EramProfileConfiguration
{
    public EramKeyboardSector? KeyboardSector { get; set; }
}
