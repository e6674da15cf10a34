/*
 * Error shown as ILL PARAM, with a caller-supplied detail message attached.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalParameterException(string message) : StarsException("ILL PARAM", message);
