/*
 * Lets UI bindings read and change the values of a wrapped AsdexDisplaySettings object. Each
 * setter returns early when the value is unchanged. Otherwise it writes the new value into the
 * settings object, publishes DisplaySettingsChanged on the event bus under that object's event
 * scope, and then raises PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

/// <summary>
/// View model for adding settings for an ASDEX single display
/// </summary>
public class AsdexDisplaySettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Every getter reads from this object and every setter writes to it, so the view model keeps
    /// no values of its own.
    /// </summary>
    private readonly AsdexDisplaySettings mDisplaySettings;

    public AsdexDisplaySettingsViewModel(AsdexDisplaySettings displaySettings)
    {
        mDisplaySettings = displaySettings;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public bool ShowDcb
    {
        get => mDisplaySettings.ShowDcb;
        set
        {
            // Assigning the same value again publishes nothing and raises no PropertyChanged,
            // which keeps two-way bindings from looping.
            if (ShowDcb == value)
            {
                return;
            }

            mDisplaySettings.ShowDcb = value;
            // The bus event goes out before PropertyChanged, after the new value is already stored
            // in the settings object.
            RaiseSettingsChangedEvent();

            OnPropertyChanged();
        }
    }

    public int StatusTextFontSize
    {
        get => mDisplaySettings.StatusTextFontSize;
        set
        {
            if (StatusTextFontSize == value)
            {
                return;
            }

            // The font size is stored as given, with no range check here.
            mDisplaySettings.StatusTextFontSize = value;
            RaiseSettingsChangedEvent();

            OnPropertyChanged();
        }
    }

    public bool ShowStatusText
    {
        get => mDisplaySettings.ShowStatusText;
        set
        {
            if (ShowStatusText == value)
            {
                return;
            }

            mDisplaySettings.ShowStatusText = value;
            RaiseSettingsChangedEvent();

            OnPropertyChanged();
        }
    }

    public bool ShowFullMetar
    {
        get => mDisplaySettings.ShowFullMetar;
        set
        {
            if (ShowFullMetar == value)
            {
                return;
            }

            mDisplaySettings.ShowFullMetar = value;
            RaiseSettingsChangedEvent();

            OnPropertyChanged();
        }
    }

    public bool StatusTextAtTop
    {
        get => mDisplaySettings.StatusTextAtTop;
        set
        {
            if (StatusTextAtTop == value)
            {
                return;
            }

            mDisplaySettings.StatusTextAtTop = value;
            RaiseSettingsChangedEvent();

            OnPropertyChanged();
        }
    }

    public bool DisableMousePanZoom
    {
        get => mDisplaySettings.DisableMousePanZoom;
        set
        {
            if (DisableMousePanZoom == value)
            {
                return;
            }

            // Unlike the other setters, this one publishes no DisplaySettingsChanged event, so
            // only bindings are notified.
            mDisplaySettings.DisableMousePanZoom = value;

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Raise a setting changed event
    /// </summary>
    private void RaiseSettingsChangedEvent() =>
        EventBus.Publish(this, DisplaySettingsChanged.Instance, mDisplaySettings.EventScope);

    /// <summary>
    /// CallerMemberName fills in the calling property's name, for example "ShowDcb". The
    /// null-conditional invoke does nothing when there are no subscribers.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
