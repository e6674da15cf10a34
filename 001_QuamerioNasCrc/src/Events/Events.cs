namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Event that triggers if there is text to echo in RCAG areas
/// </summary>
public record TextEchoRequested(string Text) : IGlobalEvent;

/// <summary>
/// Event that triggers when a note is created
/// </summary>
public record NoteCreated(string Text) : IGlobalEvent;
