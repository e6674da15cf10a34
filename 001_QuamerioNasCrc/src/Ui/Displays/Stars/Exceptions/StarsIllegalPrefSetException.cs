/*
 * Takes no arguments; it shows ILL PREFSET with the message "Pref set not found."
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalPrefSetException() : StarsException("ILL PREFSET", "Pref set not found.");
