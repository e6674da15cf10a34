/*
 * Error shown as ILL FNCT, with a detail message given by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalFunctionException(string message) : StarsException("ILL FNCT", message);
