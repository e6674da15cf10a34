using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

/// <summary>
/// Creates <see cref="AsdexWindow"/> instances.
/// </summary>
public interface IAsdexWindowFactory
{
    /// <summary>
    /// Creates an <see cref="AsdexWindow"/>.
    /// </summary>
    public AsdexWindow CreateWindow(AsdexWindowSettings settings, Size unscaledDisplaySize, bool isMainWindow = false);
}
