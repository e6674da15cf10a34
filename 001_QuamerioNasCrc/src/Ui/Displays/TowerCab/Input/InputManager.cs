/*
 * Holds the command line text as state that slew, key and text input events edit in turn.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input;

/// <summary>
/// The tower cab's command line: typed text collects until Enter or Escape clears it, and a
/// slewed aircraft adds its ID.
/// </summary>
public class InputManager : IInputManager
{
    public bool HasCommandInput => CommandInput.Length > 0;
    public string CommandInput { get; private set; } = "";
    public string CommandResponse { get; set; } = "";

    public Task HandleAircraftSlewed(TowerCabAircraft aircraft)
    {
        // A slew trims trailing spaces and appends the id after one space, e.g. "QT " plus AAL12
        // gives "QT AAL12"; with empty input, the id alone becomes the input.
        CommandInput = HasCommandInput ? $"{CommandInput.TrimEnd()} {aircraft.AircraftId}" : aircraft.AircraftId;
        return Task.CompletedTask;
    }

    public void HandleKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Back when HasCommandInput:
                // Drops the last character; the HasCommandInput guard keeps an empty input away
                // from this range.
                CommandInput = CommandInput[..^1];
                break;
            case Key.Escape:
            case Key.Enter:
                CommandInput = "";
                CommandResponse = "";
                break;
        }
    }

    public void HandleKeyPress(TextInputEventArgs e)
    {
        // Only text whose first character is not a control character is added, in upper case.
        if (!string.IsNullOrEmpty(e.Text) && !char.IsControl(e.Text[0]))
        {
            CommandInput += e.Text.ToUpperInvariant();
        }
    }

    public void HandleKeyUp(KeyEventArgs e)
    {
    }
}
