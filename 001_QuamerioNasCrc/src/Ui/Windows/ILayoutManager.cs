/*
 * Registers and unregisters windows with their WindowSettings; UpdateAllWindowSettings acts on all
 * of them at once.
 */
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.Windows;

public interface ILayoutManager
{
    void RegisterWindow(
        Window window,
        WindowSettings settings);

    void UnregisterWindow(
        Window window);

    void UpdateAllWindowSettings();
}
