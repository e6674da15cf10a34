/*
 * Takes no arguments; it shows POSITION NOT ACTIVE with a fixed detail message.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsPositionNotActiveException() : StarsException("POSITION NOT ACTIVE", "Position is not active.");
