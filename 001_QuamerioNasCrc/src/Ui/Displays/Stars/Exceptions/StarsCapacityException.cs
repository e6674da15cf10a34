/*
 * Error shown as CAPACITY, with a detail message given by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsCapacityException(string message) : StarsException("CAPACITY", message);
