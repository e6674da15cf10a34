/*
 * Builds a display window's tab header in code. The header text is derived from the bound display
 * view model. Data-trigger behaviors change its foreground and padding when the hover and
 * closeability values flip. CreateHeaderTrigger pairs each watched value with one property change.
 * BuildDisplayPanel returns an empty grid.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class DisplayWindow : Window, IDialogOwner
{
    private TextBlock BuildHeaderText()
    {
        // The converter reads only the first binding, the whole data context, so a context that is
        // not an IDisplayViewModel gives an empty header.
        var headerText = new TextBlock
        {
            Name = "HeaderText",
            // HeaderText is bound beside the display so a tab follows a display whose header changes.
            [!TextBlock.TextProperty] = new MultiBinding
            {
                Bindings = { new Binding(), new Binding("HeaderText") },
                Converter = new FuncMultiValueConverter<object?, string>(v => v.FirstOrDefault() is IDisplayViewModel d ? DisplayWindowViewModel.GetHeaderText(d) : "")
            },
            Padding = new Thickness(12, 2, 5, 2),
        };

        // Triggers come in True/False pairs because a ChangePropertyAction only sets its value
        // when its trigger matches; without the opposite trigger the property would keep its last
        // value.
        var behaviors = Interaction.GetBehaviors(headerText);

        // Foreground follows the pointer
        behaviors.Add(CreateHeaderTrigger("IsPointerOver", "True", new ChangePropertyAction
        {
            TargetObject = headerText,
            PropertyName = "Foreground",
            Value = "LightGray",
        }));
        behaviors.Add(CreateHeaderTrigger("IsPointerOver", "False", new ChangePropertyAction
        {
            TargetObject = headerText,
            PropertyName = "Foreground",
            Value = "DarkGray",
        }));

        // Padding depends on whether the display can be closed
        behaviors.Add(CreateHeaderTrigger("IsCloseable", "False", new ChangePropertyAction
        {
            TargetObject = headerText,
            PropertyName = "Padding",
            [!ChangePropertyAction.ValueProperty] = new Binding
            {
                Converter = this.FindResource("thicknessConverter") as IValueConverter,
                Source = this.FindResource("nonCloseablePadding"),
            },
        }));
        // Both padding resources and the converter are looked up once, when the header is built.
        behaviors.Add(CreateHeaderTrigger("IsCloseable", "True", new ChangePropertyAction
        {
            TargetObject = headerText,
            PropertyName = "Padding",
            [!ChangePropertyAction.ValueProperty] = new Binding
            {
                Converter = this.FindResource("thicknessConverter") as IValueConverter,
                Source = this.FindResource("CloseablePadding"),
            },
        }));

        return headerText;
    }

    /// <summary>
    /// The trigger compares the value at bindingPath with value, given as text such as "True", and
    /// runs action on a match.
    /// </summary>
    private static DataTriggerBehavior CreateHeaderTrigger(string bindingPath, string value, ChangePropertyAction action)
    {
        var trigger = new DataTriggerBehavior
        {
            [!DataTriggerBehavior.BindingProperty] = new Binding(bindingPath),
            Value = value,
        };
        trigger.Actions.Add(action);
        return trigger;
    }

    private Grid BuildDisplayPanel() => new Grid();
}
