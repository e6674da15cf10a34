/*
 * Lets the user edit a tower cab display's options through a view model built from the live
 * settings object, which the display also holds. Save copies each edited value back onto that
 * object and publishes DisplaySettingsChanged in its event scope, where the display has
 * registered, so the display resets its engine background colour and redraws. Cancel only closes,
 * which leaves the settings untouched.
 */
using Avalonia.Interactivity;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Dialogs;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;

public partial class TowerCabDisplaySettingsDialog : DialogWindow
{
    /// <summary>
    /// This is the same object the display reads, so writing to it here changes the display
    /// directly.
    /// </summary>
    private readonly TowerCabDisplaySettings mSettings;
    private readonly TowerCabDisplaySettingsViewModel mViewModel;

    public TowerCabDisplaySettingsDialog(TowerCabDisplaySettings displaySettings)
    {
        InitializeComponent();
        mSettings = displaySettings;
        mViewModel = new TowerCabDisplaySettingsViewModel(displaySettings);
        DataContext = mViewModel;
    }

    /// <summary>
    /// The view model holds copies, so the edits reach the display only here.
    /// </summary>
    private void Save_Click(object? sender, RoutedEventArgs e)
    {
        // Center, Range, Rotation and the leader options are not copied, so saving leaves them as
        // they are.
        mSettings.CallsignDisplay = mViewModel.CallsignDisplay;
        mSettings.ShowDataBlocks = mViewModel.ShowDataBlocks;
        mSettings.DataBlockFontSize = mViewModel.DataBlockFontSize;
        mSettings.ShowTypeCodeAndAltitude = mViewModel.ShowTypeCodeAndAltitude;
        mSettings.StatusTextAtTop = mViewModel.StatusTextAtTop;
        mSettings.ShowStatusText = mViewModel.ShowStatusText;
        mSettings.StatusTextFontSize = mViewModel.StatusTextFontSize;
        mSettings.ShowFullMetar = mViewModel.ShowFullMetar;
        mSettings.ShowBackgroundImage = mViewModel.ShowBackgroundImage;
        mSettings.ShowHighResBackgroundImage = mViewModel.ShowHighResBackgroundImage;
        mSettings.ShowAirportDiagram = mViewModel.ShowAirportDiagram;
        mSettings.BackgroundImageBrightness = mViewModel.BackgroundImageBrightness;
        mSettings.DisableMousePanZoom = mViewModel.DisableMousePanZoom;
        mSettings.ZoomToCursor = mViewModel.ZoomToCursor;
        mSettings.BackgroundColor = mViewModel.BackgroundColor;
        mSettings.DataBlockColor = mViewModel.DataBlockColor;
        mSettings.AircraftColor = mViewModel.AircraftColor;
        mSettings.StatusTextColor = mViewModel.StatusTextColor;
        // Published only after every assignment, so handlers see the full set of new values.
        EventBus.Publish(this, DisplaySettingsChanged.Instance, mSettings.EventScope);
        Close();
    }

    private void Cancel_Click(object? sender, RoutedEventArgs e) => Close();
}
