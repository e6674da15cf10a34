/*
 * Exposes top-down mode as a bindable property that reads and writes straight through to the
 * shared EramDisplaySettings object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

/// <summary>
/// Edits the display settings that the ERAM toolbar does not reach.
/// </summary>
public class EramDisplaySettingsViewModel(EramDisplaySettings displaySettings) : ObservableObject
{
    public bool TopDownModeEnabled
    {
        get => displaySettings.TopDownModeEnabled;
        set
        {
            // Returning on an unchanged value avoids a change event and a PropertyChanged for a
            // set that does nothing.
            if (displaySettings.TopDownModeEnabled == value)
                return;

            displaySettings.TopDownModeEnabled = value;
            // Published in the settings' own event scope before the binding is notified.
            EventBus.Publish(this, DisplaySettingsChanged.Instance, displaySettings.EventScope);
            OnPropertyChanged();
        }
    }
}
