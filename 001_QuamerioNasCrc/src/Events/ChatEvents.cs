/*
 * Global events that ask for a chat tab, keyed by callsign, to be opened, focused or closed.
 */
namespace Quamerio.Nas.Crc.Events;

public record ChatTabRequested(string Callsign, bool RequestControllerInfo) : IGlobalEvent;

public record ChatTabFocusRequested(string Callsign) : IGlobalEvent;
public record ChatTabCloseRequested(string Callsign) : IGlobalEvent;
