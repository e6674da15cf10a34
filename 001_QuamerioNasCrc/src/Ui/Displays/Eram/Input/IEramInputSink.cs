using Avalonia.Input;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

/// <summary>
/// A view that takes mouse and key input. The display offers each mouse event at every pick
/// precedence in order; id names the instance (e.g. a tear-off) the precedence stands for. A sink
/// returns true when it took the event.
/// </summary>
public interface IEramInputSink
{
    bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id) => false;

    bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id) => false;

    bool HandleMouseUp(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id) => false;

    bool HandleKeyDown(KeyEventArgs e) => false;

    bool HandleKeyPress(TextInputEventArgs e) => false;

    bool HandleKeyUp(KeyEventArgs e) => false;
}
