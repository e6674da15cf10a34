/*
 * Creates a SaabSaid window from its settings and the unscaled display size. isMainWindow defaults
 * to false, so callers must pass true for the main window.
 */
using System.Drawing;
using Ninject;
using Ninject.Extensions.Factory;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

public interface ISaabSaidWindowFactory
{
    SaabSaidWindow CreateWindow(SaabSaidWindowSettings settings, Size unscaledDisplaySize, bool isMainWindow = false);
}
