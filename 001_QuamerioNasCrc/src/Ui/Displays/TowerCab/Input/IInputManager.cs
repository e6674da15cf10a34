/*
 * Handles tower cab key events and asynchronous aircraft slews. Exposes whether there is command
 * input, its text, and a settable command response.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input;

public interface IInputManager
{
    bool HasCommandInput { get; }
    string CommandInput { get; }
    string CommandResponse { get; set; }

    Task HandleAircraftSlewed(
        TowerCabAircraft aircraft);

    void HandleKeyDown(
        KeyEventArgs e);

    void HandleKeyPress(
        TextInputEventArgs e);

    void HandleKeyUp(
        KeyEventArgs e);
}
