/*
 * Lets callers check for the STARS keyboard without reaching its events.
 */
namespace Quamerio.Nas.Crc.Ui.Hardware;

public interface IVcsStarsKeyboardReader
{
  bool IsKeyboardPresent { get; }
}
