namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// Something that can confine the mouse to an area and clip it again when its window is
/// reactivated.
/// </summary>
public interface IClipsMouse
{
    bool IsMouseClipped { get; }

    void RestoreMouseCapture() { }
}
