/*
 * Base window for dialogs that adds a CloseableViewBehavior and a CloseOnEscapeBehavior to itself
 * when it is constructed.
 */
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.Dialogs
{
    public class DialogWindow : Window
    {
        public DialogWindow()
        {
            Interaction.GetBehaviors(this).Add(new CloseableViewBehavior());
            Interaction.GetBehaviors(this).Add(new CloseOnEscapeBehavior());
        }
    }
}
