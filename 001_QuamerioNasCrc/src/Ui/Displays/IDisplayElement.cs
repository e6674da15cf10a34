namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// One layer of a display: initialised once when the display loads, then rendered every frame.
/// </summary>
public interface IDisplayElement
{
    Task Initialize() => Task.CompletedTask;

    void Render() { }
}
