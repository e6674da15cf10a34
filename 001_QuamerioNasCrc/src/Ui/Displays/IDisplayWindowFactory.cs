namespace Quamerio.Nas.Crc.Ui.Displays;

using Ninject.Extensions.Factory;

/// <summary>
/// Provides the ability to create new display windows.
/// </summary>
public interface IDisplayWindowFactory
{
    /// <summary>
    /// Each window is built around its own settings object.
    /// </summary>
    public DisplayWindow CreateDisplayWindow(DisplayWindowSettings displayWindowSettings);
}
