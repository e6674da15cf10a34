/*
 * Builds the display window's right-click menu in code, drawing each item's header, visibility,
 * check state and command from bindings resolved against the menu's data context. BuildContextMenu
 * adds items in the order they appear on screen, using three helpers. CreateItem sets an optional
 * header and key gesture. CreateCommandItem adds a command binding. CreateToggleItem adds a
 * one-way check binding and a command. CreateBinding packs a path, mode and trigger into one
 * Avalonia Binding. Close and Exit are the only items that use a click handler, Handle_Close,
 * instead of a command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
///     Contains logic for a full-screen map display side window.
/// </summary>
public partial class DisplayWindow : Window, IDialogOwner
{
    #region Context Menu

    /// <summary>
    /// Returns a new menu on each call. The order of the Add calls sets the on-screen order, and
    /// separators split the items into groups.
    /// </summary>
    private ContextMenu BuildContextMenu()
    {
        var menu = new ContextMenu();
        var items = menu.Items;

        // The header is passed as null because the MaximizeHeader binding supplies the text, so
        // the label can differ from state to state.
        var maximizeItem = CreateItem(null, "Cmd+F12");
        maximizeItem.Bind(HeaderedSelectingItemsControl.HeaderProperty, CreateBinding("MaximizeHeader", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        maximizeItem.Bind(MenuItem.CommandProperty, CreateBinding("MaximizeCommand"));
        items.Add(maximizeItem);

        var restoreItem = CreateItem(null, "Cmd+Shift+F12");
        restoreItem.Bind(HeaderedSelectingItemsControl.HeaderProperty, CreateBinding("RestoreHeader", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        restoreItem.Bind(MenuItem.CommandProperty, CreateBinding("RestoreCommand"));
        items.Add(restoreItem);

        var changePositionItem = CreateItem("Change Position", "Shift+F12");
        // When CanChangePosition is false this item is hidden rather than greyed out.
        changePositionItem.Bind(Visual.IsVisibleProperty, CreateBinding("CanChangePosition"));
        changePositionItem.Bind(MenuItem.CommandProperty, CreateBinding("ChangePositionCommand"));
        items.Add(changePositionItem);

        var secondarySeparator = new Separator();
        // The separator uses the same ShowSecondaryActions binding as the two items below it, so
        // the divider and its group show or hide together.
        secondarySeparator.Bind(Visual.IsVisibleProperty, CreateBinding("ShowSecondaryActions", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        items.Add(secondarySeparator);

        var secondaryActionItem = CreateItem(null, "Alt+F12");
        secondaryActionItem.Bind(HeaderedSelectingItemsControl.HeaderProperty, CreateBinding("SecondaryActionHeader", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        secondaryActionItem.Bind(Visual.IsVisibleProperty, CreateBinding("ShowSecondaryActions", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        secondaryActionItem.Bind(MenuItem.CommandProperty, CreateBinding("SecondaryActionCommand"));
        items.Add(secondaryActionItem);

        var secondaryAlternateActionItem = CreateItem(null, "Shift+Alt+F12");
        secondaryAlternateActionItem.Bind(HeaderedSelectingItemsControl.HeaderProperty, CreateBinding("SecondaryAlternateActionHeader", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        secondaryAlternateActionItem.Bind(Visual.IsVisibleProperty, CreateBinding("ShowSecondaryActions", BindingMode.Default, UpdateSourceTrigger.PropertyChanged));
        secondaryAlternateActionItem.Bind(MenuItem.CommandProperty, CreateBinding("SecondaryAlternateActionCommand"));
        items.Add(secondaryAlternateActionItem);

        items.Add(new Separator());

        var openUrlsHereItem = CreateItem("Open URLs Here", null);
        openUrlsHereItem.ToggleType = MenuItemToggleType.CheckBox;
        // The two-way binding writes the tick state straight back to OpenUrlsHere, so this item
        // needs no command.
        openUrlsHereItem.Bind(MenuItem.IsCheckedProperty, CreateBinding("OpenUrlsHere", BindingMode.TwoWay));
        items.Add(openUrlsHereItem);

        var globalBookmarksItem = CreateItem("Use Global Bookmarks", null);
        globalBookmarksItem.ToggleType = MenuItemToggleType.CheckBox;
        globalBookmarksItem.Bind(MenuItem.IsCheckedProperty, CreateBinding("UseGlobalBookmarks", BindingMode.TwoWay));
        items.Add(globalBookmarksItem);

        items.Add(new Separator());

        items.Add(CreateCommandItem("Save Profile", "Cmd+S", "SaveProfileCommand"));
        items.Add(CreateCommandItem("Save Profile As...", "Cmd+Shift+S", "SaveProfileAsCommand"));
        items.Add(CreateCommandItem("Profile Settings...", "Cmd+P", "ShowProfileSettingsCommand"));
        items.Add(CreateCommandItem("General Settings...", "Cmd+G", "ShowGeneralSettingsCommand"));
        items.Add(CreateCommandItem("Display Settings...", "Cmd+D", "ShowDisplaySettingsCommand"));
        items.Add(CreateCommandItem("New Window...", "Cmd+N", "NewWindowCommand"));
        items.Add(CreateCommandItem("New Tab...", "Cmd+Alt+N", "NewTabCommand"));

        var viewItem = CreateItem("View", null);
        // Toggle items in the View submenu bind their check state one-way. A click changes nothing
        // until the bound command flips the source property.
        viewItem.Items.Add(CreateToggleItem("Title Bar", "Cmd+B", "IsTitleBarVisible", "ToggleTitleBarCommand"));
        viewItem.Items.Add(CreateToggleItem("Resizing Border", "Cmd+Enter", "IsResizingBorderVisible", "ToggleResizingBorderCommand"));

        // This item is built by hand instead of with CreateToggleItem because it has no command.
        // It relies on a two-way IsChecked binding, like Open URLs Here.
        var coverTaskBarItem = CreateItem("Cover Task Bar When Maximized", null);
        coverTaskBarItem.ToggleType = MenuItemToggleType.CheckBox;
        coverTaskBarItem.Bind(MenuItem.IsCheckedProperty, CreateBinding("CoverTaskBarWhenMaximized", BindingMode.TwoWay));
        viewItem.Items.Add(coverTaskBarItem);

        viewItem.Items.Add(CreateToggleItem("Messages Area", "Cmd+M", "IsMessagesAreaVisible", "ToggleMessagesAreaCommand"));
        viewItem.Items.Add(CreateToggleItem("Controller List", "Cmd+L", "IsControllerListVisible", "ToggleControllerListCommand"));
        viewItem.Items.Add(CreateToggleItem("Voice Switch", "Cmd+I", "IsVoiceSwitchVisible", "ToggleVoiceSwitchCommand"));
        items.Add(viewItem);

        items.Add(CreateCommandItem("Help...", "Cmd+OemQuestion", "ShowHelpCommand"));

        items.Add(new Separator());

        items.Add(CreateCommandItem("Switch Profile...", "Cmd+Shift+P", "SwitchProfileCommand"));

        // Close and Exit share the Alt+F4 gesture and the same handler. Their visibility comes
        // from two separate flags, CanClose and CanExit.
        var closeItem = CreateItem("Close", "Alt+F4");
        closeItem.Bind(Visual.IsVisibleProperty, CreateBinding("CanClose"));
        // Direct | Bubble runs Handle_Close for clicks raised on this item and for clicks bubbling
        // up from its descendants.
        closeItem.AddHandler(MenuItem.ClickEvent, Handle_Close, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        items.Add(closeItem);

        var exitItem = CreateItem("Exit", "Alt+F4");
        exitItem.Bind(Visual.IsVisibleProperty, CreateBinding("CanExit"));
        exitItem.AddHandler(MenuItem.ClickEvent, Handle_Close, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        items.Add(exitItem);

        return menu;
    }

    /// <summary>
    /// Passing null for the header or the gesture leaves that property unset. For example,
    /// CreateItem(null, "Alt+F12") gives an item with only a parsed gesture, whose header comes
    /// from a later binding.
    /// </summary>
    private static MenuItem CreateItem(string? header, string? gesture)
    {
        var item = new MenuItem();
        if (header != null)
        {
            item.Header = header;
        }
        if (gesture != null)
        {
            item.InputGesture = KeyGesture.Parse(gesture);
        }
        return item;
    }

    /// <summary>
    /// A labelled item whose action is fully set by the command at commandPath, which is resolved
    /// from the data context.
    /// </summary>
    private static MenuItem CreateCommandItem(string header, string gesture, string commandPath)
    {
        var item = CreateItem(header, gesture);
        item.Bind(MenuItem.CommandProperty, CreateBinding(commandPath));
        return item;
    }

    /// <summary>
    /// OneWay keeps a click from writing IsChecked back to checkedPath. The command at commandPath
    /// must change that property itself for the tick to update.
    /// </summary>
    private static MenuItem CreateToggleItem(string header, string gesture, string checkedPath, string commandPath)
    {
        var item = CreateItem(header, gesture);
        item.ToggleType = MenuItemToggleType.CheckBox;
        item.Bind(MenuItem.IsCheckedProperty, CreateBinding(checkedPath, BindingMode.OneWay));
        item.Bind(MenuItem.CommandProperty, CreateBinding(commandPath));
        return item;
    }

    /// <summary>
    /// By default, Default mode and trigger leave the choice to the target property. For example,
    /// CreateBinding("MaximizeCommand") gives a Binding with path MaximizeCommand,
    /// BindingMode.Default and UpdateSourceTrigger.Default.
    /// </summary>
    private static Binding CreateBinding(string path, BindingMode mode = BindingMode.Default, UpdateSourceTrigger trigger = UpdateSourceTrigger.Default)
    {
        return new Binding(path)
        {
            Mode = mode,
            UpdateSourceTrigger = trigger
        };
    }

    #endregion
}
