/*
 * Error shown as RANGE LIMIT, carrying the detail message passed by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsRangeLimitException(string message) : StarsException("RANGE LIMIT", message);
