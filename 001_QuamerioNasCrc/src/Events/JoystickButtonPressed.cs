namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// A button pressed on a game controller, named as the system reports it.
/// </summary>
public record JoystickButtonPressed(string JoystickName, int Button) : IGlobalEvent;
