using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class DisplayWindow : Window, IDialogOwner
{
    /// <summary>
    /// Null whenever no drag is in progress.
    /// </summary>
    private PixelPoint? mDragStart;
    private PixelPoint mDragWindowStart;

    /// <summary>
    /// A bool gives the resizing border's width; text such as "12 2 5 2" is read as a thickness.
    /// </summary>
    private static IValueConverter CreateThicknessConverter() =>
        new FuncValueConverter<object?, Thickness>(value => value switch
        {
            bool showBorder => new Thickness(showBorder ? 4 : 0),
            string text => Thickness.Parse(text),
            _ => default
        });

    private IDataTemplate CreateTabTemplate() =>
        new FuncDataTemplate<IDisplayViewModel>((_, _) =>
        {
            // The tab template is applied per display. The command bindings take the window as
            // Source, so they reach the window's view model, not the tab's. The parameter is the
            // tab's own display view model.
            var closeButton = new Button
            {
                Content = "x",
                Focusable = false,
                Padding = new Thickness(3, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                [!IsVisibleProperty] = new Binding(nameof(IDisplayViewModel.IsCloseable)),
                [!Button.CommandProperty] = new Binding("DataContext.CloseDisplayCommand") { Source = this },
                [!Button.CommandParameterProperty] = new Binding(),
            };
            // The close button is docked right before the select button is added, so the select
            // button fills the rest as the last child.
            DockPanel.SetDock(closeButton, Dock.Right);

            var selectButton = new Button
            {
                Content = BuildHeaderText(),
                Focusable = false,
                Padding = default,
                [!Button.CommandProperty] = new Binding("DataContext.SelectDisplayCommand") { Source = this },
                [!Button.CommandParameterProperty] = new Binding(),
            };

            return new Border
            {
                BorderBrush = TabsBorderBrush,
                BorderThickness = new Thickness(0, 1, 1, 1),
                Child = new DockPanel { Children = { closeButton, selectButton } }
            };
        });

    /// <summary>
    /// Each display view is shown only while its display is the selected tab.
    /// </summary>
    private static Control ShownWhenSelected(Control view)
    {
        view.Bind(IsVisibleProperty, new Binding(nameof(IDisplayViewModel.IsSelected)));
        return view;
    }

    private void MenuButton_Click(object? sender, RoutedEventArgs e) => ((Control)sender!).ContextMenu?.Open((Control)sender);

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            return;
        }

        // A double click toggles maximize and starts no drag.
        if (e.ClickCount == 2)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            return;
        }

        // The drag start is stored in screen coordinates, because positions relative to the window
        // shift as the window moves.
        mDragStart = this.PointToScreen(e.GetPosition(this));
        mDragWindowStart = Position;
        // Capturing the pointer keeps move events coming after it leaves the title area.
        e.Pointer.Capture((IInputElement?)sender);
    }

    private void InputElement_OnPointerMoved(object? sender, PointerEventArgs e)
    {
        // Only a normal-state window follows the drag; a maximized one stays put.
        if (mDragStart is not { } start || WindowState != WindowState.Normal)
        {
            return;
        }

        var now = this.PointToScreen(e.GetPosition(this));
        // The window moves by the pointer's offset. A start of (500,300) and a current point of
        // (520,310) move it by (20,10).
        Position = mDragWindowStart + (now - start);
    }

    private void InputElement_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        mDragStart = null;
        e.Pointer.Capture(null);
    }

    private void Handle_Minimize(object? sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

    private void Handle_Restore(object? sender, RoutedEventArgs e) => WindowState = WindowState.Normal;

    private void Handle_Maximize(object? sender, RoutedEventArgs e) => WindowState = WindowState.Maximized;

    private void Handle_Close(object? sender, RoutedEventArgs e) => Close();
}
