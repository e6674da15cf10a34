/*
 * Receives key and mouse input and starts repeating an action while a given mouse button is held.
 */
using System;
using Avalonia.Input;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

public interface IAutoRepeatManager
{
    void HandleKeyDown(KeyEventArgs e);

    void HandleMouseDown();

    void HandleMouseUp(CRCMouseEventArgs e);

    void StartAutoRepeat(Action action, MouseButton heldButton);
}
