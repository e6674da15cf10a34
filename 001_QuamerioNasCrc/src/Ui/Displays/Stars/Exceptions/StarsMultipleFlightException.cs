/*
 * Error shown as MULTIPLE FLIGHT, with a caller-supplied detail message attached.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsMultipleFlightException(string message) : StarsException("MULTIPLE FLIGHT", message);
