/*
 * Error shown as ILL MAP, carrying the detail message passed by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalMapException(string message) : StarsException("ILL MAP", message);
