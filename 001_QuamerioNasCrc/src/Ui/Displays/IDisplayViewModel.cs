namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// The view model of one display shown as a tab of a display window.
/// </summary>
public interface IDisplayViewModel : IDisposable
{
    DisplaySettings BaseSettings { get; }
    bool IsCloseable { get; }
    bool IsSelected { get; set; }
    bool FocusOnLoad { get; set; }
    bool IsConfigurable { get; }
}
