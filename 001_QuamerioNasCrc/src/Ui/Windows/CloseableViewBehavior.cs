/*
 * Lets a view model close its window: once a window with this behavior has loaded, the window's
 * Close is subscribed to CloseView on a DataContext that implements IViewCloser.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Quamerio.Nas.Crc.Ui.Windows;

public class CloseableViewBehavior : Behavior<Window> {
    protected override void OnAttached() {
        base.OnAttached();
        AssociatedObject!.Loaded += Window_Loaded;
    }

    private void Window_Loaded(object? sender, RoutedEventArgs e) {
        var window = sender as Window;
        if (window is null) return;

        // The DataContext is read only once, at Loaded, so a context assigned later is not wired.
        if (window.DataContext is not IViewCloser closer) return;
        closer.CloseView += window.Close;
    }
}
