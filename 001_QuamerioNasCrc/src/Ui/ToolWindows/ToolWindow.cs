/*
 * Wraps one tool window's content in its own top-level window and keeps that window in step with
 * the profile's window settings. The constructor gets the content from the Ninject resolution root
 * and borrows the content's view model as the window's own. It hands the window to the layout
 * manager for placement and subscribes it to the event bus. Toggle, show and hide requests for its
 * type go through SetVisible, which writes IsVisible into the settings before showing or hiding.
 * Only the ClientSessionEnded event lets a close through; OnClosed then unregisters the window and
 * disposes the view model and content.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Ninject;
using Ninject.Syntax;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;
using Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;
using Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;
using Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;
using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.ToolWindows;

/// <summary>
/// The window that hosts one tool window's content. Closing it hides it; it is shown, hidden and
/// toggled by the tool window events of its type and closes for good when the session ends.
/// </summary>
public class ToolWindow : Window, IDialogOwner
{
    private readonly ToolWindowSettings mSettings;
    private readonly ILayoutManager mLayoutManager;
    private bool mIsSessionEnding;

    public ToolWindow(ToolWindowSettings settings, Profile profile, IResolutionRoot resolutionRoot, ILayoutManager layoutManager)
    {
        mSettings = settings;
        mLayoutManager = layoutManager;
        // The fallback arm covers VoiceSwitch and any other type not listed, so every settings
        // type gets some content.
        Content = settings.Type switch
        {
            ToolWindowType.ControllerList => resolutionRoot.Get<ControllerListContent>(),
            ToolWindowType.FlightPlanEditor => resolutionRoot.Get<FlightPlanEditorContent>(),
            ToolWindowType.MessagesArea => resolutionRoot.Get<MessagesAreaContent>(),
            _ => resolutionRoot.Get<VoiceSwitchContent>()
        };
        // The window shares the content's view model, so the Title binding below and the
        // MinWidth/MinHeight reads use the tool's own values.
        DataContext = ((Control)Content).DataContext;
        if (DataContext is ToolWindowViewModel viewModel)
        {
            MinWidth = viewModel.MinWidth;
            MinHeight = viewModel.MinHeight;
        }

        // These sizes only hold for a window never placed; RegisterWindow below overwrites them
        // when the saved bounds have a positive width and height.
        Width = 400;
        Height = 250;
        this.Bind(TitleProperty, new Binding("Title"));
        // Registration comes before Show so the saved position, size and maximized state apply
        // before the window first appears.
        mLayoutManager.RegisterWindow(this, settings.WindowSettings);
        EventBus.Register(this);
        // A window saved as hidden is still created and registered, so a later toggle or show
        // request can reveal it.
        if (settings.WindowSettings.IsVisible)
        {
            Show();
        }
    }

    public void HandleEvent(ToolWindowToggleRequested evt)
    {
        if (evt.Type == mSettings.Type)
        {
            // IsVisible is the window's current state, so a hidden window is shown and a shown one
            // hidden, and the new state is stored in the settings.
            SetVisible(!IsVisible);
        }
    }

    public void HandleEvent(ToolWindowShowRequested evt)
    {
        if (evt.Type == mSettings.Type)
        {
            SetVisible(true);
            // Activate brings an already visible window to the front as well.
            Activate();
        }
    }

    public void HandleEvent(ToolWindowHideRequested evt)
    {
        if (evt.Type == mSettings.Type)
        {
            SetVisible(false);
        }
    }

    public void HandleEvent(ClientSessionEnded _)
    {
        // The flag must be set before Close, because OnClosing reads it to decide whether to let
        // the close through.
        mIsSessionEnding = true;
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // A close by the user is turned into a hide, so the window, its content and its event
        // subscriptions stay alive for the rest of the session.
        if (!mIsSessionEnding)
        {
            e.Cancel = true;
            SetVisible(false);
        }

        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        // Only a close that got past OnClosing reaches here, so this cleanup runs once, when the
        // session ends.
        EventBus.Unregister(this);
        mLayoutManager.UnregisterWindow(this);
        (DataContext as IDisposable)?.Dispose();
        (Content as IDisposable)?.Dispose();
        base.OnClosed(e);
    }

    private void SetVisible(bool isVisible)
    {
        // The setting is written first so a profile saved later records whether the window was
        // open.
        mSettings.WindowSettings.IsVisible = isVisible;
        if (isVisible)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }
}
