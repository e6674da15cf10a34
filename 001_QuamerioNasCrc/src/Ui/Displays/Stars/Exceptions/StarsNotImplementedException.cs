/*
 * Takes no arguments; it shows NOT IMPLEMENTED with a fixed detail message.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsNotImplementedException() : StarsException("NOT IMPLEMENTED", "This functionality is not yet implemented.");
