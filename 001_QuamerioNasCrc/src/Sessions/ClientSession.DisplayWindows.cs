/*
 * Keeps the session's open display windows in step with the profile's window settings. Each opened
 * window is added to the list, registered with the layout manager and subscribed to Closing and
 * Closed; the first one opened becomes the primary window. Closing the primary window is cancelled
 * and turned into a request to end the session. The Closed handler undoes the registration and
 * disposes the view model; outside a session end, it also drops the window's settings from the
 * profile. The stars lookups read either the saved settings or the live view models.
 */
using Avalonia.Controls;
using Ninject;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Sessions;

/// <summary>
/// The session's display windows: one per window of the profile, placed where the profile says.
/// Closing the primary window ends the session; closing another removes it from the profile.
/// </summary>
public partial class ClientSession
{
    /// <summary>
    /// Holds only open windows; DisplayWindow_Closed removes each one as it closes.
    /// </summary>
    private readonly List<DisplayWindow> mDisplayWindows = [];

    [Inject]
    public IDisplayWindowFactory DisplayWindowFactory { private get; set; } = null!;

    public IReadOnlyList<DisplayWindow> DisplayWindows => mDisplayWindows;

    /// <summary>
    /// Opens a new window holding one display; the profile then has unsaved changes.
    /// </summary>
    public void AddDisplayWindow(DisplaySettings displaySettings)
    {
        var settings = new DisplayWindowSettings();
        settings.DisplaySettings.Add(displaySettings);
        settings.SelectedDisplayId = displaySettings.Id;
        Profile.DisplayWindowSettings.Add(settings);
        Profile.HasUnsavedChanges = true;
        OpenDisplayWindow(settings);
    }

    /// <summary>
    /// Reads the saved settings, so every stars display of every window counts whatever its state,
    /// and a position id can appear more than once.
    /// </summary>
    public List<string> GetStarsPositionIds() =>
        Profile.DisplayWindowSettings.SelectMany(w => w.DisplaySettings).OfType<StarsDisplaySettings>()
            .Select(s => s.PositionId).ToList();

    /// <summary>
    /// Counts live, active view models only; for example, two open displays on one position with
    /// one of them active gives 1.
    /// </summary>
    public int CountActiveStarsDisplaysByPositionId(string positionId) =>
        mDisplayWindows.SelectMany(w => w.ViewModel.Displays).OfType<StarsDisplayViewModel>()
            .Count(d => d.PositionId == positionId && d.IsActive);

    public void ChangeSecondaryStarsDisplayPosition(string displaySettingsId, Position position)
    {
        // An id that matches no open stars display does nothing.
        mDisplayWindows.SelectMany(w => w.ViewModel.Displays).OfType<StarsDisplayViewModel>()
            .FirstOrDefault(d => d.BaseSettings.Id == displaySettingsId)?.DisplayContext.ChangePosition(position);
    }

    partial void OpenDisplayWindows()
    {
        foreach (var settings in Profile.DisplayWindowSettings)
        {
            OpenDisplayWindow(settings);
        }
    }

    partial void CloseDisplayWindows()
    {
        // A copy is iterated because closing a window runs DisplayWindow_Closed, which removes it
        // from mDisplayWindows.
        foreach (var window in mDisplayWindows.ToList())
        {
            window.Close();
        }
    }

    private void OpenDisplayWindow(DisplayWindowSettings settings)
    {
        var window = DisplayWindowFactory.CreateDisplayWindow(settings);
        mDisplayWindows.Add(window);
        // Only the first window opened becomes primary; later ones leave it unchanged.
        PrimaryDisplayWindow ??= window;
        mLayoutManager.RegisterWindow(window, settings.WindowSettings);
        window.Closing += DisplayWindow_Closing;
        window.Closed += DisplayWindow_Closed;
        window.Show();
    }

    /// <summary>
    /// The primary window does not close by itself: it ends the session, which closes every window.
    /// </summary>
    private void DisplayWindow_Closing(object? sender, WindowClosingEventArgs e)
    {
        // During a session end, and for any window other than the primary, the close goes ahead.
        if (mIsEnding || sender != PrimaryDisplayWindow)
        {
            return;
        }

        e.Cancel = true;
        // The request is not awaited because the handler is synchronous; if the user declines it,
        // the primary window simply stays open.
        _ = RequestEnd();
    }

    private void DisplayWindow_Closed(object? sender, EventArgs e)
    {
        var window = (DisplayWindow)sender!;
        window.Closing -= DisplayWindow_Closing;
        window.Closed -= DisplayWindow_Closed;
        mLayoutManager.UnregisterWindow(window);
        mDisplayWindows.Remove(window);
        window.ViewModel.Dispose();

        // Windows closed by a session end keep their settings, so ending a session does not strip
        // them from the saved profile.
        if (!mIsEnding)
        {
            Profile.DisplayWindowSettings.Remove(window.ViewModel.Settings);
            Profile.HasUnsavedChanges = true;
            EventBus.Publish(this, SecondaryDisplayWindowClosed.Instance);
        }
    }
}
