namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// A rejected message; its text is shown as an error in the feedback area.
/// </summary>
public class EramMessageException(string message) : Exception(message);
