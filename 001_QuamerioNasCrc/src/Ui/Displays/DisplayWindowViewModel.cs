/*
 * Presents one display window. It builds a view model for each saved display in the window's
 * settings, writes the tab order, the selected tab and the bookmarks back to those settings, and
 * offers commands for tab, window and position actions. Every change of selection goes through
 * SelectedDisplay, which updates each display's IsSelected flag, stores the id, and refreshes the
 * title and command states that depend on the selection. Adding, removing and moving displays keep
 * Displays and Settings.DisplaySettings in the same order and mark the profile as changed.
 * Header-text handlers are hooked when a display is added and unhooked when it is closed or
 * disposed.
 */
using System.Collections.ObjectModel;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays.Asdex;
using Quamerio.Nas.Crc.Ui.Displays.Browser;
using Quamerio.Nas.Crc.Ui.Displays.Eram;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// One display window: its displays shown as tabs, the selected one, the window's look and its
/// bookmarks, all kept in the window's settings within the profile.
/// </summary>
public class DisplayWindowViewModel : WindowViewModel, IDisposable
{
    private readonly IDisplayViewModelFactory mDisplayViewModelFactory;
    /// <summary>
    /// Only the SelectedDisplay setter writes this field.
    /// </summary>
    private IDisplayViewModel? mSelectedDisplay;
    private bool mIsDisposed;

    public DisplayWindowViewModel(DisplayWindowSettings displayWindowSettings,
        IDisplayViewModelFactory displayViewModelFactory, ISessionManager sessionManager,
        GeneralSettings generalSettings, IGlobalDialogService globalDialogService,
        IClientSessionDialogService clientSessionDialogService, ICommandBus commandBus,
        INetworkClient networkClient, IProfileRepository profileRepository, ILayoutManager layoutManager)
        : base(sessionManager, generalSettings, globalDialogService, clientSessionDialogService, commandBus,
            networkClient, profileRepository, layoutManager)
    {
        Settings = displayWindowSettings;
        mDisplayViewModelFactory = displayViewModelFactory;

        // OnSelectedDisplayChanged calls NotifyCanExecuteChanged for the commands whose predicates
        // depend on the selection.
        ChangePositionCommand = new RelayCommand(ChangePosition, () => CanChangePosition);
        SecondaryActionCommand = new RelayCommand(ToggleSignIn, () => ShowSecondaryActions);
        SecondaryAlternateActionCommand = new RelayCommand(ToggleActive, () => ShowSecondaryActions);
        ShowDisplaySettingsCommand = new RelayCommand(ShowDisplaySettings, () => SelectedDisplay != null);
        NewWindowCommand = new RelayCommand(mClientSessionDialogService.ShowAddDisplayWindowDialog);
        // DialogOwner must be set by the time this runs, because it is passed on with the
        // null-forgiving operator.
        NewTabCommand = new RelayCommand(() => mClientSessionDialogService.ShowAddDisplayTabDialog(this, DialogOwner!));
        ToggleTitleBarCommand = new RelayCommand(() => IsTitleBarVisible = !IsTitleBarVisible);
        ToggleResizingBorderCommand = new RelayCommand(() => IsResizingBorderVisible = !IsResizingBorderVisible);
        ToggleTopDownModeCommand = new RelayCommand(ToggleTopDownMode);
        SelectDisplayCommand = new RelayCommand<IDisplayViewModel>(d => SelectedDisplay = d);
        // Runs only for displays that report IsCloseable.
        CloseDisplayCommand = new RelayCommand<IDisplayViewModel>(RemoveDisplay, d => d.IsCloseable);
        CloseTabCommand = new RelayCommand(() => RemoveDisplay(SelectedDisplay!), () => SelectedDisplay?.IsCloseable == true);
        NextTabCommand = new RelayCommand(() => SelectRelative(1));
        PreviousTabCommand = new RelayCommand(() => SelectRelative(-1));
        MoveTabLeftCommand = new RelayCommand(() => MoveSelected(-1));
        MoveTabRightCommand = new RelayCommand(() => MoveSelected(1));
        // Bookmark indexes arrive as command-parameter strings, and int.Parse throws on a
        // non-number.
        SetBookmarkCommand = new RelayCommand<string>(index => SetBookmark(int.Parse(index)));
        RecallBookmarkCommand = new RelayCommand<string>(index => RecallBookmark(int.Parse(index)));

        // The view models are built first so that the lookup below can find the saved display.
        foreach (var displaySettings in Settings.DisplaySettings)
        {
            AddDisplayViewModel(displaySettings);
        }

        // Falls back to the first tab when the saved id matches no display, and to null when there
        // are no displays.
        SelectedDisplay = Displays.FirstOrDefault(d => d.BaseSettings.Id == Settings.SelectedDisplayId)
                          ?? Displays.FirstOrDefault();
    }

    public DisplayWindowSettings Settings { get; }
    public ObservableCollection<IDisplayViewModel> Displays { get; } = [];

    /// <summary>
    /// The window that shows this view model; dialogs opened from it are parented to it.
    /// </summary>
    public IDialogOwner? DialogOwner { get; set; }

    public IDisplayViewModel? SelectedDisplay
    {
        get => mSelectedDisplay;
        set
        {
            // Setting the same display again returns early, so no change events fire.
            if (Equals(mSelectedDisplay, value))
            {
                return;
            }

            mSelectedDisplay = value;
            // Only the chosen display ends up with IsSelected true, and null clears the flag on
            // every display.
            foreach (var display in Displays)
            {
                display.IsSelected = display == value;
            }

            // The id is kept in the window settings so the constructor can restore the selection.
            Settings.SelectedDisplayId = value?.BaseSettings.Id;
            OnPropertyChanged(nameof(SelectedDisplay));
            OnSelectedDisplayChanged();
        }
    }

    public override string Title => SelectedDisplay == null ? "" : GetHeaderText(SelectedDisplay);

    /// <summary>
    /// The profile's first window is its primary: closing it ends the session.
    /// </summary>
    public bool IsPrimary => Session.Profile.DisplayWindowSettings.FirstOrDefault() == Settings;
    public bool CanClose => !IsPrimary;
    public bool CanExit => IsPrimary;
    /// <summary>
    /// Tabs are hidden when there are zero or one displays.
    /// </summary>
    public bool HideTabs => Displays.Count < 2;

    public bool IsTitleBarVisible
    {
        get => Settings.WindowSettings.ShowTitleBar;
        set
        {
            Settings.WindowSettings.ShowTitleBar = value;
            OnPropertyChanged(nameof(IsTitleBarVisible));
        }
    }

    public bool IsResizingBorderVisible
    {
        get => Settings.ShowResizingBorder;
        set
        {
            Settings.ShowResizingBorder = value;
            OnPropertyChanged(nameof(IsResizingBorderVisible));
            // CanResize mirrors this flag, so its change is raised as well.
            OnPropertyChanged(nameof(CanResize));
        }
    }

    public bool CanResize => IsResizingBorderVisible;

    public bool UseGlobalBookmarks
    {
        get => Settings.UseGlobalBookmarks;
        set => Settings.UseGlobalBookmarks = value;
    }

    /// <summary>
    /// A position-specific display always allows this. Any other display needs to be non-secondary
    /// and the session's primary position must be set.
    /// </summary>
    public bool CanChangePosition => SelectedDisplay is IPositionSpecificDisplay ||
                                     (SelectedDisplay?.BaseSettings.IsSecondary == false && Session.IsPrimaryPositionSet);

    /// <summary>
    /// Sign-in and activation apply to a secondary display worked for a position of its own.
    /// </summary>
    public bool ShowSecondaryActions => SelectedDisplay is IPositionSpecificDisplay && SelectedDisplay.BaseSettings.IsSecondary;
    /// <summary>
    /// Displays that are not position-specific read as signed out and inactive, so these labels
    /// show Sign In and Activate.
    /// </summary>
    public string SecondaryActionHeader => (SelectedDisplay as IPositionSpecificDisplay)?.IsSignedIn == true ? "Sign Out" : "Sign In";
    public string SecondaryAlternateActionHeader => (SelectedDisplay as IPositionSpecificDisplay)?.IsActive == true ? "Deactivate" : "Activate";

    public IRelayCommand ChangePositionCommand { get; }
    public IRelayCommand SecondaryActionCommand { get; }
    public IRelayCommand SecondaryAlternateActionCommand { get; }
    public IRelayCommand ShowDisplaySettingsCommand { get; }
    public IRelayCommand NewWindowCommand { get; }
    public IRelayCommand NewTabCommand { get; }
    public IRelayCommand ToggleTitleBarCommand { get; }
    public IRelayCommand ToggleResizingBorderCommand { get; }
    public IRelayCommand ToggleTopDownModeCommand { get; }
    public IRelayCommand<IDisplayViewModel> SelectDisplayCommand { get; }
    public IRelayCommand<IDisplayViewModel> CloseDisplayCommand { get; }
    public IRelayCommand CloseTabCommand { get; }
    public IRelayCommand NextTabCommand { get; }
    public IRelayCommand PreviousTabCommand { get; }
    public IRelayCommand MoveTabLeftCommand { get; }
    public IRelayCommand MoveTabRightCommand { get; }
    public IRelayCommand<string> SetBookmarkCommand { get; }
    public IRelayCommand<string> RecallBookmarkCommand { get; }

    /// <summary>
    /// Adds a display to this window and selects it; the profile then has unsaved changes.
    /// </summary>
    public void AddDisplay(DisplaySettings displaySettings)
    {
        // The settings list gets the entry before the view model is added, so both lists grow at
        // their ends in the same order.
        Settings.DisplaySettings.Add(displaySettings);
        SelectedDisplay = AddDisplayViewModel(displaySettings);
        Session.Profile.HasUnsavedChanges = true;
        OnPropertyChanged(nameof(HideTabs));
    }

    public void RemoveDisplay(IDisplayViewModel display)
    {
        // The index is taken before removal so that the left-hand neighbour gets selected. For
        // tabs [0, 1, 2, 3], closing tab 2 selects old tab 1, and closing tab 0 selects old tab 1,
        // which is now at index 0.
        var index = Displays.IndexOf(display);
        Displays.Remove(display);
        Settings.DisplaySettings.Remove(display.BaseSettings);
        // Bookmarks that point at the closed display are removed as well, so RecallBookmark cannot
        // select it.
        Settings.Bookmarks.RemoveAll(b => b.SelectedDisplayId == display.BaseSettings.Id);
        if (display == SelectedDisplay)
        {
            SelectedDisplay = Displays.Count > 0 ? Displays[Math.Max(0, index - 1)] : null;
        }

        if (display is IChangesHeaderText headerText)
        {
            // Unhooking the handler stops the closed display from calling back into this window.
            headerText.HeaderTextChanged -= Display_HeaderTextChanged;
        }

        // The display is disposed only after it has been removed and the selection has moved off
        // it.
        display.Dispose();
        Session.Profile.HasUnsavedChanges = true;
        OnPropertyChanged(nameof(HideTabs));
    }

    /// <summary>
    /// Remembers the selected display for this window's bookmark and lets the display keep its own
    /// view under the same index.
    /// </summary>
    public void SetBookmark(int index)
    {
        if (SelectedDisplay == null)
        {
            return;
        }

        // Keeps one bookmark per index by replacing any earlier one.
        Settings.Bookmarks.RemoveAll(b => b.Index == index);
        Settings.Bookmarks.Add(new DisplayWindowBookmark(index, SelectedDisplay.BaseSettings.Id));
        // A display with no bookmark setter still gets the window-level bookmark, which only
        // reselects its tab.
        BookmarkSetter(SelectedDisplay)?.Invoke(index);
        Session.Profile.HasUnsavedChanges = true;
        EventBus.Notify($"Bookmark {index} set.");
    }

    public void RecallBookmark(int index)
    {
        var bookmark = Settings.Bookmarks.Find(b => b.Index == index);
        // A missing bookmark gives a null id, which matches no display whose id is set, so
        // recalling it does nothing.
        var display = Displays.FirstOrDefault(d => d.BaseSettings.Id == bookmark?.SelectedDisplayId);
        if (display == null)
        {
            return;
        }

        SelectedDisplay = display;
        // The tab is selected first, and then the display restores its own view.
        BookmarkRecaller(display)?.Invoke(index);
    }

    /// <summary>
    /// Displays that name themselves give their own header; the others show their display type.
    /// </summary>
    public static string GetHeaderText(IDisplayViewModel display) => display switch
    {
        StarsDisplayViewModel stars => stars.HeaderText,
        BrowserDisplayViewModel browser => browser.HeaderText,
        TowerCabDisplayViewModel towerCab => towerCab.HeaderText,
        _ => display.BaseSettings.DisplayType.HeaderText()
    };

    /// <summary>
    /// Only these four display types keep their own views under an index. Every other type gets
    /// null here and in BookmarkRecaller.
    /// </summary>
    private static Action<int>? BookmarkSetter(IDisplayViewModel display) => display switch
    {
        EramDisplayViewModel d => d.SetBookmark,
        StarsDisplayViewModel d => d.SetBookmark,
        AsdexDisplayViewModel d => d.SetBookmark,
        SaabSaidDisplayViewModel d => d.SetBookmark,
        _ => null
    };

    private static Action<int>? BookmarkRecaller(IDisplayViewModel display) => display switch
    {
        EramDisplayViewModel d => d.RecallBookmark,
        StarsDisplayViewModel d => d.RecallBookmark,
        AsdexDisplayViewModel d => d.RecallBookmark,
        SaabSaidDisplayViewModel d => d.RecallBookmark,
        _ => null
    };

    public void Dispose()
    {
        // A second call returns at once. Displays and the window settings are left in place; only
        // the displays are disposed.
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
        EventBus.Unregister(this);
        foreach (var display in Displays)
        {
            if (display is IChangesHeaderText headerText)
            {
                headerText.HeaderTextChanged -= Display_HeaderTextChanged;
            }

            display.Dispose();
        }

        GC.SuppressFinalize(this);
    }

    private IDisplayViewModel AddDisplayViewModel(DisplaySettings displaySettings)
    {
        // A settings type with no case here throws, so each new display type needs its own case.
        IDisplayViewModel display = displaySettings switch
        {
            EramDisplaySettings s => mDisplayViewModelFactory.CreateEramDisplayViewModel(s),
            StarsDisplaySettings s => mDisplayViewModelFactory.CreateStarsDisplayViewModel(s),
            AsdexDisplaySettings s => mDisplayViewModelFactory.CreateAsdexDisplayViewModel(s),
            SaabSaidDisplaySettings s => mDisplayViewModelFactory.CreateSaabSaidDisplayViewModel(s),
            TowerCabDisplaySettings s => mDisplayViewModelFactory.CreateTowerCabDisplayViewModel(s),
            BrowserDisplaySettings s => mDisplayViewModelFactory.CreateBrowserDisplayViewModel(s),
            _ => throw new NotSupportedException($"Unsupported display type {displaySettings.DisplayType}.")
        };
        if (display is IChangesHeaderText headerText)
        {
            headerText.HeaderTextChanged += Display_HeaderTextChanged;
        }

        Displays.Add(display);
        return display;
    }

    private void Display_HeaderTextChanged(object? sender, EventArgs e)
    {
        // Only the selected display's header appears in the title, so changes from other displays
        // are ignored.
        if (sender == SelectedDisplay)
        {
            OnPropertyChanged(nameof(Title));
        }
    }

    /// <summary>
    /// A new server session can change the position state that the selection-derived properties
    /// read, so they are refreshed.
    /// </summary>
    public void HandleEvent(ServerSessionStarted evt) => OnSelectedDisplayChanged();

    private void OnSelectedDisplayChanged()
    {
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(CanChangePosition));
        OnPropertyChanged(nameof(ShowSecondaryActions));
        OnPropertyChanged(nameof(SecondaryActionHeader));
        OnPropertyChanged(nameof(SecondaryAlternateActionHeader));
        ChangePositionCommand.NotifyCanExecuteChanged();
        SecondaryActionCommand.NotifyCanExecuteChanged();
        SecondaryAlternateActionCommand.NotifyCanExecuteChanged();
        ShowDisplaySettingsCommand.NotifyCanExecuteChanged();
        CloseTabCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// When the display is not position-specific, the dialog opens for the session's primary
    /// facility and position, which CanChangePosition allows only when the primary position is set.
    /// </summary>
    private void ChangePosition()
    {
        if (SelectedDisplay is IPositionSpecificDisplay display)
        {
            mClientSessionDialogService.ShowChangeActivePositionDialog(display.FacilityId, display.PositionId, DialogOwner!);
        }
        else
        {
            mClientSessionDialogService.ShowChangeActivePositionDialog(Session.PrimaryFacility!.Id,
                Session.PrimaryPosition!.Id, DialogOwner!);
        }
    }

    private void ToggleSignIn()
    {
        if (SelectedDisplay is IPositionSpecificDisplay display)
        {
            if (display.IsSignedIn)
            {
                display.SignOut();
            }
            else
            {
                display.SignIn();
            }
        }

        // The headers and command states read the sign-in state, so they are refreshed after it
        // changes.
        OnSelectedDisplayChanged();
    }

    private void ToggleActive()
    {
        if (SelectedDisplay is IPositionSpecificDisplay display)
        {
            if (display.IsActive)
            {
                display.Deactivate();
            }
            else
            {
                display.Activate();
            }
        }

        // The same refresh is needed after the active state changes.
        OnSelectedDisplayChanged();
    }

    private void ShowDisplaySettings()
    {
        if (SelectedDisplay != null)
        {
            mClientSessionDialogService.ShowDisplaySettingsDialog(SelectedDisplay, DialogOwner!);
        }
    }

    private void ToggleTopDownMode()
    {
        // Does nothing for a display whose settings lack top-down mode.
        if (SelectedDisplay?.BaseSettings is ISupportsTopDownMode settings)
        {
            settings.TopDownModeEnabled = !settings.TopDownModeEnabled;
        }
    }

    private void SelectRelative(int offset)
    {
        if (Displays.Count == 0)
        {
            return;
        }

        // Adding Count before the modulo keeps the index non-negative. With 4 tabs, stepping -1
        // from 0 gives (0 - 1 + 4) % 4 = 3.
        var index = SelectedDisplay == null ? 0 : Displays.IndexOf(SelectedDisplay);
        SelectedDisplay = Displays[(index + offset + Displays.Count) % Displays.Count];
    }

    private void MoveSelected(int offset)
    {
        if (SelectedDisplay == null)
        {
            return;
        }

        var index = Displays.IndexOf(SelectedDisplay);
        var newIndex = index + offset;
        // Moving past either end does nothing, so tabs do not wrap.
        if (newIndex < 0 || newIndex >= Displays.Count)
        {
            return;
        }

        Displays.Move(index, newIndex);
        // The settings list is reordered to match the tabs, so the saved order matches what is
        // shown.
        Settings.DisplaySettings.Remove(SelectedDisplay.BaseSettings);
        Settings.DisplaySettings.Insert(newIndex, SelectedDisplay.BaseSettings);
        Session.Profile.HasUnsavedChanges = true;
    }
}
