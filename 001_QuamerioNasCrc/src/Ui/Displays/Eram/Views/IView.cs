/*
 * Every member has a default no-op, so views override only what they need.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public interface IView
{
    Task Initialize() => Task.CompletedTask;

    void Render()
    {
    }

    void WindowActivated()
    {
    }
}
