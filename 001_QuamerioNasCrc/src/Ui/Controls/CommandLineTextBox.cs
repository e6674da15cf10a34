using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace Quamerio.Nas.Crc.Ui.Controls;

/// <summary>
/// A text box whose Enter runs SubmitCommand with the text and clears it. With a
/// CommandLineViewModel as data context, up and down recall the lines entered before.
/// </summary>
public class CommandLineTextBox : TextBox
{
    public static readonly StyledProperty<ICommand?> SubmitCommandProperty =
        AvaloniaProperty.Register<CommandLineTextBox, ICommand?>(nameof(SubmitCommand));

    protected override Type StyleKeyOverride => typeof(TextBox);

    public ICommand? SubmitCommand
    {
        get => GetValue(SubmitCommandProperty);
        set => SetValue(SubmitCommandProperty, value);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        var history = DataContext as CommandLineViewModel;
        switch (e.Key)
        {
            case Key.Enter:
                var text = Text ?? "";
                history?.Add(text);
                Text = "";
                SubmitCommand?.Execute(text);
                e.Handled = true;
                return;
            case Key.Up when history != null:
                Text = history.Previous() ?? Text;
                CaretIndex = Text?.Length ?? 0;
                e.Handled = true;
                return;
            case Key.Down when history != null:
                Text = history.Next();
                CaretIndex = Text.Length;
                e.Handled = true;
                return;
        }

        base.OnKeyDown(e);
    }
}
