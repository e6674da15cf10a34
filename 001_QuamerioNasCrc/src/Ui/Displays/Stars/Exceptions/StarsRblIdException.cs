/*
 * Error shown as RBL ID, with a detail message given by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsRblIdException(string message) : StarsException("RBL ID", message);
