using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// An element that sets the cursor for the pointer's position; asked in ascending CursorPriority
/// until one returns true.
/// </summary>
public interface ICursorChanger
{
    int CursorPriority { get; }

    bool HandleMouseMove(CRCMouseEventArgs e);
}
