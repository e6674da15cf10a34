/*
 * Exposes a settable CloseView Action used to close a view.
 */
namespace Quamerio.Nas.Crc.Ui.Windows;

public interface IViewCloser
{
    Action CloseView { get; set; }
}
