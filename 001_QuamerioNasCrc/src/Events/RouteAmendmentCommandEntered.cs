

/*
 * Event record holding one command string; equal strings give equal events.
 */
namespace Quamerio.Nas.Crc.Events;

public record RouteAmendmentCommandEntered(string Command) : IGlobalEvent;
