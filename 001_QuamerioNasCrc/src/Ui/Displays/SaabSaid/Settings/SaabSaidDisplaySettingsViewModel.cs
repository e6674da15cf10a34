/*
 * Exposes six display settings as bindable properties that read and write the shared
 * SaabSaidDisplaySettings object directly. Each setter uses the MVVM toolkit's SetProperty
 * overload that takes the model and a setter callback. That overload writes through and raises
 * PropertyChanged only when the value differs, and returns whether it did. Apply then publishes
 * DisplaySettingsChanged on the settings' event scope.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Quamerio.Nas.Crc.Events;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// The SAAB SAID display settings dialog edits the display settings in place; each change is
/// published so that the open display redraws.
/// </summary>
public class SaabSaidDisplaySettingsViewModel(SaabSaidDisplaySettings displaySettings) : ObservableObject
{
    private readonly SaabSaidDisplaySettings mDisplaySettings = displaySettings;

    public bool DcbVisible
    {
        get => mDisplaySettings.ShowDcb;
        // Setting ShowDcb to its current value makes SetProperty return false, so no change event
        // is published.
        set => Apply(SetProperty(mDisplaySettings.ShowDcb, value, mDisplaySettings, (s, v) => s.ShowDcb = v));
    }

    public int FontSize
    {
        get => mDisplaySettings.StatusTextFontSize;
        set => Apply(SetProperty(mDisplaySettings.StatusTextFontSize, value, mDisplaySettings, (s, v) => s.StatusTextFontSize = v));
    }

    public bool ShowStatusText
    {
        get => mDisplaySettings.ShowStatusText;
        set => Apply(SetProperty(mDisplaySettings.ShowStatusText, value, mDisplaySettings, (s, v) => s.ShowStatusText = v));
    }

    public bool ShowFullMetar
    {
        get => mDisplaySettings.ShowFullMetar;
        set => Apply(SetProperty(mDisplaySettings.ShowFullMetar, value, mDisplaySettings, (s, v) => s.ShowFullMetar = v));
    }

    public bool StatusTextOnTop
    {
        get => mDisplaySettings.StatusTextAtTop;
        set => Apply(SetProperty(mDisplaySettings.StatusTextAtTop, value, mDisplaySettings, (s, v) => s.StatusTextAtTop = v));
    }

    public bool DisablePanZoom
    {
        get => mDisplaySettings.DisableMousePanZoom;
        set => Apply(SetProperty(mDisplaySettings.DisableMousePanZoom, value, mDisplaySettings, (s, v) => s.DisableMousePanZoom = v));
    }

    /// <summary>
    /// Publishes only on a real change, so rebinding the same values does not trigger redraws.
    /// </summary>
    private void Apply(bool changed)
    {
        if (changed)
        {
            EventBus.Publish(this, DisplaySettingsChanged.Instance, mDisplaySettings.EventScope);
        }
    }
}
