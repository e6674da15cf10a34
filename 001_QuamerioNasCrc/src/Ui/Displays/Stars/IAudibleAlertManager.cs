/*
 * One parameterless method, SoundOrSilenceAlert, with no result.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public interface IAudibleAlertManager
{
    void SoundOrSilenceAlert();
}
