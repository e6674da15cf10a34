/*
 * Builds the display window's layout in code: a frameless window whose border, title bar, tab
 * strip and display area are bound to the data context, plus keyboard shortcuts bound to its
 * commands. The tab strip and the display grid both read the same "Displays" collection, and data
 * templates map each display view model type to its view. Triggers on WindowState decide whether
 * Restore or Maximize is visible. Named elements share one name scope, which is completed only
 * after the whole tree is built.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays.Asdex;
using Quamerio.Nas.Crc.Ui.Displays.Browser;
using Quamerio.Nas.Crc.Ui.Displays.Eram;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab;

namespace Quamerio.Nas.Crc.Ui.Displays;

public partial class DisplayWindow : Window, IDialogOwner
{
    private static readonly IBrush TitleBarBrush = new ImmutableSolidColorBrush(0xFF141414);
    private static readonly IBrush TabsBorderBrush = new ImmutableSolidColorBrush(0xFF333333);

    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        MinWidth = 300;
        MinHeight = 300;
        WindowStartupLocation = WindowStartupLocation.Manual;
        ExtendClientAreaToDecorationsHint = true;
        ExtendClientAreaChromeHints = ExtendClientAreaChromeHints.NoChrome;
        ExtendClientAreaTitleBarHeightHint = 0;
        this.Bind(CanResizeProperty, new Binding("CanResize"));
        Name = "DWindow";
        nameScope.Register("DWindow", this);
        this.Bind(TitleProperty, new Binding("Title"));
        Width = 800;
        Height = 450;

        Resources.Add("thicknessConverter", CreateThicknessConverter());
        Resources.Add("nonCloseablePadding", "12 2 12 2");
        Resources.Add("CloseablePadding", "12 2 5 2");
        Resources.Add("DisplayMenu", BuildContextMenu());

        DataTemplates.Add(new FuncDataTemplate<EramDisplayViewModel>((_, _) => ShownWhenSelected(new EramDisplay())));
        DataTemplates.Add(new FuncDataTemplate<StarsDisplayViewModel>((_, _) => ShownWhenSelected(new StarsDisplay())));
        DataTemplates.Add(new FuncDataTemplate<TowerCabDisplayViewModel>((_, _) => ShownWhenSelected(new TowerCabDisplay())));
        DataTemplates.Add(new FuncDataTemplate<AsdexDisplayViewModel>((_, _) => ShownWhenSelected(new AsdexDisplay())));
        DataTemplates.Add(new FuncDataTemplate<SaabSaidDisplayViewModel>((_, _) => ShownWhenSelected(new SaabSaidDisplay())));
        DataTemplates.Add(new FuncDataTemplate<BrowserDisplayViewModel>((_, _) => ShownWhenSelected(new BrowserDisplay())));

        AddKeyBinding("CMD+F12", "MaximizeCommand");
        AddKeyBinding("SHIFT+F12", "ChangePositionCommand");
        AddKeyBinding("ALT+F12", "SecondaryActionCommand");
        AddKeyBinding("SHIFT+ALT+F12", "SecondaryAlternateActionCommand");
        AddKeyBinding("CMD+S", "SaveProfileCommand");
        AddKeyBinding("CMD+SHIFT+S", "SaveProfileAsCommand");
        AddKeyBinding("CMD+P", "ShowProfileSettingsCommand");
        AddKeyBinding("CMD+SHIFT+P", "SwitchProfileCommand");
        AddKeyBinding("CMD+B", "ToggleTitleBarCommand");
        AddKeyBinding("CMD+ENTER", "ToggleResizingBorderCommand");
        AddKeyBinding("CMD+G", "ShowGeneralSettingsCommand");
        AddKeyBinding("CMD+D", "ShowDisplaySettingsCommand");
        AddKeyBinding("CMD+T", "ToggleTopDownModeCommand");
        AddKeyBinding("CMD+ALT+N", "NewTabCommand");
        AddKeyBinding("CMD+N", "NewWindowCommand");
        AddKeyBinding("CMD+M", "ToggleMessagesAreaCommand");
        AddKeyBinding("CMD+L", "ToggleControllerListCommand");
        AddKeyBinding("CMD+I", "ToggleVoiceSwitchCommand");
        AddKeyBinding("CMD+OemQuestion", "ShowHelpCommand");
        AddKeyBinding("ALT+TAB", "NextTabCommand");
        AddKeyBinding("ALT+SHIFT+TAB", "PreviousTabCommand");
        AddKeyBinding("CMD+W", "CloseTabCommand");
        AddKeyBinding("CMD+SHIFT+PAGEUP", "MoveTabLeftCommand");
        AddKeyBinding("CMD+SHIFT+PAGEDOWN", "MoveTabRightCommand");
        for (var i = 0; i <= 9; i++)
        {
            AddKeyBinding($"CMD+ALT+D{i}", "SetBookmarkCommand").CommandParameter = i.ToString();
            AddKeyBinding($"CMD+D{i}", "RecallBookmarkCommand").CommandParameter = i.ToString();
        }

        var border = new Border { BorderBrush = TitleBarBrush };
        Content = border;
        border.Bind(Border.BorderThicknessProperty, new Binding("IsResizingBorderVisible")
        {
            Converter = Resources["thicknessConverter"] as IValueConverter
        });

        var rootGrid = new Grid
        {
            Background = new ImmutableSolidColorBrush(0xFF000000),
            RowDefinitions = new RowDefinitions("Auto,*")
        };
        border.Child = rootGrid;

        var titleBar = new Grid { Height = 24, Background = TitleBarBrush };
        Grid.SetRow(titleBar, 0);
        titleBar.Bind(IsVisibleProperty, new Binding("IsTitleBarVisible"));
        titleBar.PointerPressed += InputElement_OnPointerPressed;
        titleBar.PointerReleased += InputElement_OnPointerReleased;
        titleBar.PointerMoved += InputElement_OnPointerMoved;
        rootGrid.Children.Add(titleBar);

        var leftPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        titleBar.Children.Add(leftPanel);

        var menuButton = new Button
        {
            Width = 28,
            FontSize = 12,
            Content = "\u2261",
            Focusable = false,
            ContextMenu = Resources["DisplayMenu"] as ContextMenu,
            Theme = FindTheme("MenuButtonStyle")
        };
        ToolTip.SetTip(menuButton, "Menu");
        menuButton.Click += MenuButton_Click;
        leftPanel.Children.Add(menuButton);

        var titleText = new TextBlock
        {
            Name = "TitleText",
            Margin = new Thickness(6, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF)
        };
        nameScope.Register("TitleText", titleText);
        titleText.Bind(TextBlock.TextProperty, new Binding("Title"));
        leftPanel.Children.Add(titleText);

        var rightPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        titleBar.Children.Add(rightPanel);

        rightPanel.Children.Add(CreateCaptionButton("Minimize", "MinimizeButtonStyle", Handle_Minimize));

        var restoreButton = CreateCaptionButton("Restore", "RestoreButtonStyle", Handle_Restore);
        restoreButton.Name = "RestoreButton";
        nameScope.Register("RestoreButton", restoreButton);
        AddWindowStateTrigger(restoreButton, "Maximized", "True");
        AddWindowStateTrigger(restoreButton, "FullScreen", "True");
        AddWindowStateTrigger(restoreButton, "Normal", "False");
        rightPanel.Children.Add(restoreButton);

        var maximizeButton = CreateCaptionButton("Maximize", "MaximizeButtonStyle", Handle_Maximize);
        maximizeButton.Name = "MaximizeButton";
        nameScope.Register("MaximizeButton", maximizeButton);
        AddWindowStateTrigger(maximizeButton, "Maximized", "False");
        AddWindowStateTrigger(maximizeButton, "FullScreen", "False");
        AddWindowStateTrigger(maximizeButton, "Normal", "True");
        rightPanel.Children.Add(maximizeButton);

        rightPanel.Children.Add(CreateCaptionButton("Close", "CloseButtonStyle", Handle_Close));

        var contentGrid = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
        Grid.SetRow(contentGrid, 1);
        rootGrid.Children.Add(contentGrid);

        var tabs = new ItemsControl
        {
            Name = "Tabs",
            BorderBrush = TabsBorderBrush,
            BorderThickness = new Thickness(0, 0, 0, 1),
            ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Orientation = Orientation.Horizontal }),
            ItemTemplate = CreateTabTemplate()
        };
        nameScope.Register("Tabs", tabs);
        Grid.SetRow(tabs, 0);
        tabs.Bind(ItemsControl.ItemsSourceProperty, new Binding("Displays"));
        tabs.Bind(IsVisibleProperty, new Binding("!HideTabs"));
        contentGrid.Children.Add(tabs);

        var displays = new ItemsControl
        {
            Name = "Displays",
            ItemsPanel = new FuncTemplate<Panel?>(() => new Grid())
        };
        nameScope.Register("Displays", displays);
        Grid.SetRow(displays, 1);
        displays.Bind(ItemsControl.ItemsSourceProperty, new Binding("Displays"));
        contentGrid.Children.Add(displays);

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Returns the binding so a caller can set a CommandParameter, as the bookmark loop does for
    /// digits 0 to 9.
    /// </summary>
    private KeyBinding AddKeyBinding(string gesture, string commandPath)
    {
        var keyBinding = new KeyBinding { Gesture = KeyGesture.Parse(gesture) };
        // A key binding is outside the visual tree, so it reads the command from the window.
        keyBinding.Bind(KeyBinding.CommandProperty, new Binding("DataContext." + commandPath) { Source = this });
        KeyBindings.Add(keyBinding);
        return keyBinding;
    }

    private Button CreateCaptionButton(string tip, string themeKey, EventHandler<RoutedEventArgs> onClick)
    {
        var button = new Button
        {
            Width = 36,
            FontSize = 8,
            Focusable = false,
            Theme = FindTheme(themeKey)
        };
        ToolTip.SetTip(button, tip);
        button.Click += onClick;
        return button;
    }

    private ControlTheme? FindTheme(string key)
    {
        // Yields null when no ControlTheme is found under the key.
        return this.FindResource(key) as ControlTheme;
    }

    /// <summary>
    /// Each call adds one trigger. When WindowState matches, the button's IsVisible is set, so
    /// Restore shows when Maximized or FullScreen and Maximize shows when Normal.
    /// </summary>
    private void AddWindowStateTrigger(Button button, string windowState, string isVisible)
    {
        var trigger = new DataTriggerBehavior { Value = windowState };
        trigger.Bind(DataTriggerBehavior.BindingProperty, new Binding(nameof(WindowState)) { Source = this });

        var action = new ChangePropertyAction { PropertyName = "IsVisible", Value = isVisible };
        action.Bind(ChangePropertyAction.TargetObjectProperty, new Binding { Source = button });
        trigger.Actions.Add(action);

        Interaction.GetBehaviors(button).Add(trigger);
    }
}
