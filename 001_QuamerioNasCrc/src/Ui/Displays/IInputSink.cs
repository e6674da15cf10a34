using Avalonia.Input;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// An element offered mouse and keyboard input in ascending InputPriority; a handler returns true
/// when it consumes the input. The defaults ignore it.
/// </summary>
public interface IInputSink
{
    int InputPriority { get; }

    bool HandleMouseDown(CRCMouseEventArgs e) => false;

    bool HandleMouseUp(CRCMouseEventArgs e) => false;

    bool HandleMouseMove(CRCMouseEventArgs e) => false;

    bool HandleMouseWheel(CRCMouseWheelEventArgs e) => false;

    bool HandleMouseLeave() => false;

    bool HandlePreviewKeyDown(KeyEventArgs e) => false;

    bool HandleKeyDown(KeyEventArgs e) => false;

    bool HandleKeyPress(TextInputEventArgs e) => false;

    bool HandleKeyUp(KeyEventArgs e) => false;

    /// <summary>
    /// Seen by every sink before any handles the move; null when the pointer leaves.
    /// </summary>
    void PreviewHandleMouseMove(PointerEventArgs? e) { }
}
