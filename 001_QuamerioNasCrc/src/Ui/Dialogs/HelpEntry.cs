/*
 * Lays out one help line as a two-column grid: a fixed 150-pixel column for the gesture and a star
 * column for the description. Each TextBlock is bound to a styled property of this control, so
 * setting Gesture or Description in markup updates the text shown.
 */
using Avalonia;
using Avalonia.Controls;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

/// <summary>
/// One shortcut line in the help dialog: the gesture, then what it does.
/// </summary>
public class HelpEntry : Grid
{
    public static readonly StyledProperty<string?> GestureProperty =
        AvaloniaProperty.Register<HelpEntry, string?>(nameof(Gesture));

    public static readonly StyledProperty<string?> DescriptionProperty =
        AvaloniaProperty.Register<HelpEntry, string?>(nameof(Description));

    public HelpEntry()
    {
        ColumnDefinitions = new ColumnDefinitions("150,*");
        // The indexer binding keeps the TextBlock in step with later changes to Gesture, not only
        // the value at construction.
        var gesture = new TextBlock { [!TextBlock.TextProperty] = this[!GestureProperty] };
        var description = new TextBlock { [!TextBlock.TextProperty] = this[!DescriptionProperty] };
        // Only the description needs a column set; the gesture block stays in column 0 by default.
        SetColumn(description, 1);
        Children.Add(gesture);
        Children.Add(description);
    }

    public string? Gesture
    {
        get => GetValue(GestureProperty);
        set => SetValue(GestureProperty, value);
    }

    public string? Description
    {
        get => GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
}
