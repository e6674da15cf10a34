using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

/// <summary>
/// Behavior that can be attached to a Window to allow it to be closed using the ESC key.
/// </summary>
public class CloseOnEscapeBehavior : Behavior<Window>
{
    /// <summary>
    /// The KeyDown handler is attached to the window here and removed in OnDetaching, so a detached
    /// behavior never closes the window.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.KeyDown += Window_KeyDown;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        
        AssociatedObject.KeyDown -= Window_KeyDown;
    }

    private void Window_KeyDown(object? sender, KeyEventArgs e)
    {
        if (sender is not Window window)
        {
            return;
        }

        if (e.Key == Key.Escape)
        {
            // Marking the key handled stops Escape from reaching other handlers once the window
            // closes.
            e.Handled = true;
            window.Close();
        }
    }
}
