/*
 * Error shown as ILL FNCT - CRDA OFF, with a caller-given detail message.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsCrdaOffException(string message) : StarsException("ILL FNCT - CRDA OFF", message);
