/*
 * Takes keyboard and mouse input for the Stars display and exposes the resulting state: the
 * current command, its parameter text, an error and the readout area lines. Key input arrives in
 * three handlers: key down, text input and key up. Clicks arrive separately for the scope, tracks,
 * ghost tracks and ground targets, each with its own handler. ShowError, SetReadoutAreaContent and
 * StartCommand let other code set that state directly.
 */
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Common.GroundTargets;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public interface IInputManager
{
    string Error { get; }
    string ParameterString { get; }
    StarsCommandType? CurrentCommand { get; }
    List<string> ReadoutArea { get; }

    void HandleKeyDown(
        KeyEventArgs e);

    void HandleKeyPress(
        TextInputEventArgs e);

    void HandleKeyUp(
        KeyEventArgs e);

    void HandleScopeClicked(
        GeoPoint location,
        CRCMouseEventArgs e);

    void HandleTrackClicked(
        Track track,
        bool isMiddleClick,
        CRCMouseEventArgs e);

    void HandleGhostTrackClicked(
        GhostTrack track,
        CRCMouseEventArgs e);

    void HandleGroundTargetClicked(
        GroundTarget target);

    void ShowError(
        string error);

    void SetReadoutAreaContent(
        string content);

    void StartCommand(
        StarsCommandType commandType);
}
