/*
 * Two string lookups: the configuration for a terminal sector, and a display string.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Configuration;

public interface IStarsConfigurationManager
{
    string ConfigurationForTerminalSector(string terminalSector);
    string ConfigurationDisplay();
}
