/*
 * Lets elements claim mouse-down input; the default handler declines.
 */
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input;

public interface IInputSink
{
    int InputPriority { get; }
    
    bool HandleMouseDown(CRCMouseEventArgs e) { return false; }
}
